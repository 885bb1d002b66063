-- Stands in for the query HR_001: employees, optionally of @DepartmentID or whose name contains @EmpName.
SELECT e.EmpCode, e.FirstName1 || ' ' || e.LastName1 AS EmpName, e.EmpFName, e.EmpLName, e.DepartmentID,
       d.Descr AS DepartmentName, e.PosTypeID, t.Descr AS PosTypeName, e.Status
  FROM hrEmployee e
  LEFT JOIN hrDepartment d ON d.DepartmentID = e.DepartmentID
  LEFT JOIN hrPosType t ON t.PosTypeID = e.PosTypeID
 WHERE (COALESCE(@DepartmentID, '') = '' OR e.DepartmentID = @DepartmentID)
   AND (COALESCE(@EmpName, '') = '' OR e.FirstName1 || ' ' || e.LastName1 || ' ' || e.EmpFName || ' ' || e.EmpLName
        LIKE '%' || @EmpName || '%')
 ORDER BY e.EmpCode;
