-- Stands in for the procedure uspis_BRWS_isContractSheet_Service (mobile sheet list): sheets
-- (isContract = 'N') of the company dated @BeginDate..@EndDate and of @Status (-1 = all). Two result sets:
-- InsuranceEntity and ContractStatus.
SELECT v.ActualAmt, v.PremiumAmt, v.PaidAmt, v.PremiumAmt - v.PaidAmt AS DiffAmt, v.ContractNo, v.SheetNo,
       v.ContractDate, v.SiteID, v.AgentName, v.StatusName, v.CustName, v.PremiumAmt AS ContractAmt, v.ProductName,
       v.ItemCount, v.ProductID, v.Status
  FROM vIsContract v
 WHERE v.isContract = 'N'
   AND v.CpnyID = COALESCE(NULLIF(@CpnyID, ''), v.CpnyID)
   AND v.ContractDate >= COALESCE(replace(replace(substr(NULLIF(@BeginDate, ''), 1, 10), '-', '.'), '/', '.'), '0000')
   AND v.ContractDate <= COALESCE(replace(replace(substr(NULLIF(@EndDate, ''), 1, 10), '-', '.'), '/', '.'), '9999')
   AND (COALESCE(@Status, '-1') IN ('-1', '') OR v.Status = @Status)
 ORDER BY v.ContractDate, v.ContractNo;

SELECT ConstKey AS Status, ValueStr1 AS StatusName
  FROM smConstants
 WHERE ConstType = 'isContract_Status' AND ConstKey IN ('H', 'C', 'V')
   AND (COALESCE(@Status, '-1') IN ('-1', '') OR ConstKey = @Status)
 ORDER BY CAST(ValueNum AS INTEGER);
