-- Stands in for HR_AcceptFinger: open requests (Status N) whose date is between @SheetDate and @SheetDateEnd.
SELECT * FROM hrAcceptFingerV
WHERE Status = 'N' AND SheetDate BETWEEN replace(replace(substr(@SheetDate, 1, 10), '-', '.'), '/', '.')
                                     AND replace(replace(substr(@SheetDateEnd, 1, 10), '-', '.'), '/', '.')
ORDER BY SheetDate, RegDate;
