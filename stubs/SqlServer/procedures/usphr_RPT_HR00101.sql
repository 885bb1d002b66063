-- Stands in for the report procedure of HR00101 (employee list): employees of @DepartmentID (all when
-- none is given).
SELECT e.EmpCode, e.FirstName1 || ' ' || e.LastName1 AS EmpName, e.EmpLName, e.EmpFName, d.Descr AS DepartmentName,
       t.Descr AS PosTypeName, e.Phone, e.HireDate, st.ValueStr1 AS StatusName
  FROM hrEmployee e
  LEFT JOIN hrDepartment d ON d.DepartmentID = e.DepartmentID
  LEFT JOIN hrPosType t ON t.PosTypeID = e.PosTypeID
  LEFT JOIN smConstants st ON st.ConstType = 'hrEmp_Status' AND st.ConstKey = e.Status
 WHERE COALESCE(@DepartmentID, '') = '' OR e.DepartmentID = @DepartmentID
 ORDER BY e.EmpCode;
