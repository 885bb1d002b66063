-- Stands in for the procedure uspsm_SEL_smScreenByFormNames: the screens named in the comma-separated
-- list @FormNames (the `screen` request header).
SELECT ScreenID, NameSpace, FormName, Descr
  FROM smScreen
 WHERE instr(',' || replace(COALESCE(@FormNames, ''), ' ', '') || ',', ',' || FormName || ',') > 0
 ORDER BY instr(',' || replace(COALESCE(@FormNames, ''), ' ', '') || ',', ',' || FormName || ',');
