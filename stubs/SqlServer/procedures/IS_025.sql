-- Stands in for the query IS_025: saves a sheet (<isContract> header with isContract = 'N' and its one
-- <isContractItem>) and answers it (header and item in one row). RowStatus I = new sheet with the next
-- number S000nnn and a new item (its SheetNo made automatically when none is given and the product's
-- NumberingType is '1'); U = update of <ContractNo> and of the item <ContractItemNo>.
UPDATE x_isContract
   SET ContractNo = (SELECT 'S' || printf('%06d', COALESCE(MAX(CAST(substr(k.ContractNo, 2) AS INTEGER)), 0) + 1)
                       FROM isContract k WHERE k.ContractNo LIKE 'S%')
 WHERE x_isContract.RowStatus = 'I';

INSERT INTO isContract (ContractNo, isContract, ContractDate, CustID, AgentID, EmpCode, SiteID, CurrencyID, ProductID,
       BeginDate, EndDate, Duration, Status, Type, PaymentType, InsType, PerPost, Descr, CpnyID, LastUserName)
SELECT x_isContract.ContractNo, 'N', replace(substr(x_isContract.ContractDate, 1, 10), '-', '.'),
       x_isContract.CustID, x_isContract.AgentID, COALESCE(NULLIF(x_isContract.EmpCode, ''), @EmpCode),
       x_isContract.SiteID, COALESCE(NULLIF(x_isContract.CurrencyID, ''), 'MNT'),
       (SELECT x_isContractItem.ProductID FROM x_isContractItem LIMIT 1),
       replace(substr(x_isContract.BeginDate, 1, 10), '-', '.'), replace(substr(x_isContract.EndDate, 1, 10), '-', '.'),
       x_isContract.Duration, x_isContract.Status, x_isContract.Type, x_isContract.PaymentType,
       COALESCE(NULLIF(x_isContract.InsType, ''), (SELECT x_isContractItem.InsType FROM x_isContractItem LIMIT 1)),
       x_isContract.PerPost, x_isContract.Descr, COALESCE(NULLIF(@CpnyID, ''), 'BODI'), x_isContract.LastUserName
  FROM x_isContract
 WHERE x_isContract.RowStatus = 'I';

UPDATE isContract SET
  ContractDate = COALESCE(replace(substr(NULLIF(x_isContract.ContractDate, ''), 1, 10), '-', '.'), isContract.ContractDate),
  CustID = COALESCE(NULLIF(x_isContract.CustID, ''), isContract.CustID),
  AgentID = COALESCE(NULLIF(x_isContract.AgentID, ''), isContract.AgentID),
  EmpCode = COALESCE(NULLIF(x_isContract.EmpCode, ''), isContract.EmpCode),
  SiteID = COALESCE(NULLIF(x_isContract.SiteID, ''), isContract.SiteID),
  CurrencyID = COALESCE(NULLIF(x_isContract.CurrencyID, ''), isContract.CurrencyID),
  ProductID = COALESCE(NULLIF((SELECT x_isContractItem.ProductID FROM x_isContractItem LIMIT 1), ''), isContract.ProductID),
  BeginDate = COALESCE(replace(substr(NULLIF(x_isContract.BeginDate, ''), 1, 10), '-', '.'), isContract.BeginDate),
  EndDate = COALESCE(replace(substr(NULLIF(x_isContract.EndDate, ''), 1, 10), '-', '.'), isContract.EndDate),
  Duration = COALESCE(NULLIF(x_isContract.Duration, ''), isContract.Duration),
  Status = COALESCE(NULLIF(x_isContract.Status, ''), isContract.Status),
  Type = COALESCE(NULLIF(x_isContract.Type, ''), isContract.Type),
  PaymentType = COALESCE(NULLIF(x_isContract.PaymentType, ''), isContract.PaymentType),
  InsType = COALESCE(NULLIF(x_isContract.InsType, ''), isContract.InsType),
  PerPost = COALESCE(NULLIF(x_isContract.PerPost, ''), isContract.PerPost),
  Descr = COALESCE(x_isContract.Descr, isContract.Descr),
  LastUserName = COALESCE(NULLIF(x_isContract.LastUserName, ''), isContract.LastUserName)
FROM x_isContract
WHERE x_isContract.RowStatus = 'U' AND isContract.ContractNo = x_isContract.ContractNo AND isContract.isContract = 'N';

INSERT INTO isContractItem (ContractItemNo, ContractNo, ProductID, SheetNo, SheetDate, BeginDate, EndDate, ActualAmt,
       BasePremiumAmt, PremiumAmt, CountryType, InsType, PackageType, [Limit], Rate,
       n01, n02, n03, n04, n05, n06, n07, n08, n09, n10, LastUserName)
SELECT n.ItemNo, h.ContractNo, x_isContractItem.ProductID,
       COALESCE(NULLIF(x_isContractItem.SheetNo, ''),
                CASE WHEN p.NumberingType = '1'
                     THEN 'P' || x_isContractItem.ProductID || '-' || printf('%05d', n.ItemNo - 100000) END),
       COALESCE(replace(substr(NULLIF(x_isContractItem.SheetDate, ''), 1, 10), '-', '.'), h.ContractDate),
       COALESCE(replace(substr(NULLIF(x_isContractItem.BeginDate, ''), 1, 10), '-', '.'), h.BeginDate),
       COALESCE(replace(substr(NULLIF(x_isContractItem.EndDate, ''), 1, 10), '-', '.'), h.EndDate),
       x_isContractItem.ActualAmt, x_isContractItem.BasePremiumAmt, x_isContractItem.PremiumAmt,
       x_isContractItem.CountryType, COALESCE(NULLIF(x_isContractItem.InsType, ''), h.InsType),
       x_isContractItem.PackageType, x_isContractItem.[Limit], x_isContractItem.Rate,
       x_isContractItem.n01, x_isContractItem.n02, x_isContractItem.n03, x_isContractItem.n04, x_isContractItem.n05,
       x_isContractItem.n06, x_isContractItem.n07, x_isContractItem.n08, x_isContractItem.n09, x_isContractItem.n10,
       COALESCE(NULLIF(x_isContractItem.LastUserName, ''), h.LastUserName)
  FROM x_isContractItem
  JOIN (SELECT COALESCE(MAX(CAST(k.ContractItemNo AS INTEGER)), 100000) + 1 AS ItemNo FROM isContractItem k) n
  JOIN isContract h ON h.ContractNo = (SELECT x_isContract.ContractNo FROM x_isContract LIMIT 1) AND h.isContract = 'N'
  LEFT JOIN isProduct p ON p.ProductID = x_isContractItem.ProductID
 WHERE x_isContractItem.RowStatus = 'I';

UPDATE isContractItem SET
  ProductID = COALESCE(NULLIF(x_isContractItem.ProductID, ''), isContractItem.ProductID),
  SheetNo = COALESCE(NULLIF(x_isContractItem.SheetNo, ''), isContractItem.SheetNo),
  SheetDate = COALESCE(replace(substr(NULLIF(x_isContractItem.SheetDate, ''), 1, 10), '-', '.'), isContractItem.SheetDate),
  BeginDate = COALESCE(replace(substr(NULLIF(x_isContractItem.BeginDate, ''), 1, 10), '-', '.'), h.BeginDate),
  EndDate = COALESCE(replace(substr(NULLIF(x_isContractItem.EndDate, ''), 1, 10), '-', '.'), h.EndDate),
  ActualAmt = COALESCE(NULLIF(x_isContractItem.ActualAmt, ''), isContractItem.ActualAmt),
  BasePremiumAmt = COALESCE(NULLIF(x_isContractItem.BasePremiumAmt, ''), isContractItem.BasePremiumAmt),
  PremiumAmt = COALESCE(NULLIF(x_isContractItem.PremiumAmt, ''), isContractItem.PremiumAmt),
  CountryType = COALESCE(x_isContractItem.CountryType, isContractItem.CountryType),
  InsType = COALESCE(NULLIF(x_isContractItem.InsType, ''), h.InsType, isContractItem.InsType),
  PackageType = COALESCE(x_isContractItem.PackageType, isContractItem.PackageType),
  [Limit] = COALESCE(x_isContractItem.[Limit], isContractItem.[Limit]),
  Rate = COALESCE(x_isContractItem.Rate, isContractItem.Rate),
  n01 = COALESCE(x_isContractItem.n01, isContractItem.n01),
  n02 = COALESCE(x_isContractItem.n02, isContractItem.n02),
  n03 = COALESCE(x_isContractItem.n03, isContractItem.n03),
  n04 = COALESCE(x_isContractItem.n04, isContractItem.n04),
  n05 = COALESCE(x_isContractItem.n05, isContractItem.n05),
  n06 = COALESCE(x_isContractItem.n06, isContractItem.n06),
  n07 = COALESCE(x_isContractItem.n07, isContractItem.n07),
  n08 = COALESCE(x_isContractItem.n08, isContractItem.n08),
  n09 = COALESCE(x_isContractItem.n09, isContractItem.n09),
  n10 = COALESCE(x_isContractItem.n10, isContractItem.n10),
  LastUserName = COALESCE(NULLIF(x_isContractItem.LastUserName, ''), h.LastUserName)
FROM x_isContractItem
JOIN isContract h ON h.ContractNo = (SELECT x_isContract.ContractNo FROM x_isContract LIMIT 1) AND h.isContract = 'N'
WHERE x_isContractItem.RowStatus = 'U' AND isContractItem.ContractItemNo = x_isContractItem.ContractItemNo
  AND isContractItem.ContractNo = h.ContractNo;

SELECT v.ContractNo, v.isContract, v.ContractDate, v.CustID, v.CustName, v.AgentID, v.AgentName, v.EmpCode, v.SiteID,
       v.CurrencyID, v.ProductID, v.ProductName, v.BeginDate, v.EndDate, v.Duration, v.Status, v.StatusName, v.Type,
       v.PaymentType, v.InsType, v.PerPost, v.Descr, i.ContractItemNo, i.SheetNo, i.SheetDate, i.ActualAmt,
       i.BasePremiumAmt, i.PremiumAmt, v.PaidAmt, v.LastUserName
  FROM vIsContract v JOIN isContractItem i ON i.ContractNo = v.ContractNo
 WHERE v.ContractNo = (SELECT x_isContract.ContractNo FROM x_isContract LIMIT 1) AND v.isContract = 'N'
 ORDER BY i.ContractItemNo;
