-- Stands in for the query SS_GET_QueryDetail: the grid column layout of one query
-- (<QueryDetail><QueryID>). Rows come in stored order; the caller sorts them by VisibleIndex.
SELECT QueryID, FieldName, Caption, VisibleIndex, Width, FormatString, IsVisible
  FROM smQueryDetail
 WHERE QueryID = @QueryID;
