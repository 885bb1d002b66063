-- Stands in for the query Web_employeeDoc: the stored file of one employee document (@EmpDocID of @EmpCode).
SELECT EmpDocID, EmpCode, Descr, FilePath, RegDate
  FROM hrEmpDocument
 WHERE EmpDocID = @EmpDocID AND EmpCode = @EmpCode;
