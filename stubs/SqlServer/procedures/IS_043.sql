-- Stands in for the query IS_043 (sheet list search): sheets dated @BeginDate..@EndDate (FieldName/Value
-- pairs; yyyy.MM.dd or yyyy-MM-dd), optionally of @ProductID, @Status, @CustID. Columns match the
-- IS_043 layout in smQueryDetail.
SELECT v.ContractDate, v.ContractNo, v.SheetNo, v.CustName, v.ProductName, v.StatusName, v.PremiumAmt, v.AgentName,
       v.BeginDate, v.EndDate, v.ProductID, v.Status, v.CustID, v.InsType
  FROM vIsContract v
 WHERE v.isContract = 'N'
   AND v.CpnyID = COALESCE(NULLIF(@CpnyID, ''), v.CpnyID)
   AND v.ContractDate >= replace(replace(substr(@BeginDate, 1, 10), '-', '.'), '/', '.')
   AND v.ContractDate <= replace(replace(substr(@EndDate, 1, 10), '-', '.'), '/', '.')
   AND (COALESCE(@ProductID, '') IN ('', '-1') OR v.ProductID = @ProductID)
   AND (COALESCE(@Status, '') IN ('', '-1') OR v.Status = @Status)
   AND (COALESCE(@CustID, '') = '' OR v.CustID = @CustID)
 ORDER BY v.ContractDate, v.ContractNo;
