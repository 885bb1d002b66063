-- Stands in for the query uspis_UPDATE_arCustomerDLG: inserts or updates customer <arCustomer> (key
-- CustID; on update, fields left out or empty keep their stored value) and answers the saved row.
UPDATE arCustomer SET
  Name = COALESCE(NULLIF(x_arCustomer.Name, ''), arCustomer.Name),
  LastName = COALESCE(x_arCustomer.LastName, arCustomer.LastName),
  RegNo = COALESCE(NULLIF(x_arCustomer.RegNo, ''), arCustomer.RegNo),
  CustType = COALESCE(NULLIF(x_arCustomer.CustType, ''), arCustomer.CustType),
  Phone = COALESCE(NULLIF(x_arCustomer.Phone, ''), arCustomer.Phone),
  Email = COALESCE(NULLIF(x_arCustomer.Email, ''), arCustomer.Email),
  Addr1 = COALESCE(NULLIF(x_arCustomer.Addr1, ''), arCustomer.Addr1),
  CountryType = COALESCE(NULLIF(x_arCustomer.CountryType, ''), arCustomer.CountryType),
  LastUserName = COALESCE(NULLIF(x_arCustomer.LastUserName, ''), arCustomer.LastUserName)
FROM x_arCustomer
WHERE arCustomer.CustID = x_arCustomer.CustID;

INSERT INTO arCustomer (CustID, Name, LastName, RegNo, CustType, Phone, Email, Addr1, CountryType, CpnyID, LastUserName)
SELECT x_arCustomer.CustID, x_arCustomer.Name, COALESCE(x_arCustomer.LastName, ''),
       COALESCE(NULLIF(x_arCustomer.RegNo, ''), x_arCustomer.CustID), COALESCE(NULLIF(x_arCustomer.CustType, ''), 'I'),
       COALESCE(x_arCustomer.Phone, ''), COALESCE(x_arCustomer.Email, ''), COALESCE(x_arCustomer.Addr1, ''),
       COALESCE(NULLIF(x_arCustomer.CountryType, ''), 'MN'), COALESCE(NULLIF(x_arCustomer.CpnyID, ''), @CpnyID),
       x_arCustomer.LastUserName
  FROM x_arCustomer
 WHERE COALESCE(x_arCustomer.CustID, '') <> '' AND COALESCE(x_arCustomer.Name, '') <> ''
   AND NOT EXISTS (SELECT 1 FROM arCustomer k WHERE k.CustID = x_arCustomer.CustID);

SELECT cu.CustID, cu.Name, cu.LastName, cu.RegNo, cu.CustType, cu.Phone, cu.Email, cu.Addr1, cu.CountryType, cu.CpnyID,
       cu.LastUserName
  FROM arCustomer cu
 WHERE cu.CustID IN (SELECT x_arCustomer.CustID FROM x_arCustomer);
