-- Stands in for the query IS_026: one sheet (@ContractNo) for the sheet screen: 0 header (isContract =
-- 'N' for a sheet, 'Y' for a contract), 1 its item(s) with ProductID and property values n01..n10.
SELECT v.ContractNo, v.isContract, v.ContractDate, v.CustID, v.CustName, v.AgentID, v.AgentName, v.EmpCode, v.SiteID,
       v.CurrencyID, v.ProductID, v.ProductName, v.BeginDate, v.EndDate, v.Duration, v.Status, v.StatusName, v.Type,
       v.PaymentType, v.InsType, v.PerPost, v.Descr, v.PaidAmt, v.CpnyID, v.LastUserName,
       '' AS RowStatus, '' AS IPAddress, '' AS MACAddress
  FROM vIsContract v
 WHERE v.ContractNo = @ContractNo;

SELECT i.ContractItemNo, i.ContractNo, i.ProductID, p.ProductName, i.SheetNo, i.SheetDate, i.BeginDate, i.EndDate,
       i.ActualAmt, i.BasePremiumAmt, i.PremiumAmt, i.CountryType, i.InsType, i.PackageType, i.[Limit], i.Rate,
       i.n01, i.n02, i.n03, i.n04, i.n05, i.n06, i.n07, i.n08, i.n09, i.n10, i.LastUserName,
       '' AS RowStatus, '' AS IPAddress, '' AS MACAddress
  FROM isContractItem i LEFT JOIN isProduct p ON p.ProductID = i.ProductID
 WHERE i.ContractNo = @ContractNo
 ORDER BY i.ContractItemNo;
