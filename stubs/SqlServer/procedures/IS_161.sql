-- Stands in for the query IS_161: vehicle @VehicleID (plate number) with its owner and the contracts or
-- sheets that insure it (item property n01 = plate).
SELECT vh.VehicleID, vh.CabinNo, vh.MarkName, vh.ModelName, vh.ManufacturedYear, vh.Color, vh.CustID,
       CASE WHEN COALESCE(cu.LastName, '') <> '' THEN cu.LastName || ' ' || cu.Name ELSE cu.Name END AS CustName,
       i.ContractNo, i.SheetNo, i.BeginDate, i.EndDate, p.ProductName
  FROM isVehicle vh
  LEFT JOIN arCustomer cu ON cu.CustID = vh.CustID
  LEFT JOIN isContractItem i ON i.n01 = vh.VehicleID
  LEFT JOIN isProduct p ON p.ProductID = i.ProductID
 WHERE vh.VehicleID = @VehicleID
 ORDER BY i.BeginDate;
