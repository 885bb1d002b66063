-- Stands in for the query IS_021: the item properties of product @ProductID shown on screen @ShowType
-- (C = contract, S = sheet; B-rows show on both). FieldName is the item column holding the value.
SELECT PropertyID, ColumnCaption, 'n' || PropertyID AS FieldName, isRequired, DataType, ShowType, ViewOrder, ProductID
  FROM isProductProperty
 WHERE ProductID = @ProductID
   AND (COALESCE(@ShowType, '') = '' OR ShowType IN (@ShowType, 'B'))
 ORDER BY CAST(ViewOrder AS INTEGER);
