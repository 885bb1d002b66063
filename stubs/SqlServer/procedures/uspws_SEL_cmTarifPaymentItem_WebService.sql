-- Stands in for uspws_SEL_cmTarifPaymentItem_WebService: the lines of tariff payment @TarifPaymentNo.
SELECT c.TarifPaymentNo, c.PayDate, c.VendID, v.VendName, d.LineNbr, d.TarifID, d.TarifName, d.Qty, d.Price,
 d.Qty * d.Price AS Amount
FROM cmTarifPayment c JOIN cmTarifPaymentItem d ON d.TarifPaymentNo = c.TarifPaymentNo LEFT JOIN inVendor v ON v.VendID = c.VendID
WHERE c.TarifPaymentNo = @TarifPaymentNo ORDER BY CAST(d.LineNbr AS INTEGER);
