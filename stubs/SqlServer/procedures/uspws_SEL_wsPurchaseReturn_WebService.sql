-- Stands in for uspws_SEL_wsPurchaseReturn_WebService (getWsPurchaseReturn): the lines of return @PReturnNo.
SELECT r.PReturnNo, r.ReturnDate, r.VendID, v.VendName, r.SiteID, r.Descr AS ReturnDescr, r.Status, d.LineNbr, d.InvtID,
 i.BarCode, i.Descr, d.Qty, d.Price, d.Qty * d.Price AS Amount, d.Reason
FROM wsPurchaseReturn r JOIN wsPurchaseReturnItem d ON d.PReturnNo = r.PReturnNo
 LEFT JOIN inVendor v ON v.VendID = r.VendID LEFT JOIN inInventory i ON i.InvtID = d.InvtID
WHERE r.PReturnNo = @PReturnNo
ORDER BY CAST(d.LineNbr AS INTEGER);
