-- Stands in for the query SS_RPT_GetReport: name, procedure (ObjName) and module of one report (@ReportID).
SELECT ReportID, ReportName, ObjName, ModuleName
  FROM smReport
 WHERE ReportID = @ReportID;
