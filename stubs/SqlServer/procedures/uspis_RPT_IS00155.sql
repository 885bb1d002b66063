-- Stands in for the report procedure of IS00155 (travel insurance sheet): the items of contract or sheet
-- @ContractNo with passport, destination, region, package, limit and rate.
SELECT v.ContractNo, i.SheetNo, v.ContractDate, v.CustID, v.CustName, v.ProductName, i.BeginDate, i.EndDate,
       i.ActualAmt, i.PremiumAmt, v.AgentName, v.StatusName, i.n06 AS PassportNo, i.n07 AS Destination, ct.ValueStr1 AS CountryTypeName, i.PackageType,
       i.[Limit], i.Rate
  FROM vIsContract v JOIN isContractItem i ON i.ContractNo = v.ContractNo
  LEFT JOIN smConstants ct ON ct.ConstType = 'isGZDType_CountryType' AND ct.ConstKey = i.CountryType
 WHERE v.ContractNo = @ContractNo
 ORDER BY i.ContractItemNo;
