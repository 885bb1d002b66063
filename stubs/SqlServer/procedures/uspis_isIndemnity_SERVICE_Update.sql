-- Stands in for the procedure uspis_isIndemnity_SERVICE_Update: sets the status (@Status, a key of the
-- isIndemnity_Status constants) and reason (@Reason) of case @IndemnityNo; answers the case when it now
-- has that status.
UPDATE isIndemnity SET Status = @Status, Reason = COALESCE(@Reason, Reason)
 WHERE IndemnityNo = @IndemnityNo
   AND @Status IN (SELECT ConstKey FROM smConstants WHERE ConstType = 'isIndemnity_Status');
SELECT n.IndemnityNo, n.Status, st.ValueStr1 AS StatusName, n.Reason
  FROM isIndemnity n
  LEFT JOIN smConstants st ON st.ConstType = 'isIndemnity_Status' AND st.ConstKey = n.Status
 WHERE n.IndemnityNo = @IndemnityNo AND n.Status = @Status;
