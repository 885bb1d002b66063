-- Stands in for uspws_SEL_cmTarifPayment_WebService (getTarifPayment): vendor @VendID's period @BeginDate..@EndDate.
-- 1: the lines of the vendor's returns in the period.
WITH p AS (SELECT replace(replace(substr(@BeginDate, 1, 10), '-', '.'), '/', '.') AS b,
                  replace(replace(substr(@EndDate, 1, 10), '-', '.'), '/', '.') AS e)
SELECT r.PReturnNo, r.ReturnDate, r.VendID, v.VendName, r.SiteID, r.Descr AS ReturnDescr, r.Status, d.LineNbr, d.InvtID,
 i.BarCode, i.Descr, d.Qty, d.Price, d.Qty * d.Price AS Amount, d.Reason
FROM p, wsPurchaseReturn r JOIN wsPurchaseReturnItem d ON d.PReturnNo = r.PReturnNo
 LEFT JOIN inVendor v ON v.VendID = r.VendID LEFT JOIN inInventory i ON i.InvtID = d.InvtID
WHERE r.VendID = @VendID AND r.ReturnDate BETWEEN p.b AND p.e
ORDER BY r.PReturnNo, CAST(d.LineNbr AS INTEGER);
-- 2: vendor @VendID's tariff payments in the period with their totals.
WITH p AS (SELECT replace(replace(substr(@BeginDate, 1, 10), '-', '.'), '/', '.') AS b,
                  replace(replace(substr(@EndDate, 1, 10), '-', '.'), '/', '.') AS e)
SELECT c.TarifPaymentNo, c.PayDate, c.VendID, c.Descr, c.Status,
 CASE c.Status WHEN 'P' THEN 'Төлөгдсөн' ELSE 'Төлөгдөөгүй' END AS StatusName, SUM(d.Qty * d.Price) AS TotalAmount
FROM p, cmTarifPayment c JOIN cmTarifPaymentItem d ON d.TarifPaymentNo = c.TarifPaymentNo
WHERE c.VendID = @VendID AND c.PayDate BETWEEN p.b AND p.e
GROUP BY c.TarifPaymentNo ORDER BY c.PayDate, c.TarifPaymentNo;
-- 3: the lines of those payments.
WITH p AS (SELECT replace(replace(substr(@BeginDate, 1, 10), '-', '.'), '/', '.') AS b,
                  replace(replace(substr(@EndDate, 1, 10), '-', '.'), '/', '.') AS e)
SELECT d.TarifPaymentNo, d.LineNbr, d.TarifID, d.TarifName, d.Qty, d.Price, d.Qty * d.Price AS Amount
FROM p, cmTarifPayment c JOIN cmTarifPaymentItem d ON d.TarifPaymentNo = c.TarifPaymentNo
WHERE c.VendID = @VendID AND c.PayDate BETWEEN p.b AND p.e
ORDER BY d.TarifPaymentNo, CAST(d.LineNbr AS INTEGER);
-- 4: vendor @VendID's totals for the period.
WITH p AS (SELECT replace(replace(substr(@BeginDate, 1, 10), '-', '.'), '/', '.') AS b,
                  replace(replace(substr(@EndDate, 1, 10), '-', '.'), '/', '.') AS e)
SELECT v.VendID, v.VendName, p.b AS BeginDate, p.e AS EndDate,
 (SELECT COALESCE(SUM(d.Qty * d.Price), 0) FROM wsPurchaseReturn r JOIN wsPurchaseReturnItem d ON d.PReturnNo = r.PReturnNo
  WHERE r.VendID = v.VendID AND r.ReturnDate BETWEEN p.b AND p.e) AS ReturnAmount,
 (SELECT COALESCE(SUM(d.Qty * d.Price), 0) FROM cmTarifPayment c JOIN cmTarifPaymentItem d ON d.TarifPaymentNo = c.TarifPaymentNo
  WHERE c.VendID = v.VendID AND c.PayDate BETWEEN p.b AND p.e) AS TarifAmount,
 (SELECT COALESCE(SUM(d.Qty * d.Price), 0) FROM cmTarifPayment c JOIN cmTarifPaymentItem d ON d.TarifPaymentNo = c.TarifPaymentNo
  WHERE c.VendID = v.VendID AND c.Status = 'P' AND c.PayDate BETWEEN p.b AND p.e) AS TarifPaidAmount
FROM p, inVendor v WHERE v.VendID = @VendID;
