-- Stands in for the report procedure of IS00134 (compulsory vehicle insurance sheet): the vehicles insured by contract or sheet
-- @ContractNo (plate n01, cabin number n02, year n03, make and model).
SELECT v.ContractNo, i.SheetNo, v.ContractDate, v.CustID, v.CustName, v.ProductName, i.BeginDate, i.EndDate,
       i.ActualAmt, i.PremiumAmt, v.AgentName, v.StatusName, i.InsType, i.n01 AS PlateNo, i.n02 AS CabinNo, i.n03 AS ManufacturedYear, vh.MarkName, vh.ModelName
  FROM vIsContract v JOIN isContractItem i ON i.ContractNo = v.ContractNo
  LEFT JOIN isVehicle vh ON vh.VehicleID = i.n01
 WHERE v.ContractNo = @ContractNo
 ORDER BY i.ContractItemNo;
