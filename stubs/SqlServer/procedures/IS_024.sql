-- Stands in for the query IS_024: the items of contract @ContractNo (only product @ProductID when given),
-- with the property values n01..n10.
SELECT i.ContractItemNo, i.ContractNo, i.ProductID, p.ProductName, i.SheetNo, i.SheetDate, i.BeginDate, i.EndDate,
       i.ActualAmt, i.BasePremiumAmt, i.PremiumAmt, i.CountryType, i.InsType, i.PackageType, i.[Limit], i.Rate,
       i.n01, i.n02, i.n03, i.n04, i.n05, i.n06, i.n07, i.n08, i.n09, i.n10, i.LastUserName, '' AS RowStatus
  FROM isContractItem i LEFT JOIN isProduct p ON p.ProductID = i.ProductID
 WHERE i.ContractNo = @ContractNo
   AND (COALESCE(@ProductID, '') = '' OR i.ProductID = @ProductID)
 ORDER BY i.ContractItemNo;
