-- Stands in for the query uspar_GET_ContractCustomer: customers by code (@CustID) and/or by a part of the
-- name (@Name); with neither given, none.
SELECT CustID, Name, LastName, RegNo, CustType, Phone, Email, Addr1, CountryType,
       CASE WHEN COALESCE(LastName, '') <> '' THEN LastName || ' ' || Name ELSE Name END AS CustName
  FROM arCustomer
 WHERE (COALESCE(@CustID, '') <> '' OR COALESCE(@Name, '') <> '')
   AND (COALESCE(@CustID, '') = '' OR CustID = @CustID)
   AND (COALESCE(@Name, '') = '' OR Name LIKE '%' || @Name || '%' OR LastName LIKE '%' || @Name || '%')
 ORDER BY CustID;
