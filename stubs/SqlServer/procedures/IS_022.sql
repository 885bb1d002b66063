-- Stands in for the query IS_022: saves the items (<isContractItem>, already stamped with the contract
-- number) and the co-insurers (<isContractCoManager>) of a contract; answers the contract's items.
-- Item RowStatus: I = new item (next ContractItemNo), U = update by ContractItemNo, D = delete; other
-- rows are left as they are. Co-insurers: when any are sent they replace the stored list (rows with
-- RowStatus D are left out).

-- A new contract's number is only on its items: copy it to the header row of the input.
UPDATE x_isContract SET ContractNo = (SELECT MAX(x_isContractItem.ContractNo) FROM x_isContractItem)
 WHERE COALESCE(x_isContract.ContractNo, '') = '';

DELETE FROM isContractItem WHERE ContractItemNo IN
  (SELECT x_isContractItem.ContractItemNo FROM x_isContractItem WHERE x_isContractItem.RowStatus = 'D');

UPDATE isContractItem SET
  ProductID = COALESCE(NULLIF(x_isContractItem.ProductID, ''), isContractItem.ProductID),
  SheetNo = COALESCE(NULLIF(x_isContractItem.SheetNo, ''), isContractItem.SheetNo),
  SheetDate = COALESCE(replace(substr(NULLIF(x_isContractItem.SheetDate, ''), 1, 10), '-', '.'), isContractItem.SheetDate),
  BeginDate = COALESCE(replace(substr(NULLIF(x_isContractItem.BeginDate, ''), 1, 10), '-', '.'), isContractItem.BeginDate),
  EndDate = COALESCE(replace(substr(NULLIF(x_isContractItem.EndDate, ''), 1, 10), '-', '.'), isContractItem.EndDate),
  ActualAmt = COALESCE(NULLIF(x_isContractItem.ActualAmt, ''), isContractItem.ActualAmt),
  BasePremiumAmt = COALESCE(NULLIF(x_isContractItem.BasePremiumAmt, ''), isContractItem.BasePremiumAmt),
  PremiumAmt = COALESCE(NULLIF(x_isContractItem.PremiumAmt, ''), isContractItem.PremiumAmt),
  CountryType = COALESCE(x_isContractItem.CountryType, isContractItem.CountryType),
  InsType = COALESCE(x_isContractItem.InsType, isContractItem.InsType),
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
  LastUserName = COALESCE(NULLIF(@UserName, ''), isContractItem.LastUserName)
FROM x_isContractItem
WHERE x_isContractItem.RowStatus = 'U' AND isContractItem.ContractItemNo = x_isContractItem.ContractItemNo;

INSERT INTO isContractItem (ContractItemNo, ContractNo, ProductID, SheetNo, SheetDate, BeginDate, EndDate, ActualAmt,
       BasePremiumAmt, PremiumAmt, CountryType, InsType, PackageType, [Limit], Rate,
       n01, n02, n03, n04, n05, n06, n07, n08, n09, n10, LastUserName)
SELECT (SELECT COALESCE(MAX(CAST(k.ContractItemNo AS INTEGER)), 100000) FROM isContractItem k) + ROW_NUMBER() OVER (),
       x_isContractItem.ContractNo, x_isContractItem.ProductID,
       COALESCE(NULLIF(x_isContractItem.SheetNo, ''), 'P' || x_isContractItem.ProductID || '-' ||
                printf('%05d', (SELECT COALESCE(MAX(CAST(k.ContractItemNo AS INTEGER)), 100000) - 100000 FROM isContractItem k)
                               + ROW_NUMBER() OVER ())),
       replace(substr(x_isContractItem.SheetDate, 1, 10), '-', '.'),
       replace(substr(x_isContractItem.BeginDate, 1, 10), '-', '.'), replace(substr(x_isContractItem.EndDate, 1, 10), '-', '.'),
       x_isContractItem.ActualAmt, COALESCE(NULLIF(x_isContractItem.BasePremiumAmt, ''), x_isContractItem.PremiumAmt),
       x_isContractItem.PremiumAmt, x_isContractItem.CountryType, x_isContractItem.InsType, x_isContractItem.PackageType,
       x_isContractItem.[Limit], x_isContractItem.Rate,
       x_isContractItem.n01, x_isContractItem.n02, x_isContractItem.n03, x_isContractItem.n04, x_isContractItem.n05,
       x_isContractItem.n06, x_isContractItem.n07, x_isContractItem.n08, x_isContractItem.n09, x_isContractItem.n10,
       @UserName
  FROM x_isContractItem
 WHERE x_isContractItem.RowStatus = 'I' AND COALESCE(x_isContractItem.ContractNo, '') <> '';

-- A header saved without a product takes its first item's product.
UPDATE isContract SET ProductID = (SELECT MIN(i.ProductID) FROM isContractItem i WHERE i.ContractNo = isContract.ContractNo)
 WHERE COALESCE(ProductID, '') = '' AND ContractNo IN (SELECT x_isContract.ContractNo FROM x_isContract);

DELETE FROM isContractCoManager
 WHERE ContractNo IN (SELECT x_isContract.ContractNo FROM x_isContract)
   AND EXISTS (SELECT 1 FROM x_isContractCoManager);

INSERT INTO isContractCoManager (ContractNo, CoInsurerID, CoInsurerName, Percentage)
SELECT (SELECT x_isContract.ContractNo FROM x_isContract LIMIT 1), x_isContractCoManager.CoInsurerID,
       x_isContractCoManager.CoInsurerName, x_isContractCoManager.Percentage
  FROM x_isContractCoManager
 WHERE COALESCE(x_isContractCoManager.RowStatus, '') <> 'D'
   AND (SELECT COALESCE(x_isContract.ContractNo, '') FROM x_isContract LIMIT 1) <> '';

SELECT i.ContractItemNo, i.ContractNo, i.ProductID, i.SheetNo, i.SheetDate, i.BeginDate, i.EndDate, i.ActualAmt,
       i.BasePremiumAmt, i.PremiumAmt, i.n01, i.n02, i.n03, i.n04, i.n05, i.n06, i.n07, i.n08, i.n09, i.n10
  FROM isContractItem i
 WHERE i.ContractNo IN (SELECT x_isContract.ContractNo FROM x_isContract)
 ORDER BY i.ContractItemNo;
