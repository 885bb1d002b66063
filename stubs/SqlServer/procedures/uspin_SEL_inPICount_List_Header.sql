-- Stands in for uspin_SEL_inPICount_List_Header: the header of count @PICountNo with its totals.
SELECT * FROM inPICountV WHERE PICountNo = @PICountNo;
