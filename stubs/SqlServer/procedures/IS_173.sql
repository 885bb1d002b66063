-- Stands in for the query IS_173: the sites where employee @EmpCode may sign contracts.
SELECT s.SiteID, s.Name AS SiteName
  FROM hrEmpSite es JOIN smSite s ON s.SiteID = es.SiteID
 WHERE es.EmpCode = @EmpCode
 ORDER BY s.SiteID;
