-- Stands in for the query IS_020: insurance products of the company @CpnyID, optionally one @ProductID,
-- those of @ProductCategoryID or those whose name contains @ProductName.
SELECT ProductID, ProductName, NumberingType, ProductCategoryID
  FROM isProduct
 WHERE CpnyID = COALESCE(NULLIF(@CpnyID, ''), CpnyID)
   AND (COALESCE(@ProductID, '') = '' OR ProductID = @ProductID)
   AND (COALESCE(@ProductCategoryID, '') = '' OR ProductCategoryID = @ProductCategoryID)
   AND (COALESCE(@ProductName, '') = '' OR ProductName LIKE '%' || @ProductName || '%')
 ORDER BY ProductID;
