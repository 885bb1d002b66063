-- Stands in for the report procedure of IS00122 (property insurance sheet): the items of contract or
-- sheet @ContractNo with the property address and area.
SELECT v.ContractNo, i.SheetNo, v.ContractDate, v.CustID, v.CustName, v.ProductName, i.BeginDate, i.EndDate,
       i.ActualAmt, i.PremiumAmt, v.AgentName, v.StatusName, i.n04 AS PropertyAddress, i.n05 AS Area
  FROM vIsContract v JOIN isContractItem i ON i.ContractNo = v.ContractNo
 WHERE v.ContractNo = @ContractNo
 ORDER BY i.ContractItemNo;
