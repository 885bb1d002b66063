-- Stands in for the report procedure of IS00132 (accident insurance sheet): the items of contract or
-- sheet @ContractNo with the insured person's occupation.
SELECT v.ContractNo, i.SheetNo, v.ContractDate, v.CustID, v.CustName, v.ProductName, i.BeginDate, i.EndDate,
       i.ActualAmt, i.PremiumAmt, v.AgentName, v.StatusName, i.n08 AS Occupation
  FROM vIsContract v JOIN isContractItem i ON i.ContractNo = v.ContractNo
 WHERE v.ContractNo = @ContractNo
 ORDER BY i.ContractItemNo;
