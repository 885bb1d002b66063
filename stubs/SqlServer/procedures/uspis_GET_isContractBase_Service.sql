-- Stands in for the procedure uspis_GET_isContractBase_Service: history totals of contract @ContractNo
-- (only the item @SheetNo when given): premium, paid, indemnities; IndemnityReason of case @IndemnityNo
-- (else of the latest case). No row for an unknown contract.
SELECT (SELECT COALESCE(SUM(i.PremiumAmt), 0) FROM isContractItem i
         WHERE i.ContractNo = c.ContractNo AND (COALESCE(@SheetNo, '') = '' OR i.SheetNo = @SheetNo)) AS ContractAmt,
       (SELECT COALESCE(SUM(pm.Amount), 0) FROM isContractPayment pm WHERE pm.ContractNo = c.ContractNo) AS PaidAmt,
       COALESCE(SUM(n.SolvedAmt), 0) AS SolvedAmt,
       COALESCE(SUM(n.HutaamjAmt), 0) AS TotalHutaamjAmt,
       COUNT(n.IndemnityNo) AS TotalIndemnityCount,
       COALESCE(SUM(n.RequiredAmt), 0) AS TotalIndemnityAmount,
       COALESCE(SUM(n.ReturnAmt), 0) AS TotalReturnAmt,
       COALESCE((SELECT x.IndemnityReason FROM isIndemnity x WHERE x.IndemnityNo = @IndemnityNo AND x.ContractNo = c.ContractNo),
                (SELECT x.IndemnityReason FROM isIndemnity x WHERE x.ContractNo = c.ContractNo
                  ORDER BY x.IndemRegDate DESC LIMIT 1), '') AS IndemnityReason
  FROM isContract c
  LEFT JOIN isIndemnity n ON n.ContractNo = c.ContractNo AND (COALESCE(@SheetNo, '') = '' OR n.SheetNo = @SheetNo)
 WHERE c.ContractNo = @ContractNo
 GROUP BY c.ContractNo;
