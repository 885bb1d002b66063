-- Stands in for the query IS_023: saves a contract header (<isContract>, isContract = 'Y') and answers its
-- ContractNo in the first cell. RowStatus I = new contract with the next number C000nnn, U = update of
-- <ContractNo> (fields left out keep their value), D = delete with its items. Items and co-insurers are
-- saved by IS_022.
UPDATE x_isContract
   SET ContractNo = (SELECT 'C' || printf('%06d', COALESCE(MAX(CAST(substr(k.ContractNo, 2) AS INTEGER)), 0) + 1)
                       FROM isContract k WHERE k.ContractNo LIKE 'C%')
 WHERE x_isContract.RowStatus = 'I';

INSERT INTO isContract (ContractNo, isContract, ContractDate, CustID, AgentID, EmpCode, SiteID, CurrencyID, ProductID,
       BeginDate, EndDate, Duration, Status, Type, PaymentType, InsType, PerPost, Descr, CpnyID, LastUserName)
SELECT x_isContract.ContractNo, 'Y',
       COALESCE(replace(substr(NULLIF(x_isContract.ContractDate, ''), 1, 10), '-', '.'), strftime('%Y.%m.%d', 'now')),
       x_isContract.CustID, x_isContract.AgentID,
       COALESCE(NULLIF(x_isContract.EmpCode, ''), @EmpCode),
       x_isContract.SiteID, COALESCE(NULLIF(x_isContract.CurrencyID, ''), 'MNT'),
       NULLIF(x_isContract.ProductID, ''),
       replace(substr(x_isContract.BeginDate, 1, 10), '-', '.'), replace(substr(x_isContract.EndDate, 1, 10), '-', '.'),
       x_isContract.Duration, COALESCE(NULLIF(x_isContract.Status, ''), 'H'), COALESCE(NULLIF(x_isContract.Type, ''), '1'),
       x_isContract.PaymentType, x_isContract.InsType, x_isContract.PerPost, x_isContract.Descr,
       COALESCE(NULLIF(@CpnyID, ''), 'BODI'), x_isContract.LastUserName
  FROM x_isContract
 WHERE x_isContract.RowStatus = 'I';

UPDATE isContract SET
  ContractDate = COALESCE(replace(substr(NULLIF(x_isContract.ContractDate, ''), 1, 10), '-', '.'), isContract.ContractDate),
  CustID = COALESCE(NULLIF(x_isContract.CustID, ''), isContract.CustID),
  AgentID = COALESCE(NULLIF(x_isContract.AgentID, ''), isContract.AgentID),
  EmpCode = COALESCE(NULLIF(x_isContract.EmpCode, ''), isContract.EmpCode),
  SiteID = COALESCE(NULLIF(x_isContract.SiteID, ''), isContract.SiteID),
  CurrencyID = COALESCE(NULLIF(x_isContract.CurrencyID, ''), isContract.CurrencyID),
  ProductID = COALESCE(NULLIF(x_isContract.ProductID, ''), isContract.ProductID),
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
WHERE x_isContract.RowStatus = 'U' AND isContract.ContractNo = x_isContract.ContractNo AND isContract.isContract = 'Y';

DELETE FROM isContractItem WHERE ContractNo IN
  (SELECT x_isContract.ContractNo FROM x_isContract WHERE x_isContract.RowStatus = 'D');
DELETE FROM isContractCoManager WHERE ContractNo IN
  (SELECT x_isContract.ContractNo FROM x_isContract WHERE x_isContract.RowStatus = 'D');
DELETE FROM isContract WHERE isContract = 'Y' AND ContractNo IN
  (SELECT x_isContract.ContractNo FROM x_isContract WHERE x_isContract.RowStatus = 'D');

SELECT x_isContract.ContractNo, x_isContract.RowStatus, c.isContract, c.ContractDate, c.CustID, c.ProductID, c.Status,
       c.PerPost
  FROM x_isContract LEFT JOIN isContract c ON c.ContractNo = x_isContract.ContractNo
 WHERE x_isContract.RowStatus = 'D' OR c.ContractNo IS NOT NULL;
