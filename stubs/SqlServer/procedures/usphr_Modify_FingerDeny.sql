-- Stands in for usphr_Modify_FingerDeny: denies (Status D) the open request @AcceptFingerNo by @UserID with reason
-- @BReason, then answers the request.
UPDATE hrAcceptFinger SET Status = 'D', DenyReason = @BReason, ConfirmUserID = @UserID,
 ConfirmDate = strftime('%Y.%m.%d %H:%M:%S', 'now', 'localtime')
WHERE Status = 'N' AND AcceptFingerNo = @AcceptFingerNo;
SELECT * FROM hrAcceptFingerV WHERE AcceptFingerNo = @AcceptFingerNo;
