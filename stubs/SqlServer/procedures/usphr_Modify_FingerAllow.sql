-- Stands in for usphr_Modify_FingerAllow: confirms (Status Y) the open request of <hrEmpAcceptFinger> @EmpCode,
-- @SheetDate, @RegDate by @UserID, then answers the request.
UPDATE hrAcceptFinger SET Status = 'Y', ConfirmUserID = @UserID, ConfirmDate = strftime('%Y.%m.%d %H:%M:%S', 'now', 'localtime')
WHERE Status = 'N' AND EmpCode = @EmpCode AND SheetDate = @SheetDate AND RegDate = @RegDate;
SELECT * FROM hrAcceptFingerV WHERE EmpCode = @EmpCode AND SheetDate = @SheetDate AND RegDate = @RegDate;
