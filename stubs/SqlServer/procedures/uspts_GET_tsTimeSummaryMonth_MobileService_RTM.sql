-- Stands in for uspts_GET_tsTimeSummaryMonth_MobileService_RTM: the user's (@UserID) daily check times between
-- @BeginDate and @EndDate, with minutes late against the timetable.
WITH p AS (SELECT replace(replace(substr(@BeginDate, 1, 10), '-', '.'), '/', '.') AS b,
                  replace(replace(substr(@EndDate, 1, 10), '-', '.'), '/', '.') AS e)
SELECT t.EmpCode, t.EmpName, t.SheetDate, t.DayName, t.BCheckIn, t.CheckIn, t.BCheckOut, t.CheckOut,
 CASE WHEN t.CheckIn > t.BCheckIn
  THEN (strftime('%s', '2000-01-01 ' || t.CheckIn) - strftime('%s', '2000-01-01 ' || t.BCheckIn)) / 60 ELSE 0 END AS LateMinute,
 t.TotalWorkMinute, t.TotalLostMinute, t.StatusConfirm
FROM p, tsTimeSheetV t
WHERE upper(t.UserID) = upper(@UserID) AND t.SheetDate BETWEEN p.b AND p.e
ORDER BY t.SheetDate;
