-- Stands in for uspws_SEL_InvtBalance_WebServiceByInvt: item @InvtID of vendor @VendID between @BeginDate and
-- @EndDate: its totals (no row when the item is not the vendor's), then its movements in the period.
WITH p AS (SELECT replace(replace(substr(@BeginDate, 1, 10), '-', '.'), '/', '.') AS b,
                  replace(replace(substr(@EndDate, 1, 10), '-', '.'), '/', '.') AS e)
SELECT i.InvtID, i.BarCode, i.Descr, v.VendID, v.VendName, p.b AS BeginDate, p.e AS EndDate,
 COALESCE(SUM(CASE WHEN t.TranDate < p.b THEN t.SignedQty END), 0) AS BeginQty,
 COALESCE(SUM(CASE WHEN t.TranDate BETWEEN p.b AND p.e AND t.TranType = 'R' THEN t.Qty END), 0) AS ReceiptQty,
 COALESCE(SUM(CASE WHEN t.TranDate BETWEEN p.b AND p.e AND t.TranType = 'S' THEN t.Qty END), 0) AS SalesQty,
 COALESCE(SUM(CASE WHEN t.TranDate BETWEEN p.b AND p.e AND t.TranType = 'P' THEN t.Qty END), 0) AS ReturnQty,
 COALESCE(SUM(CASE WHEN t.TranDate <= p.e THEN t.SignedQty END), 0) AS EndQty
FROM p, inInventory i JOIN inVendor v ON v.VendID = i.VendID LEFT JOIN wsInvtTranV t ON t.InvtID = i.InvtID
WHERE i.InvtID = @InvtID AND i.VendID = @VendID GROUP BY i.InvtID;
WITH p AS (SELECT replace(replace(substr(@BeginDate, 1, 10), '-', '.'), '/', '.') AS b,
                  replace(replace(substr(@EndDate, 1, 10), '-', '.'), '/', '.') AS e)
SELECT t.TranNo, t.TranDate, t.TranType, t.TypeName, t.SiteID, t.SiteName, t.Qty, t.Amount
FROM p, wsInvtTranV t WHERE t.InvtID = @InvtID AND t.VendID = @VendID AND t.TranDate BETWEEN p.b AND p.e
ORDER BY t.TranDate, t.TranNo;
