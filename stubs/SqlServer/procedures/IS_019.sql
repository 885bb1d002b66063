-- Stands in for the query IS_019: one contract (@ContractNo) for the contract screen, in six result sets:
-- 0 header (isContract = 'Y' for a contract, 'N' for a sheet), 1 payments, 2 totals per product,
-- 3 indemnity cases, 4 customer, 5 co-insurers (isContractCoManager).
SELECT v.ContractNo, v.isContract, v.ContractDate, v.CustID, v.CustName, v.AgentID, v.AgentName, v.EmpCode, v.SiteID,
       v.CurrencyID, v.ProductID, v.ProductName, v.BeginDate, v.EndDate, v.Duration, v.Status, v.StatusName, v.Type,
       v.PaymentType, v.InsType, v.PerPost, v.Descr, v.ItemCount, v.ActualAmt, v.PremiumAmt, v.PaidAmt, v.CpnyID,
       v.LastUserName, '' AS RowStatus, '' AS IPAddress, '' AS MACAddress
  FROM vIsContract v
 WHERE v.ContractNo = @ContractNo;

SELECT ContractNo, PaymentNo, PayDate, Amount
  FROM isContractPayment WHERE ContractNo = @ContractNo ORDER BY PayDate;

SELECT i.ProductID, p.ProductName, COUNT(*) AS ItemCount, SUM(i.ActualAmt) AS ActualAmt, SUM(i.PremiumAmt) AS PremiumAmt
  FROM isContractItem i LEFT JOIN isProduct p ON p.ProductID = i.ProductID
 WHERE i.ContractNo = @ContractNo
 GROUP BY i.ProductID, p.ProductName;

SELECT n.IndemnityNo, n.SheetNo, n.CaseDate, n.IndemRegDate, n.RequiredAmt, n.SolvedAmt, n.Status, st.ValueStr1 AS StatusName
  FROM isIndemnity n
  LEFT JOIN smConstants st ON st.ConstType = 'isIndemnity_Status' AND st.ConstKey = n.Status
 WHERE n.ContractNo = @ContractNo ORDER BY n.IndemRegDate;

SELECT cu.CustID, cu.Name, cu.LastName, cu.CustType, cu.Phone, cu.Email, cu.Addr1
  FROM isContract c JOIN arCustomer cu ON cu.CustID = c.CustID
 WHERE c.ContractNo = @ContractNo;

SELECT ContractNo, CoInsurerID, CoInsurerName, Percentage, '' AS RowStatus
  FROM isContractCoManager WHERE ContractNo = @ContractNo ORDER BY CAST(Percentage AS REAL) DESC, CoInsurerID;
