-- Stands in for uspis_GET_hrEmpAcceptFinger: the open request of @EmpCode for @SheetDate (registered at @RegDate when given).
SELECT AcceptFingerNo, EmpCode, SheetDate, IsExcused, IsFullDay, IsWithWage, CheckIn, CheckInTime, CheckOut, CheckOutTime,
 ReasonDescr, RegUserID, RegDate, Overtime, IPAddress, MACAddress
FROM hrAcceptFinger
WHERE Status = 'N' AND EmpCode = @EmpCode AND SheetDate = replace(replace(substr(@SheetDate, 1, 10), '-', '.'), '/', '.')
  AND (COALESCE(@RegDate, '') = '' OR RegDate = @RegDate)
ORDER BY RegDate DESC LIMIT 1;
