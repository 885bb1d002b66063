-- Stands in for the query IS_160: the customers related to customer @CustID.
SELECT r.CustID, r.RelCustID, cu.Name, cu.LastName, cu.CustType, cu.Phone, r.RelationType, r.RelationName
  FROM isCustomerRelation r JOIN arCustomer cu ON cu.CustID = r.RelCustID
 WHERE r.CustID = @CustID
 ORDER BY r.RelCustID;
