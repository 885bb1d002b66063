-- Stands in for the query SM_049: sites (branches) of the company @CpnyID, optionally one @SiteID.
SELECT SiteID, Name, NameEng, CpnyID
  FROM smSite
 WHERE CpnyID = COALESCE(NULLIF(@CpnyID, ''), CpnyID)
   AND (COALESCE(@SiteID, '') = '' OR SiteID = @SiteID)
 ORDER BY SiteID;
