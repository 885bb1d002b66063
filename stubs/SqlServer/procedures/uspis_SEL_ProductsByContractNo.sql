-- Stands in for the procedure uspis_SEL_ProductsByContractNo: the products (with category) on the items
-- of contract or sheet @ContractNo.
SELECT DISTINCT p.ProductID, p.ProductName, p.ProductCategoryID
  FROM isContractItem i JOIN isProduct p ON p.ProductID = i.ProductID
 WHERE i.ContractNo = @ContractNo
 ORDER BY p.ProductID;
