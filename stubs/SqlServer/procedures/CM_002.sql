-- Stands in for the query CM_002: currencies, optionally one @CurrencyID.
SELECT CurrencyID, Descr, Rate
  FROM cmCurrency
 WHERE COALESCE(@CurrencyID, '') = '' OR CurrencyID = @CurrencyID
 ORDER BY CASE CurrencyID WHEN 'MNT' THEN 0 ELSE 1 END, CurrencyID;
