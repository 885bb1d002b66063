-- Stands in for uspws_SEL_Dashboard_WebService: vendor @VendID's movements between @BeginDate and @EndDate:
-- a summary (no row when none), sales by day, sales by item, sales by site.
WITH p AS (SELECT replace(replace(substr(@BeginDate, 1, 10), '-', '.'), '/', '.') AS b,
                  replace(replace(substr(@EndDate, 1, 10), '-', '.'), '/', '.') AS e)
SELECT v.VendID, v.VendName, p.b AS BeginDate, p.e AS EndDate,
 SUM(CASE WHEN t.TranType = 'S' THEN t.Qty ELSE 0 END) AS SalesQty,
 SUM(CASE WHEN t.TranType = 'S' THEN t.Amount ELSE 0 END) AS SalesAmount,
 SUM(CASE WHEN t.TranType = 'R' THEN t.Qty ELSE 0 END) AS ReceiptQty,
 SUM(CASE WHEN t.TranType = 'P' THEN t.Qty ELSE 0 END) AS ReturnQty, COUNT(DISTINCT t.InvtID) AS ItemCount
FROM p, inVendor v JOIN wsInvtTran t ON t.VendID = v.VendID
WHERE v.VendID = @VendID AND t.TranDate BETWEEN p.b AND p.e
GROUP BY v.VendID;
WITH p AS (SELECT replace(replace(substr(@BeginDate, 1, 10), '-', '.'), '/', '.') AS b,
                  replace(replace(substr(@EndDate, 1, 10), '-', '.'), '/', '.') AS e)
SELECT t.TranDate, SUM(t.Qty) AS SalesQty, SUM(t.Amount) AS SalesAmount
FROM p, wsInvtTran t WHERE t.VendID = @VendID AND t.TranType = 'S' AND t.TranDate BETWEEN p.b AND p.e
GROUP BY t.TranDate ORDER BY t.TranDate;
WITH p AS (SELECT replace(replace(substr(@BeginDate, 1, 10), '-', '.'), '/', '.') AS b,
                  replace(replace(substr(@EndDate, 1, 10), '-', '.'), '/', '.') AS e)
SELECT t.InvtID, t.Descr, SUM(t.Qty) AS SalesQty, SUM(t.Amount) AS SalesAmount
FROM p, wsInvtTranV t WHERE t.VendID = @VendID AND t.TranType = 'S' AND t.TranDate BETWEEN p.b AND p.e
GROUP BY t.InvtID ORDER BY SUM(t.Amount) DESC;
WITH p AS (SELECT replace(replace(substr(@BeginDate, 1, 10), '-', '.'), '/', '.') AS b,
                  replace(replace(substr(@EndDate, 1, 10), '-', '.'), '/', '.') AS e)
SELECT t.SiteID, t.SiteName, SUM(t.Qty) AS SalesQty, SUM(t.Amount) AS SalesAmount
FROM p, wsInvtTranV t WHERE t.VendID = @VendID AND t.TranType = 'S' AND t.TranDate BETWEEN p.b AND p.e
GROUP BY t.SiteID ORDER BY t.SiteID;
