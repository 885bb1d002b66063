-- Stands in for query uspws_SEL_InvtBalance_WebService: vendor @VendID's stock between @BeginDate and @EndDate:
-- the vendor's totals, totals by item, balance by site at @EndDate, receipts and purchase returns in the period.
WITH p AS (SELECT replace(replace(substr(@BeginDate, 1, 10), '-', '.'), '/', '.') AS b,
                  replace(replace(substr(@EndDate, 1, 10), '-', '.'), '/', '.') AS e)
SELECT v.VendID, v.VendName, p.b AS BeginDate, p.e AS EndDate,
 COALESCE(SUM(CASE WHEN t.TranDate < p.b THEN t.SignedQty END), 0) AS BeginQty,
 COALESCE(SUM(CASE WHEN t.TranDate BETWEEN p.b AND p.e AND t.TranType = 'R' THEN t.Qty END), 0) AS ReceiptQty,
 COALESCE(SUM(CASE WHEN t.TranDate BETWEEN p.b AND p.e AND t.TranType = 'S' THEN t.Qty END), 0) AS SalesQty,
 COALESCE(SUM(CASE WHEN t.TranDate BETWEEN p.b AND p.e AND t.TranType = 'P' THEN t.Qty END), 0) AS ReturnQty,
 COALESCE(SUM(CASE WHEN t.TranDate <= p.e THEN t.SignedQty END), 0) AS EndQty
FROM p, inVendor v LEFT JOIN wsInvtTranV t ON t.VendID = v.VendID
WHERE v.VendID = @VendID GROUP BY v.VendID;
WITH p AS (SELECT replace(replace(substr(@BeginDate, 1, 10), '-', '.'), '/', '.') AS b,
                  replace(replace(substr(@EndDate, 1, 10), '-', '.'), '/', '.') AS e)
SELECT i.InvtID, i.BarCode, i.Descr,
 COALESCE(SUM(CASE WHEN t.TranDate < p.b THEN t.SignedQty END), 0) AS BeginQty,
 COALESCE(SUM(CASE WHEN t.TranDate BETWEEN p.b AND p.e AND t.TranType = 'R' THEN t.Qty END), 0) AS ReceiptQty,
 COALESCE(SUM(CASE WHEN t.TranDate BETWEEN p.b AND p.e AND t.TranType = 'S' THEN t.Qty END), 0) AS SalesQty,
 COALESCE(SUM(CASE WHEN t.TranDate BETWEEN p.b AND p.e AND t.TranType = 'P' THEN t.Qty END), 0) AS ReturnQty,
 COALESCE(SUM(CASE WHEN t.TranDate <= p.e THEN t.SignedQty END), 0) AS EndQty
FROM p, inInventory i LEFT JOIN wsInvtTranV t ON t.InvtID = i.InvtID AND t.VendID = i.VendID
WHERE i.VendID = @VendID GROUP BY i.InvtID ORDER BY i.InvtID;
WITH p AS (SELECT replace(replace(substr(@BeginDate, 1, 10), '-', '.'), '/', '.') AS b,
                  replace(replace(substr(@EndDate, 1, 10), '-', '.'), '/', '.') AS e)
SELECT t.SiteID, t.SiteName, SUM(t.SignedQty) AS EndQty
FROM p, wsInvtTranV t WHERE t.VendID = @VendID AND t.TranDate <= p.e
GROUP BY t.SiteID ORDER BY t.SiteID;
WITH p AS (SELECT replace(replace(substr(@BeginDate, 1, 10), '-', '.'), '/', '.') AS b,
                  replace(replace(substr(@EndDate, 1, 10), '-', '.'), '/', '.') AS e)
SELECT t.TranNo, t.TranDate, t.InvtID, t.Descr, t.SiteID, t.Qty, t.Amount
FROM p, wsInvtTranV t WHERE t.VendID = @VendID AND t.TranType = 'R' AND t.TranDate BETWEEN p.b AND p.e
ORDER BY t.TranDate, t.TranNo;
WITH p AS (SELECT replace(replace(substr(@BeginDate, 1, 10), '-', '.'), '/', '.') AS b,
                  replace(replace(substr(@EndDate, 1, 10), '-', '.'), '/', '.') AS e)
SELECT t.TranNo AS PReturnNo, t.TranDate, t.InvtID, t.Descr, t.SiteID, t.Qty, t.Amount
FROM p, wsInvtTranV t WHERE t.VendID = @VendID AND t.TranType = 'P' AND t.TranDate BETWEEN p.b AND p.e
ORDER BY t.TranDate, t.TranNo;
