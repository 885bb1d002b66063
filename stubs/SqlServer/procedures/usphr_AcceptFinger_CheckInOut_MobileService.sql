-- Stands in for usphr_AcceptFinger_CheckInOut_MobileService: the latest check-in/out times of @EmpCode.
SELECT SheetDate, CheckIn, CheckOut FROM tsFingerLog WHERE EmpCode = @EmpCode ORDER BY SheetDate DESC LIMIT 1;
