-- Stands in for the procedure uspis_SEL_isIndemnityList_Service (mobile indemnity list): cases registered
-- @BeginDate..@EndDate of @Status (-1 = all) and @CaseZipCode (-1 = all). Three result sets:
-- IndemnityEntity, ContractStatus (indemnity statuses) and IndVoidReason.
SELECT n.IndemnityNo, n.IndemRegDate, n.RequiredAmt, n.CalculateAmt, n.SheetNo, n.SolvedAmt, n.ContractNo,
       v.CustName AS CustomerName, n.CaseNo, e.FirstName1 || ' ' || e.LastName1 AS EmpName, n.CaseEndSolveDate,
       v.ProductName, n.CaseDate, st.ValueStr1 AS StatusName, n.Status, n.Reason
  FROM isIndemnity n
  LEFT JOIN vIsContract v ON v.ContractNo = n.ContractNo
  LEFT JOIN hrEmployee e ON e.EmpCode = n.EmpCode
  LEFT JOIN smConstants st ON st.ConstType = 'isIndemnity_Status' AND st.ConstKey = n.Status
 WHERE n.IndemRegDate >= COALESCE(replace(replace(substr(NULLIF(@BeginDate, ''), 1, 10), '-', '.'), '/', '.'), '0000')
   AND n.IndemRegDate <= COALESCE(replace(replace(substr(NULLIF(@EndDate, ''), 1, 10), '-', '.'), '/', '.'), '9999')
   AND (COALESCE(@Status, '-1') IN ('-1', '') OR n.Status = @Status)
   AND (COALESCE(@CaseZipCode, '-1') IN ('-1', '') OR n.CaseZipCode = @CaseZipCode)
 ORDER BY n.IndemRegDate, n.IndemnityNo;

SELECT ConstKey AS Status, ValueStr1 AS StatusName
  FROM smConstants
 WHERE ConstType = 'isIndemnity_Status' AND (COALESCE(@Status, '-1') IN ('-1', '') OR ConstKey = @Status)
 ORDER BY CAST(ValueNum AS INTEGER);

SELECT ConstKey AS ReasonID, ValueStr1 AS ReasonName
  FROM smConstants
 WHERE ConstType = 'isIndemnity_VoidReason'
   AND (COALESCE(@VoidReasonStatus, '-1') IN ('-1', '') OR ConstKey = @VoidReasonStatus)
 ORDER BY CAST(ValueNum AS INTEGER);
