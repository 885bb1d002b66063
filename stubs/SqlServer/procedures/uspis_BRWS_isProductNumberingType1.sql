-- Stands in for the procedure uspis_BRWS_isProductNumberingType1: the sheet numbering type of product
-- @ProductID ('1' = automatic).
SELECT ProductID, ProductName, NumberingType
  FROM isProduct
 WHERE ProductID = @ProductID;
