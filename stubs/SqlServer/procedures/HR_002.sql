-- Stands in for the query HR_002: position types, optionally one @PosTypeID.
SELECT PosTypeID, Descr
  FROM hrPosType
 WHERE COALESCE(@PosTypeID, '') = '' OR PosTypeID = @PosTypeID
 ORDER BY PosTypeID;
