-- Stands in for the report procedure of IS00160 (general insurance sheet): the items of contract or sheet
-- @ContractNo with every property value.
SELECT v.ContractNo, i.SheetNo, v.ContractDate, v.CustID, v.CustName, v.ProductName, i.BeginDate, i.EndDate,
       i.ActualAmt, i.PremiumAmt, v.AgentName, v.StatusName, i.ProductID, i.n01, i.n02, i.n03, i.n04, i.n05, i.n06, i.n07, i.n08, i.n09, i.n10
  FROM vIsContract v JOIN isContractItem i ON i.ContractNo = v.ContractNo
 WHERE v.ContractNo = @ContractNo
 ORDER BY i.ContractItemNo;
