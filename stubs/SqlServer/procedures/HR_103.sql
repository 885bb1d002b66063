-- Stands in for the query HR_103: registry number and names of employee @EmpCode.
SELECT EmpCode, RegistryNumber, EmpLName, EmpFName, DepartmentID
  FROM hrEmployee
 WHERE EmpCode = @EmpCode;
