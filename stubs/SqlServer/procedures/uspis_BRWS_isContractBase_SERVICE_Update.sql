-- Stands in for the procedure uspis_BRWS_isContractBase_SERVICE_Update: sets the status of contract
-- @ContractNo to @Status (a key of the isContract_Status constants) and answers the contract when it
-- now has that status (no row = nothing changed).
UPDATE isContract SET Status = @Status
 WHERE ContractNo = @ContractNo
   AND @Status IN (SELECT ConstKey FROM smConstants WHERE ConstType = 'isContract_Status');
SELECT ContractNo, Status, StatusName
  FROM vIsContract
 WHERE ContractNo = @ContractNo AND Status = @Status;
