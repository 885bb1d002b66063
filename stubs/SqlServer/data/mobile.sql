-- Stands in for the mobile-service part of the maker's SQL Server databases (InfinitySystem / InfinityERP):
-- timesheets, finger (attendance) requests, payroll results, main menu, stock counts, items, vendor sales,
-- purchase returns and tariff payments. Sample data for jobs 13-24. Dates are text 'yyyy.MM.dd'.

-- Employees as the timesheet module sees them (names kept here, not in the HR tables).
CREATE TABLE tsEmp (EmpCode TEXT, EmpName TEXT, UserID TEXT, DepartmentID TEXT, DepartmentName TEXT);
INSERT INTO tsEmp VALUES
 ('E001', 'Bat Dorj', 'ADMIN', '01001', 'Захиргааны хэлтэс'),
 ('E002', 'Saraa Bold', 'USER2', '01002', 'Санхүүгийн хэлтэс');

-- Daily timesheet rows (jobs 13, 14). Minutes are whole numbers.
CREATE TABLE tsTimeSheetDtl (RowRecID TEXT, EmpCode TEXT, SheetDate TEXT, Status TEXT, TimeTableID TEXT,
 CheckIn TEXT, CheckOut TEXT, BCheckIn TEXT, BCheckOut TEXT, TotalWorkDuty TEXT, TotalWorkMinute TEXT,
 TotalLostMinute TEXT, IsConfirmed TEXT);
INSERT INTO tsTimeSheetDtl VALUES
 ('202503030001', 'E001', '2025.03.03', 'A', '01', '08:55', '18:02', '09:00', '18:00', '8', '480', '0', 'Y'),
 ('202503040001', 'E001', '2025.03.04', 'A', '01', '09:20', '18:00', '09:00', '18:00', '8', '460', '20', 'Y'),
 ('202503050001', 'E001', '2025.03.05', 'A', '01', '', '', '09:00', '18:00', '8', '0', '480', 'Y'),
 ('202503030002', 'E002', '2025.03.03', 'A', '01', '08:45', '18:10', '09:00', '18:00', '8', '480', '0', 'Y'),
 ('202503040002', 'E002', '2025.03.04', 'A', '01', '08:58', '17:30', '09:00', '18:00', '8', '450', '30', 'Y'),
 ('202504010001', 'E001', '2025.04.01', 'A', '01', '08:50', '18:05', '09:00', '18:00', '8', '480', '0', 'N'),
 ('202504020001', 'E001', '2025.04.02', 'A', '01', '09:10', '18:00', '09:00', '18:00', '8', '470', '10', 'N'),
 ('202504010002', 'E002', '2025.04.01', 'A', '01', '09:00', '18:00', '09:00', '18:00', '8', '480', '0', 'N');

-- Timesheet rows with the employee, the Mongolian day name and the confirmation text.
CREATE VIEW tsTimeSheetV AS
SELECT t.*, e.EmpName, e.UserID, e.DepartmentID, e.DepartmentName,
 CASE strftime('%w', replace(t.SheetDate, '.', '-')) WHEN '0' THEN 'Ням' WHEN '1' THEN 'Даваа' WHEN '2' THEN 'Мягмар'
  WHEN '3' THEN 'Лхагва' WHEN '4' THEN 'Пүрэв' WHEN '5' THEN 'Баасан' ELSE 'Бямба' END AS DayName,
 CASE t.IsConfirmed WHEN 'Y' THEN 'Баталгаажсан' ELSE 'Баталгаажаагүй' END AS StatusConfirm
FROM tsTimeSheetDtl t JOIN tsEmp e ON e.EmpCode = t.EmpCode;

-- Raw check-in/out times of the finger reader (job 16), relative to today.
CREATE TABLE tsFingerLog (EmpCode TEXT, SheetDate TEXT, CheckIn TEXT, CheckOut TEXT);
INSERT INTO tsFingerLog VALUES
 ('E001', strftime('%Y.%m.%d', 'now', 'localtime', '-1 day'), '08h 47m', '18h 05m'),
 ('E001', strftime('%Y.%m.%d', 'now', 'localtime'), '08h 52m', '17h 58m'),
 ('E002', strftime('%Y.%m.%d', 'now', 'localtime', '-1 day'), '09h 03m', '18h 20m'),
 ('E002', strftime('%Y.%m.%d', 'now', 'localtime'), '08h 59m', '');

-- Finger (attendance) requests (jobs 15, 17). IsExcused: O overtime, W leave, F missed finger.
-- Status: N open, Y confirmed, D denied.
CREATE TABLE hrAcceptFinger (AcceptFingerNo TEXT, EmpCode TEXT, DepartmentID TEXT, SheetDate TEXT, ReasonID TEXT,
 ReasonDescr TEXT, CheckIn TEXT, CheckInTime TEXT, CheckOut TEXT, CheckOutTime TEXT, Overtime TEXT, IsFullDay TEXT,
 IsWithWage TEXT, IsExcused TEXT, RegUserID TEXT, RegDate TEXT, IPAddress TEXT, MACAddress TEXT, Status TEXT,
 ConfirmUserID TEXT, ConfirmDate TEXT, DenyReason TEXT);
INSERT INTO hrAcceptFinger VALUES
 ('AF0001', 'E002', '01002', strftime('%Y.%m.%d', 'now', 'localtime', '-2 days'), '01', 'Хуруу уншуулахаа мартсан',
  'Y', '08:55', 'N', '', '0', 'N', 'N', 'F', 'USER2', strftime('%Y.%m.%d 18:10:00', 'now', 'localtime', '-2 days'),
  '10.0.0.12', '7A:79:19:08:B9:01', 'N', NULL, NULL, NULL),
 ('AF0002', 'E001', '01001', strftime('%Y.%m.%d', 'now', 'localtime', '-5 days'), '02', 'Эмнэлэгт үзүүлэх',
  'Y', '09:00', 'Y', '13:00', '0', 'N', 'Y', 'W', 'ADMIN', strftime('%Y.%m.%d 08:30:00', 'now', 'localtime', '-6 days'),
  '10.0.0.11', '7A:79:19:08:B9:02', 'N', NULL, NULL, NULL),
 ('AF0003', 'E002', '01002', strftime('%Y.%m.%d', 'now', 'localtime', '-45 days'), '01', 'Төхөөрөмж ажиллаагүй',
  'N', '', 'Y', '18:05', '0', 'N', 'N', 'F', 'USER2', strftime('%Y.%m.%d 09:15:00', 'now', 'localtime', '-44 days'),
  '10.0.0.12', '7A:79:19:08:B9:01', 'N', NULL, NULL, NULL),
 ('AF0004', 'E001', '01001', strftime('%Y.%m.%d', 'now', 'localtime', '-10 days'), '03', 'Тайлан бэлтгэх',
  'N', '', 'N', '', '120', 'N', 'Y', 'O', 'ADMIN', strftime('%Y.%m.%d 20:00:00', 'now', 'localtime', '-10 days'),
  '10.0.0.11', '7A:79:19:08:B9:02', 'Y', 'ADMIN', strftime('%Y.%m.%d 09:00:00', 'now', 'localtime', '-9 days'), NULL),
 ('AF0005', 'E002', '01002', strftime('%Y.%m.%d', 'now', 'localtime', '-15 days'), '02', 'Хувийн ажил',
  'Y', '09:00', 'Y', '12:00', '0', 'N', 'N', 'W', 'USER2', strftime('%Y.%m.%d 08:00:00', 'now', 'localtime', '-16 days'),
  '10.0.0.12', '7A:79:19:08:B9:01', 'D', 'ADMIN', strftime('%Y.%m.%d 10:00:00', 'now', 'localtime', '-15 days'),
  'Ажлын ачаалал их');

-- Requests with the employee's name and the type and status texts.
CREATE VIEW hrAcceptFingerV AS
SELECT a.AcceptFingerNo, a.EmpCode, e.EmpName AS EmpFullname, a.DepartmentID, e.DepartmentName, a.SheetDate, a.IsExcused,
 CASE a.IsExcused WHEN 'O' THEN 'Илүү цаг' WHEN 'W' THEN 'Чөлөө' ELSE 'Хуруу нөхөх' END AS TypeName,
 a.CheckIn, a.CheckInTime, a.CheckOut, a.CheckOutTime, a.Overtime, a.IsFullDay, a.IsWithWage, a.ReasonID, a.ReasonDescr,
 a.RegUserID, a.RegDate, a.IPAddress, a.MACAddress, a.Status,
 CASE a.Status WHEN 'Y' THEN 'Зөвшөөрсөн' WHEN 'D' THEN 'Татгалзсан' ELSE 'Хүлээгдэж буй' END AS StatusName,
 a.ConfirmUserID, a.ConfirmDate, a.DenyReason
FROM hrAcceptFinger a LEFT JOIN tsEmp e ON e.EmpCode = a.EmpCode;

-- Payroll results (job 18): one row per employee and month, one column per field of prCalcField.
CREATE TABLE prCalc (EmpCode TEXT, DepartmentID TEXT, SheetYear TEXT, SheetMonth TEXT, WorkDay TEXT, WorkedDay TEXT,
 BaseSalary TEXT, CalcSalary TEXT, Bonus TEXT, SocialInsurance TEXT, IncomeTax TEXT, NetSalary TEXT);
INSERT INTO prCalc VALUES
 ('E001', '01001', '2025', '03', '21', '20', '2500000.00', '2380952.38', '200000.00', '271904.76', '230904.76', '2078143.86'),
 ('E001', '01001', '2025', '04', '22', '22', '2500000.00', '2500000.00', '0.00', '262500.00', '223750.00', '2013750.00'),
 ('E002', '01002', '2025', '03', '21', '21', '1800000.00', '1800000.00', '150000.00', '204750.00', '174525.00', '1570725.00'),
 ('E002', '01002', '2025', '04', '22', '21', '1800000.00', '1718181.82', '0.00', '180409.09', '153777.27', '1383995.46');
CREATE TABLE prCalcField (CustomizePropertyID TEXT, FieldName TEXT, Descr TEXT, ViewOrder TEXT, FormulaDisplay TEXT);
INSERT INTO prCalcField VALUES
 ('01102', 'WorkDay', 'Сарын ажлын өдөр', '1', ''),
 ('01102', 'WorkedDay', 'Нийт сард ажилласан хоног', '2', ''),
 ('01102', 'BaseSalary', 'Үндсэн цалин', '3', ''),
 ('01102', 'CalcSalary', 'Бодогдсон цалин', '4', 'Үндсэн цалин / Ажлын өдөр * Ажилласан хоног'),
 ('01102', 'Bonus', 'Урамшуулал', '5', ''),
 ('01102', 'SocialInsurance', 'НДШ', '6', '(Бодогдсон цалин + Урамшуулал) * 11.5%'),
 ('01102', 'IncomeTax', 'ХХОАТ', '7', '(Бодогдсон цалин + Урамшуулал - НДШ) * 10%'),
 ('01102', 'NetSalary', 'Гарт олгох', '8', 'Бодогдсон цалин + Урамшуулал - НДШ - ХХОАТ'),
 ('01103', 'BaseSalary', 'Base salary', '1', '');

-- Mobile main menu (job 19).
CREATE TABLE mnMainMenu (MenuID TEXT, MenuName TEXT, MenuNameEng TEXT, Icon TEXT, ViewOrder TEXT, IsActive TEXT);
INSERT INTO mnMainMenu VALUES
 ('PICOUNT', 'Тооллого', 'Stock count', 'barcode', '1', 'Y'),
 ('INVTINFO', 'Барааны мэдээлэл', 'Item info', 'box', '2', 'Y'),
 ('TIMESHEET', 'Цагийн бүртгэл', 'Timesheet', 'clock', '3', 'Y'),
 ('INSURANCE', 'Даатгал', 'Insurance', 'shield', '4', 'Y'),
 ('OLDREPORT', 'Хуучин тайлан', 'Old report', 'file', '9', 'N');

-- Stock: vendors, sites, material types, items and their per-site prices/quantities (jobs 20-23).
CREATE TABLE inVendor (VendID TEXT, VendName TEXT);
INSERT INTO inVendor VALUES ('V001', 'Монгол Сүү ХХК'), ('V002', 'Талх Чихэр ХК');
CREATE TABLE inSite (SiteID TEXT, SiteName TEXT, ZoneID TEXT);
INSERT INTO inSite VALUES ('01', 'Төв салбар', 'Z1'), ('02', 'Зайсан салбар', 'Z2');
CREATE TABLE inMaterialType (MaterialType TEXT, MaterialName TEXT);
INSERT INTO inMaterialType VALUES ('01', 'Хүнс'), ('02', 'Ундаа');
CREATE TABLE inInventory (InvtID TEXT, BarCode TEXT, Descr TEXT, BaseUnitID TEXT, PrimaryBinCode TEXT, VendID TEXT,
 MaterialType TEXT, POPrice TEXT, AvgCost TEXT);
INSERT INTO inInventory VALUES
 ('INV001', '8650001000017', 'Сүү 1л', 'ш', 'A-01', 'V001', '01', '2800', '2900'),
 ('INV002', '8650001000024', 'Талх Атар', 'ш', 'A-02', 'V002', '01', '1500', '1550'),
 ('INV003', '8650001000031', 'Тараг 0.5л', 'ш', 'B-01', 'V001', '01', '2200', '2250'),
 ('INV004', '8650001000048', 'Ус "Цэвэр" 0.5л', 'ш', 'B-02', 'V002', '02', '700', '720');
CREATE TABLE inItemSite (InvtID TEXT, SiteID TEXT, HandQty TEXT, StandardPrice TEXT, SpecialPrice TEXT);
INSERT INTO inItemSite VALUES
 ('INV001', '01', '120', '3500', '0'), ('INV001', '02', '45', '3500', '3300'),
 ('INV002', '01', '60', '1900', '0'), ('INV003', '01', '80', '2800', '0'),
 ('INV003', '02', '25', '2800', '2600'), ('INV004', '02', '300', '900', '0');

-- Stock counts (job 20).
CREATE TABLE inPICount (PICountNo TEXT, BatchNo TEXT, CpnyID TEXT, PerPost TEXT, TxnDate TEXT, TxnEmpCode TEXT,
 SiteID TEXT, CountType TEXT, CountMethod TEXT, CountMethodValue TEXT, CountSortBy TEXT, Acct TEXT, Sub TEXT,
 Descr TEXT, Status TEXT, Rlsed TEXT, AdjustNo TEXT, CreatedProgID TEXT, CreatedDate TEXT, CreatedUserName TEXT,
 LastUpdate TEXT, LastUserName TEXT, IPAddress TEXT, MACAddress TEXT);
INSERT INTO inPICount VALUES
 ('PI250001', 'B0001', 'BODI', '202504', '2025.04.20', 'E001', '01', 'F', 'A', '', '0', '1401', '00',
  'Төв салбарын сарын тооллого', 'H', 'N', '', 'IN', '2025.04.20 09:00:00', 'ADMIN', '2025.04.20 09:00:00', 'ADMIN', '', ''),
 ('PI250002', 'B0002', 'BODI', '202504', '2025.04.21', 'E002', '02', 'P', 'V', 'V002', '0', '1401', '00',
  'Зайсан салбарын хэсэгчилсэн тооллого', 'H', 'N', '', 'IN', '2025.04.21 09:00:00', 'USER2', '2025.04.21 09:00:00', 'USER2', '', '');
CREATE TABLE inPICountItem (PICountItemID TEXT, PICountNo TEXT, PIItemNo TEXT, ItemNo TEXT, InvtID TEXT, BinCode TEXT,
 BarCode TEXT, CountQty TEXT, UnitQty TEXT, UnitID TEXT, QtyPerUnit TEXT, CountedQty TEXT, Cost TEXT, Status TEXT,
 ReasonTypeID TEXT, ReasonTypeDescr TEXT, ExpireDate TEXT, StandardPrice TEXT, LastUpdate TEXT, LastUserName TEXT);
INSERT INTO inPICountItem VALUES
 ('1', 'PI250001', '1', '1', 'INV001', 'A-01', '8650001000017', '120', '', 'хайрцаг', '12', '0', '2900', 'N', '', '', '2025.06.30', '3500', '', ''),
 ('2', 'PI250001', '2', '2', 'INV001', 'C-05', '8650001000017', '24', '', 'хайрцаг', '12', '0', '2900', 'N', '', '', '2025.06.30', '3500', '', ''),
 ('3', 'PI250001', '3', '3', 'INV002', 'A-02', '8650001000024', '60', '58', 'ш', '1', '58', '1550', 'C', '01', 'Гэмтэл', '2025.04.25', '1900', '2025.04.20 10:15:00', 'ADMIN'),
 ('4', 'PI250001', '4', '4', 'INV003', 'B-01', '8650001000031', '80', '', 'ш', '1', '0', '2250', 'N', '', '', '2025.05.10', '2800', '', ''),
 ('5', 'PI250002', '1', '1', 'INV002', 'A-02', '8650001000024', '0', '', 'ш', '1', '0', '1550', 'N', '', '', '2025.04.26', '1900', '', ''),
 ('6', 'PI250002', '2', '2', 'INV004', 'B-02', '8650001000048', '300', '', 'сав', '24', '0', '720', 'N', '', '', '2026.01.31', '900', '', '');

-- A count line as the mobile app reads it (CountEntity), with costs and variance computed.
CREATE VIEW inPICountItemV AS
SELECT '' AS RowStatus, c.PICountItemID, c.PICountNo, h.CpnyID, h.BatchNo, c.PIItemNo, c.ItemNo, c.InvtID, c.BinCode,
 c.BarCode, i.Descr, c.CountQty, i.AvgCost, c.CountQty * i.AvgCost AS CountTotalCost, c.UnitQty, c.UnitID, c.QtyPerUnit,
 c.CountedQty, c.CountedQty - c.CountQty AS VarianceQty, (c.CountedQty - c.CountQty) * i.AvgCost AS VarianceTotalCost,
 c.Status, c.ReasonTypeID, c.ReasonTypeDescr, i.BaseUnitID, c.Cost, c.ExpireDate, c.CountedQty * i.AvgCost AS AvgTotalCost,
 i.MaterialType, m.MaterialName AS MaterialTypeName, h.Status AS HStatus, c.StandardPrice
FROM inPICountItem c JOIN inPICount h ON h.PICountNo = c.PICountNo
 LEFT JOIN inInventory i ON i.InvtID = c.InvtID LEFT JOIN inMaterialType m ON m.MaterialType = i.MaterialType;
-- A count header (CountHeader) with totals over its lines.
CREATE VIEW inPICountV AS
SELECT h.PICountNo, h.BatchNo, h.CpnyID, h.PerPost, h.TxnDate, h.TxnEmpCode, h.SiteID, h.CountType, h.CountMethod,
 h.CountMethodValue, h.CountSortBy, SUM(l.CountQty) AS TotalCountQty, SUM(l.CountedQty) AS TotalCountedQty,
 SUM(l.VarianceQty) AS TotalVarianceQty, SUM(l.CountTotalCost) AS TotalCountCost, SUM(l.VarianceTotalCost) AS TotalVarianceCost,
 h.Acct, h.Sub, h.Descr, h.Status, h.Rlsed, h.AdjustNo, h.CreatedProgID, h.CreatedDate, h.CreatedUserName,
 h.LastUpdate, h.LastUserName, h.IPAddress, h.MACAddress, '' AS RowStatus
FROM inPICount h LEFT JOIN inPICountItemV l ON l.PICountNo = h.PICountNo
GROUP BY h.PICountNo;

-- Vendor stock movements (jobs 22, 23): R receipt (+), S sale (-), P purchase return (-); Amount at sale/cost price.
CREATE TABLE wsInvtTran (TranNo TEXT, TranDate TEXT, TranType TEXT, VendID TEXT, InvtID TEXT, SiteID TEXT, Qty TEXT, Amount TEXT);
INSERT INTO wsInvtTran VALUES
 ('RC0001', '2025.02.25', 'R', 'V001', 'INV001', '01', '200', '560000'),
 ('RC0002', '2025.02.25', 'R', 'V002', 'INV002', '01', '100', '150000'),
 ('RC0005', '2025.02.26', 'R', 'V001', 'INV001', '02', '50', '140000'),
 ('RC0006', '2025.02.26', 'R', 'V001', 'INV003', '02', '30', '66000'),
 ('RC0003', '2025.03.02', 'R', 'V001', 'INV003', '01', '120', '264000'),
 ('SL0001', '2025.03.05', 'S', 'V001', 'INV001', '01', '40', '140000'),
 ('SL0002', '2025.03.06', 'S', 'V001', 'INV003', '02', '15', '42000'),
 ('SL0003', '2025.03.06', 'S', 'V002', 'INV002', '01', '30', '57000'),
 ('PR0001', '2025.03.10', 'P', 'V001', 'INV001', '01', '10', '28000'),
 ('PR0001', '2025.03.10', 'P', 'V001', 'INV003', '01', '5', '11000'),
 ('RC0004', '2025.04.03', 'R', 'V002', 'INV004', '02', '480', '336000'),
 ('SL0004', '2025.04.08', 'S', 'V001', 'INV001', '02', '25', '87500'),
 ('SL0005', '2025.04.09', 'S', 'V002', 'INV004', '02', '120', '108000'),
 ('PR0002', '2025.04.15', 'P', 'V002', 'INV002', '01', '8', '12000');

-- Movements with signed quantity (R +, S and P -) and the item.
CREATE VIEW wsInvtTranV AS
SELECT t.*, CASE t.TranType WHEN 'R' THEN t.Qty ELSE -t.Qty END AS SignedQty,
 CASE t.TranType WHEN 'R' THEN 'Орлого' WHEN 'S' THEN 'Борлуулалт' ELSE 'Буцаалт' END AS TypeName,
 i.BarCode, i.Descr, s.SiteName
FROM wsInvtTran t LEFT JOIN inInventory i ON i.InvtID = t.InvtID LEFT JOIN inSite s ON s.SiteID = t.SiteID;

-- Purchase returns to vendors (job 24); lines match the P movements above.
CREATE TABLE wsPurchaseReturn (PReturnNo TEXT, ReturnDate TEXT, VendID TEXT, SiteID TEXT, Descr TEXT, Status TEXT);
INSERT INTO wsPurchaseReturn VALUES
 ('PR0001', '2025.03.10', 'V001', '01', 'Хугацаа дууссан бүтээгдэхүүн', 'C'),
 ('PR0002', '2025.04.15', 'V002', '01', 'Гэмтэлтэй савлагаа', 'C');
CREATE TABLE wsPurchaseReturnItem (PReturnNo TEXT, LineNbr TEXT, InvtID TEXT, Qty TEXT, Price TEXT, Reason TEXT);
INSERT INTO wsPurchaseReturnItem VALUES
 ('PR0001', '1', 'INV001', '10', '2800', 'Хугацаа дууссан'),
 ('PR0001', '2', 'INV003', '5', '2200', 'Хугацаа дууссан'),
 ('PR0002', '1', 'INV002', '8', '1500', 'Савлагаа гэмтсэн');

-- Tariff (shelf/service fee) payments of vendors (job 24).
CREATE TABLE cmTarifPayment (TarifPaymentNo TEXT, PayDate TEXT, VendID TEXT, Descr TEXT, Status TEXT);
INSERT INTO cmTarifPayment VALUES
 ('TP0001', '2025.03.31', 'V001', '3-р сарын тавиурын төлбөр', 'P'),
 ('TP0002', '2025.04.30', 'V001', '4-р сарын тавиурын төлбөр', 'N'),
 ('TP0003', '2025.03.31', 'V002', '3-р сарын сурталчилгааны төлбөр', 'P');
CREATE TABLE cmTarifPaymentItem (TarifPaymentNo TEXT, LineNbr TEXT, TarifID TEXT, TarifName TEXT, Qty TEXT, Price TEXT);
INSERT INTO cmTarifPaymentItem VALUES
 ('TP0001', '1', 'SHELF', 'Тавиурын түрээс', '2', '150000'),
 ('TP0001', '2', 'PROMO', 'Урамшууллын байршил', '1', '80000'),
 ('TP0002', '1', 'SHELF', 'Тавиурын түрээс', '2', '150000'),
 ('TP0003', '1', 'ADV', 'Дэлгэцийн сурталчилгаа', '1', '120000'),
 ('TP0003', '2', 'SHELF', 'Тавиурын түрээс', '1', '150000');
