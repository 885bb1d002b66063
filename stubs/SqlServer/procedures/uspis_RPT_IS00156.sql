-- Stands in for the report procedure of IS00156 (construction insurance sheet): the items of contract or
-- sheet @ContractNo with the building name.
SELECT v.ContractNo, i.SheetNo, v.ContractDate, v.CustID, v.CustName, v.ProductName, i.BeginDate, i.EndDate,
       i.ActualAmt, i.PremiumAmt, v.AgentName, v.StatusName, i.n09 AS BuildingName
  FROM vIsContract v JOIN isContractItem i ON i.ContractNo = v.ContractNo
 WHERE v.ContractNo = @ContractNo
 ORDER BY i.ContractItemNo;
