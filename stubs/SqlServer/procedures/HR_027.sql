-- Stands in for the query HR_027: departments of the company, optionally one @DepartmentID or those
-- whose name contains @Descr.
SELECT DepartmentID, Descr
  FROM hrDepartment
 WHERE CpnyID = COALESCE(NULLIF(@CpnyID, ''), CpnyID)
   AND (COALESCE(@DepartmentID, '') = '' OR DepartmentID = @DepartmentID)
   AND (COALESCE(@Descr, '') = '' OR Descr LIKE '%' || @Descr || '%')
 ORDER BY DepartmentID;
