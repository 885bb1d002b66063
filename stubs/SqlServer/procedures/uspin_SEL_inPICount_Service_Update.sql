-- Stands in for uspin_SEL_inPICount_Service_Update: saves the counted quantity of line @PICountItemID (of @PICountNo when
-- sent). A non-zero @UnitQty gives CountedQty = UnitQty * QtyPerUnit; otherwise a sent @CountedQty is taken as it is.
-- Answers the saved line (no row: no such line).
UPDATE inPICountItem SET
 CountedQty = CASE WHEN CAST(COALESCE(NULLIF(@UnitQty, ''), '0') AS REAL) <> 0
   THEN @UnitQty * COALESCE(NULLIF(NULLIF(@QtyPerUnit, ''), '0'), QtyPerUnit)
   ELSE COALESCE(NULLIF(@CountedQty, ''), CountedQty) END,
 UnitQty = COALESCE(NULLIF(@UnitQty, ''), UnitQty),
 UnitID = COALESCE(NULLIF(@UnitID, ''), UnitID),
 QtyPerUnit = COALESCE(NULLIF(NULLIF(@QtyPerUnit, ''), '0'), QtyPerUnit),
 ReasonTypeID = COALESCE(@ReasonTypeID, ReasonTypeID),
 ReasonTypeDescr = COALESCE(@ReasonTypeDescr, ReasonTypeDescr),
 ExpireDate = COALESCE(NULLIF(@ExpireDate, ''), ExpireDate),
 Status = 'C',
 LastUpdate = strftime('%Y.%m.%d %H:%M:%S', 'now', 'localtime')
WHERE PICountItemID = @PICountItemID AND (COALESCE(@PICountNo, '') = '' OR PICountNo = @PICountNo);
SELECT * FROM inPICountItemV
WHERE PICountItemID = @PICountItemID AND (COALESCE(@PICountNo, '') = '' OR PICountNo = @PICountNo);
