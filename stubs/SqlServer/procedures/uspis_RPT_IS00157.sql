-- Stands in for the report procedure of IS00157 (driver liability sheet, company PRACTICAL): the item
-- with sheet number @SheetNo.
SELECT v.ContractNo, i.SheetNo, v.ContractDate, v.CustID, v.CustName, v.ProductName, i.BeginDate, i.EndDate,
       i.ActualAmt, i.PremiumAmt, v.AgentName, v.StatusName, i.n01 AS PlateNo, i.n02 AS CabinNo
  FROM vIsContract v JOIN isContractItem i ON i.ContractNo = v.ContractNo
 WHERE i.SheetNo = @SheetNo;
