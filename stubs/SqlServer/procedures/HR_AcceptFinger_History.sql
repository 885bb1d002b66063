-- Stands in for HR_AcceptFinger_History: confirmed and denied requests that @UserID registered or decided.
SELECT * FROM hrAcceptFingerV
WHERE Status IN ('Y', 'D') AND (upper(ConfirmUserID) = upper(@UserID) OR upper(RegUserID) = upper(@UserID))
ORDER BY ConfirmDate DESC;
