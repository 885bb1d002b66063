-- Stands in for uspin_SEL_inInvetory_Service: the item of @BarCode (Inventory), then its stock and prices by site
-- (InventoryDetail).
SELECT i.InvtID, i.BarCode, i.Descr, i.BaseUnitID, i.PrimaryBinCode, i.VendID, i.MaterialType, v.VendName,
 m.MaterialName, i.POPrice, (SELECT COALESCE(SUM(s.HandQty), 0) FROM inItemSite s WHERE s.InvtID = i.InvtID) AS HandTotalQty
FROM inInventory i LEFT JOIN inVendor v ON v.VendID = i.VendID LEFT JOIN inMaterialType m ON m.MaterialType = i.MaterialType
WHERE i.BarCode = @BarCode;
SELECT s.SiteID, s.StandardPrice, s.HandQty, s.SpecialPrice, t.SiteName, t.ZoneID
FROM inInventory i JOIN inItemSite s ON s.InvtID = i.InvtID JOIN inSite t ON t.SiteID = s.SiteID
WHERE i.BarCode = @BarCode ORDER BY s.SiteID;
