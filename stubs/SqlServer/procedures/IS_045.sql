-- Stands in for the query IS_045: deletes sheet @ContractNo (isContract = 'N'; a contract is left alone)
-- with its items and payments. Answers the sheet that is deleted (no row = nothing deleted).
SELECT v.ContractNo, v.SheetNo, v.ProductID, v.CustID, 'D' AS RowStatus
  FROM vIsContract v
 WHERE v.ContractNo = @ContractNo AND v.isContract = 'N';
DELETE FROM isContractItem
 WHERE ContractNo IN (SELECT ContractNo FROM isContract WHERE ContractNo = @ContractNo AND isContract = 'N');
DELETE FROM isContractPayment
 WHERE ContractNo IN (SELECT ContractNo FROM isContract WHERE ContractNo = @ContractNo AND isContract = 'N');
DELETE FROM isContract WHERE ContractNo = @ContractNo AND isContract = 'N';
