-- Stands in for uspin_SEL_inPICount_List_Service: the header of count @PICountNo, then all its lines.
SELECT * FROM inPICountV WHERE PICountNo = @PICountNo;
SELECT * FROM inPICountItemV WHERE PICountNo = @PICountNo ORDER BY CAST(PICountItemID AS INTEGER);
