-- Stands in for usphr_Modify_hrEmpAcceptFinger_MobileService: saves a finger/leave/overtime request of @EmpCode
-- (a known employee) as open (Status N), then answers the saved request.
INSERT INTO hrAcceptFinger (AcceptFingerNo, EmpCode, DepartmentID, SheetDate, ReasonID, ReasonDescr, CheckIn, CheckInTime,
 CheckOut, CheckOutTime, Overtime, IsFullDay, IsWithWage, IsExcused, RegUserID, RegDate, IPAddress, MACAddress, Status)
SELECT (SELECT printf('AF%04d', COALESCE(MAX(CAST(substr(AcceptFingerNo, 3) AS INTEGER)), 0) + 1) FROM hrAcceptFinger),
 e.EmpCode, COALESCE(NULLIF(@DepartmentID, ''), e.DepartmentID),
 replace(replace(substr(@SheetDate, 1, 10), '-', '.'), '/', '.'), @ReasonID, @Reason,
 COALESCE(@CheckIn, 'N'), COALESCE(@CheckInTime, ''), COALESCE(@CheckOut, 'N'), COALESCE(@CheckOutTime, ''),
 COALESCE(NULLIF(@Overtime, ''), '0'), COALESCE(@IsFullday, 'N'), COALESCE(@IsWithwage, 'N'), COALESCE(@IsExcused, 'F'),
 @UserID, strftime('%Y.%m.%d %H:%M:%S', 'now', 'localtime'), @IPAddress, @MACAddress, 'N'
FROM tsEmp e WHERE e.EmpCode = @EmpCode;
SELECT * FROM hrAcceptFingerV WHERE EmpCode = @EmpCode
ORDER BY CAST(substr(AcceptFingerNo, 3) AS INTEGER) DESC LIMIT 1;
