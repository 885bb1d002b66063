-- Stands in for the report procedure of IS00101 (contract list): contracts dated @BeginDate..@EndDate
-- (yyyy.MM.dd or yyyy-MM-dd), optionally of @ProductID.
SELECT v.ContractNo, v.ContractDate, v.CustName, v.ProductName, v.ItemCount, v.ActualAmt, v.PremiumAmt, v.PaidAmt,
       v.StatusName
  FROM vIsContract v
 WHERE v.isContract = 'Y'
   AND v.ContractDate >= replace(replace(substr(@BeginDate, 1, 10), '-', '.'), '/', '.')
   AND v.ContractDate <= replace(replace(substr(@EndDate, 1, 10), '-', '.'), '/', '.')
   AND (COALESCE(@ProductID, '') = '' OR v.ProductID = @ProductID)
 ORDER BY v.ContractDate, v.ContractNo;
