-- Stands in for uspin_SEL_inPICount_Service: the item of @BarCode, then the lines of count @PICountNo with that barcode.
SELECT InvtID, BarCode, Descr, BaseUnitID, PrimaryBinCode, VendID, MaterialType, POPrice, AvgCost
FROM inInventory WHERE BarCode = @BarCode;
SELECT * FROM inPICountItemV WHERE PICountNo = @PICountNo AND BarCode = @BarCode ORDER BY CAST(PICountItemID AS INTEGER);
