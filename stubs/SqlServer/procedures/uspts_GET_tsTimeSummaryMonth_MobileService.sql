-- Stands in for uspts_GET_tsTimeSummaryMonth_MobileService: the user's (@UserID) timesheet between
-- @BeginDate and @EndDate: a summary row, then the daily rows.
WITH p AS (SELECT replace(replace(substr(@BeginDate, 1, 10), '-', '.'), '/', '.') AS b,
                  replace(replace(substr(@EndDate, 1, 10), '-', '.'), '/', '.') AS e)
SELECT t.EmpCode, t.EmpName, t.DepartmentName, p.b AS BeginDate, p.e AS EndDate, COUNT(*) AS AllWorkDay,
 SUM(CAST(t.TotalWorkMinute AS INTEGER) > 0) AS WorkedDay, SUM(t.TotalWorkMinute) AS TotalWorkMinute,
 SUM(t.TotalLostMinute) AS TotalLostMinute
FROM p, tsTimeSheetV t
WHERE upper(t.UserID) = upper(@UserID) AND t.SheetDate BETWEEN p.b AND p.e
GROUP BY t.EmpCode;
WITH p AS (SELECT replace(replace(substr(@BeginDate, 1, 10), '-', '.'), '/', '.') AS b,
                  replace(replace(substr(@EndDate, 1, 10), '-', '.'), '/', '.') AS e)
SELECT t.EmpCode, t.EmpName, t.SheetDate, t.DayName, t.CheckIn, t.CheckOut, t.BCheckIn, t.BCheckOut,
 t.TotalWorkDuty, t.TotalWorkMinute, t.TotalLostMinute, t.StatusConfirm
FROM p, tsTimeSheetV t
WHERE upper(t.UserID) = upper(@UserID) AND t.SheetDate BETWEEN p.b AND p.e
ORDER BY t.SheetDate;
