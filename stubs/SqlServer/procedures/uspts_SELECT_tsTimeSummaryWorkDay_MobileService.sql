-- Stands in for uspts_SELECT_tsTimeSummaryWorkDay_MobileService: the user's (@UserID) summary
-- (TimeSheetSummary1) and daily rows (TimeSheetDtl1) between @BeginDate and @EndDate.
WITH p AS (SELECT replace(replace(substr(@BeginDate, 1, 10), '-', '.'), '/', '.') AS b,
                  replace(replace(substr(@EndDate, 1, 10), '-', '.'), '/', '.') AS e)
SELECT t.EmpCode, t.EmpName, COUNT(*) AS AllWorkDay,
 CAST(SUM(t.TotalWorkMinute) * 100 / SUM(t.TotalWorkDuty * 60) AS INTEGER) AS WorkPercent,
 SUM(t.TotalWorkMinute) AS TotalWorkMinute, SUM(t.TotalLostMinute) AS TotalLostMinute
FROM p, tsTimeSheetV t
WHERE upper(t.UserID) = upper(@UserID) AND t.SheetDate BETWEEN p.b AND p.e
GROUP BY t.EmpCode;
WITH p AS (SELECT replace(replace(substr(@BeginDate, 1, 10), '-', '.'), '/', '.') AS b,
                  replace(replace(substr(@EndDate, 1, 10), '-', '.'), '/', '.') AS e)
SELECT 'N' AS IsSelect, t.RowRecID, t.DepartmentID, t.DepartmentName, t.EmpCode, t.EmpName, t.Status, t.TimeTableID,
 t.SheetDate || ' - ' || t.DayName AS SheetDate, t.CheckIn, t.CheckOut, t.BCheckIn, t.BCheckOut, t.TotalWorkDuty,
 t.TotalWorkMinute, t.TotalLostMinute, round(t.TotalWorkMinute * 100.0 / (t.TotalWorkDuty * 60), 2) AS Performance,
 t.StatusConfirm
FROM p, tsTimeSheetV t
WHERE upper(t.UserID) = upper(@UserID) AND t.SheetDate BETWEEN p.b AND p.e
ORDER BY t.SheetDate;
