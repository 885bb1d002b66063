-- Stands in for the procedure uspis_BRWS_isContractBase_SERVICE (mobile contract list): contracts of the
-- company (@CpnyID) dated @BeginDate..@EndDate, of @Status (-1 = all), void ones only when
-- @IsShowVoidContract = 'Y'. Two result sets: InsuranceEntity and ContractStatus.
SELECT v.ActualAmt, v.PremiumAmt, v.PaidAmt, v.PremiumAmt - v.PaidAmt AS DiffAmt, v.ContractNo, v.ContractDate,
       v.SiteID, v.AgentName, v.StatusName, v.CustName, v.PremiumAmt AS ContractAmt, v.ProductName, v.ItemCount,
       v.ProductID, v.Status
  FROM vIsContract v
 WHERE v.isContract = 'Y'
   AND v.CpnyID = COALESCE(NULLIF(@CpnyID, ''), v.CpnyID)
   AND v.ContractDate >= COALESCE(replace(replace(substr(NULLIF(@BeginDate, ''), 1, 10), '-', '.'), '/', '.'), '0000')
   AND v.ContractDate <= COALESCE(replace(replace(substr(NULLIF(@EndDate, ''), 1, 10), '-', '.'), '/', '.'), '9999')
   AND (COALESCE(@Status, '-1') IN ('-1', '') OR v.Status = @Status)
   AND (COALESCE(@IsShowVoidContract, 'N') = 'Y' OR v.Status <> 'V')
 ORDER BY v.ContractDate, v.ContractNo;

SELECT ConstKey AS Status, ValueStr1 AS StatusName
  FROM smConstants
 WHERE ConstType = 'isContract_Status' AND (COALESCE(@Status, '-1') IN ('-1', '') OR ConstKey = @Status)
 ORDER BY CAST(ValueNum AS INTEGER);
