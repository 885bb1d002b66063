-- Stands in for the ERP part of the maker's SQL Server databases (InfinitySystem / InfinityERP): the
-- system tables the application server reads (constants, users, permissions, screens and menus,
-- query layouts, reports, stored files), HR (employees and their profile) and insurance (products,
-- customers, agents, contracts and sheets, indemnities). Sample data for jobs 1-12 and 25-31.
-- All columns are text; dates are 'yyyy.MM.dd'. No double quotes or backslashes in values: several
-- callers paste values into JSON by hand.

-- ===== System tables read by the app-server stand-in =====
CREATE TABLE smConstants (ConstType TEXT, ConstKey TEXT, ValueNum TEXT, ValueStr1 TEXT, ValueStr2 TEXT);
INSERT INTO smConstants VALUES
 -- SMTP settings (Send_Email, sendEmail): the SMTP stand-in on 127.0.0.1:2525
 ('PRemail_from', '1', '0', 'sender@vendor.example', ''),
 ('PRemail_password', '1', '0', 'stand-in', ''),
 ('PRemail_SMTPHost', '1', '0', '127.0.0.1', ''),
 ('PRemail_Port', '1', '0', '2525', ''),
 ('PRemail_TimeOut', '1', '0', '10000', ''),
 ('PRemail_EnableSSL', '1', '0', 'N', ''),
 ('PRemail_UseDefCred', '1', '0', 'N', ''),
 ('PRemail_lastSent', '1', '0', '2018.10.01 09:00', ''),
 -- Employee status and gender
 ('hrEmp_Status', 'A', '1', 'Ажиллаж байгаа', 'Active'),
 ('hrEmp_Status', 'L', '2', 'Чөлөөтэй', 'On leave'),
 ('hrEmp_Status', 'R', '3', 'Ажлаас гарсан', 'Resigned'),
 ('hrEmp_Gender', 'M', '1', 'Эрэгтэй', 'Male'),
 ('hrEmp_Gender', 'F', '2', 'Эмэгтэй', 'Female'),
 -- Contract / sheet statuses (sheet lists use H, C, V)
 ('isContract_Status', 'H', '1', 'Гэрээлж байна', 'Negotiating'),
 ('isContract_Status', 'R', '2', 'Хянагдаж байна', 'In review'),
 ('isContract_Status', 'A', '3', 'Хуульч хүлээлт', 'Legal review'),
 ('isContract_Status', 'B', '4', 'Батлагдсан', 'Approved'),
 ('isContract_Status', 'C', '5', 'Хүчинтэй', 'In force'),
 ('isContract_Status', 'T', '6', 'Дууссан', 'Expired'),
 ('isContract_Status', 'D', '7', 'Цуцалсан', 'Cancelled'),
 ('isContract_Status', 'V', '8', 'Хүчингүй', 'Void'),
 ('isContract_Type', '1', '1', 'Шинэ', 'New'),
 ('isContract_Type', '2', '2', 'Сунгалт', 'Renewal'),
 ('isContract_PaymentType', '1', '1', 'Нэг удаа', 'Lump sum'),
 ('isContract_PaymentType', '2', '2', 'Хуваан төлөх', 'Instalments'),
 ('isContract_InsType', 'INS1', '1', 'Сайн дурын', 'Voluntary'),
 ('isContract_InsType', 'INS2', '2', 'Албан журмын', 'Compulsory'),
 ('isGZDType_CountryType', '1', '1', 'Азийн орнууд', 'Asia'),
 ('isGZDType_CountryType', '2', '2', 'Шенгений орнууд', 'Schengen'),
 ('isGZDType_CountryType', '3', '3', 'Бусад орнууд', 'Other'),
 ('arCustomer_AgentType', '1', '1', 'Төлөөлөгч', 'Agent'),
 ('arCustomer_AgentType', '2', '2', 'Зуучлагч', 'Broker'),
 ('isCustomer_CountryType', 'MN', '1', 'Монгол Улсын иргэн', 'Mongolian'),
 ('isCustomer_CountryType', 'FR', '2', 'Гадаадын иргэн', 'Foreign'),
 -- Indemnity statuses and void reasons (mobile indemnity list)
 ('isIndemnity_Status', 'N', '1', 'Бүртгэсэн', 'Registered'),
 ('isIndemnity_Status', 'R', '2', 'НТ мэргэжилтэн хянасан', 'Reviewed'),
 ('isIndemnity_Status', 'S', '3', 'Шийдвэрлэсэн', 'Solved'),
 ('isIndemnity_Status', 'V', '4', 'Татгалзсан', 'Refused'),
 ('isIndemnity_VoidReason', '01', '1', 'Гэрээний нөхцөл зөрчсөн', 'Breach of terms'),
 ('isIndemnity_VoidReason', '02', '2', 'Баримт бичиг дутуу', 'Missing documents'),
 ('isIndemnity_VoidReason', '03', '3', 'Мэдэгдэх хугацаа хэтэрсэн', 'Reported too late');

-- LoginPass = uppercase hex SHA-256 of the UTF-8 password (ADMIN / admin123, USER2 / user2pass).
CREATE TABLE smSysUser (UserID TEXT, UserName TEXT, LoginPass TEXT, EmpCode TEXT, EmpFName TEXT, EmpLName TEXT,
 EmpFLName TEXT, SiteNameMon TEXT, SiteNameEng TEXT, IsLocked TEXT, CurrentDate TEXT, LastDate TEXT);
INSERT INTO smSysUser VALUES
 ('ADMIN', 'Bat Dorj', '240BE518FABD2724DDB6F04EEB1DA5967448D7E831C08C8FA822809F74C720A9', 'E001', 'Bat', 'Dorj',
  'Bat Dorj', 'Төв салбар', 'Head office', 'N', '2018.10.01', '2018.09.30'),
 ('USER2', 'Saraa Bold', '8FBE8E13A025185501F49E0FBEFC071711B2B78DFC3F2E31DD75747E19FA0F42', 'E002', 'Saraa', 'Bold',
  'Saraa Bold', 'Дархан салбар', 'Darkhan branch', 'N', '2018.10.01', '2018.09.28');

CREATE TABLE smScreen (ScreenID TEXT, FormName TEXT, NameSpace TEXT, Descr TEXT, DescrEng TEXT, ModuleID TEXT);
INSERT INTO smScreen VALUES
 ('IS00013', 'frmContract', 'Infinity.IS.UI.Contract', 'Гэрээ', 'Contract', 'IS'),
 ('IS00015', 'frmContractSheet', 'Infinity.IS.UI.Contract', 'Баталгаа', 'Sheet', 'IS'),
 ('IS00026', 'frmContractList', 'Infinity.IS.UI.Contract', 'Гэрээний жагсаалт', 'Contract list', 'IS'),
 ('IS00027', 'frmContractSheetList', 'Infinity.IS.UI.Contract', 'Баталгааны жагсаалт', 'Sheet list', 'IS'),
 ('IS00021', 'frmIndemnity', 'Infinity.IS.UI.Indemnity', 'Нөхөн төлбөр', 'Indemnity', 'IS'),
 ('HR00001', 'frmEmployee', 'Infinity.HR.UI.Employee', 'Ажилтны жагсаалт', 'Employees', 'HR'),
 ('HR00002', 'frmEmpProfile', 'Infinity.HR.UI.Employee', 'Ажилтны анкет', 'Employee profile', 'HR'),
 ('TS20004', 'frmTimeSheet', 'Infinity.TS.UI.TimeSheet', 'Цагийн нэгтгэл', 'Timesheet', 'TS'),
 ('TS20005', 'frmAcceptFinger', 'Infinity.TS.UI.TimeSheet', 'Хуруу нөхөх хүсэлт', 'Finger requests', 'TS');

-- Menu tree: level 1 = grand parent (module), 2 = parent (group), 3 = child (a screen).
CREATE TABLE smMenu (MenuID TEXT, ParentID TEXT, MenuLevel TEXT, Descr TEXT, ScreenID TEXT, ViewOrder TEXT);
INSERT INTO smMenu VALUES
 ('IS', '', '1', 'Даатгал', '', '1'),
 ('HR', '', '1', 'Хүний нөөц', '', '2'),
 ('IS01', 'IS', '2', 'Гэрээ, баталгаа', '', '1'),
 ('IS02', 'IS', '2', 'Нөхөн төлбөр', '', '2'),
 ('HR01', 'HR', '2', 'Ажилтан', '', '1'),
 ('HR02', 'HR', '2', 'Цаг бүртгэл', '', '2'),
 ('IS0101', 'IS01', '3', 'Гэрээ', 'IS00013', '1'),
 ('IS0102', 'IS01', '3', 'Баталгаа', 'IS00015', '2'),
 ('IS0103', 'IS01', '3', 'Гэрээний жагсаалт', 'IS00026', '3'),
 ('IS0104', 'IS01', '3', 'Баталгааны жагсаалт', 'IS00027', '4'),
 ('IS0201', 'IS02', '3', 'Нөхөн төлбөр', 'IS00021', '1'),
 ('HR0101', 'HR01', '3', 'Ажилтны жагсаалт', 'HR00001', '1'),
 ('HR0102', 'HR01', '3', 'Ажилтны анкет', 'HR00002', '2'),
 ('HR0201', 'HR02', '3', 'Цагийн нэгтгэл', 'TS20004', '1'),
 ('HR0202', 'HR02', '3', 'Хуруу нөхөх хүсэлт', 'TS20005', '2');

-- Flags 'Y'/'N'; no row = no rights.
CREATE TABLE smUserPermission (UserID TEXT, FormName TEXT, ReadPermission TEXT, InsertPermission TEXT,
 ModifyPermission TEXT, DeletePermission TEXT, ExecutePermission TEXT);
INSERT INTO smUserPermission VALUES
 ('ADMIN', 'frmContract', 'Y', 'Y', 'Y', 'Y', 'Y'),
 ('ADMIN', 'frmContractSheet', 'Y', 'Y', 'Y', 'Y', 'Y'),
 ('ADMIN', 'frmContractList', 'Y', 'Y', 'Y', 'Y', 'Y'),
 ('ADMIN', 'frmContractSheetList', 'Y', 'Y', 'Y', 'Y', 'Y'),
 ('ADMIN', 'frmIndemnity', 'Y', 'Y', 'Y', 'Y', 'Y'),
 ('ADMIN', 'frmEmployee', 'Y', 'Y', 'Y', 'Y', 'Y'),
 ('ADMIN', 'frmEmpProfile', 'Y', 'Y', 'Y', 'Y', 'Y'),
 ('ADMIN', 'frmTimeSheet', 'Y', 'Y', 'Y', 'Y', 'Y'),
 ('ADMIN', 'frmAcceptFinger', 'Y', 'Y', 'Y', 'Y', 'Y'),
 ('USER2', 'frmContractSheet', 'Y', 'Y', 'Y', 'N', 'N'),
 ('USER2', 'frmContractSheetList', 'Y', 'N', 'N', 'N', 'Y'),
 ('USER2', 'frmEmployee', 'Y', 'N', 'N', 'N', 'N'),
 ('USER2', 'frmEmpProfile', 'Y', 'N', 'Y', 'N', 'N'),
 ('USER2', 'frmTimeSheet', 'Y', 'N', 'N', 'N', 'N'),
 ('USER2', 'frmAcceptFinger', 'Y', 'Y', 'N', 'N', 'N');

-- Grid column layouts (SS_GET_QueryDetail).
-- Rows are stored out of order on purpose; the caller sorts them.
CREATE TABLE smQueryDetail (QueryID TEXT, FieldName TEXT, Caption TEXT, VisibleIndex INTEGER, Width TEXT,
 FormatString TEXT, IsVisible TEXT);
INSERT INTO smQueryDetail VALUES
 ('IS_043', 'CustName', 'Даатгуулагч', 3, '180', '', 'Y'),
 ('IS_043', 'ContractNo', 'Баталгааны No', 1, '100', '', 'Y'),
 ('IS_043', 'CustID', 'Даатгуулагчийн код', 12, '80', '', 'N'),
 ('IS_043', 'PremiumAmt', 'Хураамж', 6, '110', 'n2', 'Y'),
 ('IS_043', 'ContractDate', 'Огноо', 0, '90', 'yyyy.MM.dd', 'Y'),
 ('IS_043', 'StatusName', 'Төлөв', 5, '110', '', 'Y'),
 ('IS_043', 'InsType', 'Даатгалын төрөл', 13, '80', '', 'N'),
 ('IS_043', 'SheetNo', 'Баталгааны дугаар', 2, '120', '', 'Y'),
 ('IS_043', 'EndDate', 'Дуусах огноо', 9, '90', 'yyyy.MM.dd', 'Y'),
 ('IS_043', 'ProductName', 'Бүтээгдэхүүн', 4, '180', '', 'Y'),
 ('IS_043', 'ProductID', 'Бүтээгдэхүүний код', 10, '80', '', 'N'),
 ('IS_043', 'BeginDate', 'Эхлэх огноо', 8, '90', 'yyyy.MM.dd', 'Y'),
 ('IS_043', 'AgentName', 'Төлөөлөгч', 7, '140', '', 'Y'),
 ('IS_043', 'Status', 'Төлөвийн код', 11, '80', '', 'N'),
 ('HR_001', 'EmpName', 'Ажилтны нэр', 1, '160', '', 'Y'),
 ('HR_001', 'DepartmentName', 'Хэлтэс', 2, '180', '', 'Y'),
 ('HR_001', 'EmpCode', 'Ажилтны код', 0, '80', '', 'Y'),
 ('HR_001', 'PosTypeName', 'Албан тушаалын төрөл', 3, '140', '', 'Y');

-- Report definitions: ObjName is the report's own procedure.
CREATE TABLE smReport (ReportID TEXT, ReportName TEXT, ObjName TEXT, ModuleName TEXT);
INSERT INTO smReport VALUES
 ('IS00122', 'Эд хөрөнгийн даатгалын баталгаа', 'uspis_RPT_IS00122', 'IS'),
 ('IS00132', 'Гэнэтийн ослын даатгалын баталгаа', 'uspis_RPT_IS00132', 'IS'),
 ('IS00134', 'Тээврийн хэрэгслийн албан журмын даатгалын баталгаа', 'uspis_RPT_IS00134', 'IS'),
 ('IS00155', 'Гадаадад зорчигчийн даатгалын баталгаа', 'uspis_RPT_IS00155', 'IS'),
 ('IS00156', 'Барилга угсралтын даатгалын баталгаа', 'uspis_RPT_IS00156', 'IS'),
 ('IS00157', 'Жолоочийн хариуцлагын даатгалын баталгаа', 'uspis_RPT_IS00157', 'IS'),
 ('IS00158', 'Тээврийн хэрэгслийн сайн дурын даатгалын баталгаа', 'uspis_RPT_IS00158', 'IS'),
 ('IS00160', 'Даатгалын баталгаа', 'uspis_RPT_IS00160', 'IS'),
 ('IS00101', 'Гэрээний жагсаалт', 'uspis_RPT_IS00101', 'IS'),
 ('HR00101', 'Ажилтны жагсаалт', 'usphr_RPT_HR00101', 'HR');

-- Report layouts by name, what GetReportStream answers: a report's ReportName, or that name followed by a
-- suffix (Generate_Report's Suffix; the product ID that Sheet_GenerateReport passes for IS00160).
CREATE TABLE smReportLayout (ReportName TEXT, Layout TEXT);
INSERT INTO smReportLayout VALUES
 ('Эд хөрөнгийн даатгалын баталгаа',
  '<XtraReportsLayoutSerializer Name="IS00122" DisplayName="Эд хөрөнгийн даатгалын баталгаа" />'),
 ('Гэнэтийн ослын даатгалын баталгаа',
  '<XtraReportsLayoutSerializer Name="IS00132" DisplayName="Гэнэтийн ослын даатгалын баталгаа" />'),
 ('Тээврийн хэрэгслийн албан журмын даатгалын баталгаа',
  '<XtraReportsLayoutSerializer Name="IS00134" DisplayName="Тээврийн хэрэгслийн албан журмын даатгалын баталгаа" />'),
 ('Гадаадад зорчигчийн даатгалын баталгаа',
  '<XtraReportsLayoutSerializer Name="IS00155" DisplayName="Гадаадад зорчигчийн даатгалын баталгаа" />'),
 ('Барилга угсралтын даатгалын баталгаа',
  '<XtraReportsLayoutSerializer Name="IS00156" DisplayName="Барилга угсралтын даатгалын баталгаа" />'),
 ('Жолоочийн хариуцлагын даатгалын баталгаа',
  '<XtraReportsLayoutSerializer Name="IS00157" DisplayName="Жолоочийн хариуцлагын даатгалын баталгаа" />'),
 ('Тээврийн хэрэгслийн сайн дурын даатгалын баталгаа',
  '<XtraReportsLayoutSerializer Name="IS00158" DisplayName="Тээврийн хэрэгслийн сайн дурын даатгалын баталгаа" />'),
 ('Даатгалын баталгаа',
  '<XtraReportsLayoutSerializer Name="IS00160" DisplayName="Даатгалын баталгаа" />'),
 ('Гэрээний жагсаалт',
  '<XtraReportsLayoutSerializer Name="IS00101" DisplayName="Гэрээний жагсаалт" />'),
 ('Ажилтны жагсаалт',
  '<XtraReportsLayoutSerializer Name="HR00101" DisplayName="Ажилтны жагсаалт" />'),
 ('Даатгалын баталгаа2002',
  '<XtraReportsLayoutSerializer Name="IS00160" DisplayName="Эрүүл мэндийн даатгалын баталгаа" />');

-- Stored files (ComClass FileProc Download): Content = base64 of the bytes (UTF-8 text here).
CREATE TABLE smStoredFile (FilePath TEXT, Content TEXT);
INSERT INTO smStoredFile VALUES
 ('Documents/HR/D0001.txt', 'Qk9ESSDQtNCw0LDRgtCz0LDQuyDQpdCl0JoK0JTQvtGC0L7QvtC0INC20YPRgNCw0LwgKEQwMDAxKQoxLiDQkNC20LvRi9C9INGG0LDQsyAwOTowMC0xODowMC4KMi4g0JDQttC40LvRgtCw0L0g0LHSr9GAINGG0LDQs9Cw0LAg0LHSr9GA0YLQs9Kv0q/Qu9C90Y0uCg=='),
 ('Documents/HR/D0002.txt', 'Qk9ESSDQtNCw0LDRgtCz0LDQuyDQpdCl0JoK0KbQsNC70LjQvSDRhdOp0LvRgdC90LjQuSDQttGD0YDQsNC8IChEMDAwMikK0KbQsNC70LjQvdCzINGB0LDRgCDQsdKv0YDQuNC50L0gNSwgMjAt0L3QtCDQvtC70LPQvtC90L4uCg=='),
 ('EmpDocs/E001/contract.txt', '0KXTqdC006nQu9C806nRgNC40LnQvSDQs9GN0YDRjdGNIE5vIDEK0JDQttC40LvRgtCw0L06IEUwMDEgQmF0IERvcmoK0JDQu9Cx0LDQvSDRgtGD0YjQsNCw0Ls6INCX0LDRhdC40YDQs9Cw0LDQvdGLINC80LXQvdC10LbQtdGACg=='),
 ('EmpDocs/E001/idcard.txt', '0JDQttC40LvRgtC90Ysg0q/QvdGN0LzQu9GN0YXQvdC40Lkg0YXRg9GD0LvQsdCw0YAK0JDQttC40LvRgtCw0L06IEUwMDEgQmF0IERvcmoK'),
 ('EmpDocs/E002/contract.txt', '0KXTqdC006nQu9C806nRgNC40LnQvSDQs9GN0YDRjdGNIE5vIDIK0JDQttC40LvRgtCw0L06IEUwMDIgU2FyYWEgQm9sZArQkNC70LHQsNC9INGC0YPRiNCw0LDQuzog0J3Rj9Cz0YLQu9Cw0L0g0LHQvtC00L7Qs9GHCg==');

-- ===== Company, sites, currencies =====
CREATE TABLE glCompanySetup (CpnyID TEXT, CpnyName TEXT, PerPost TEXT);
INSERT INTO glCompanySetup VALUES
 ('BODI', 'Боди даатгал ХХК', '201812'),
 ('PRACTICAL', 'Практикал даатгал ХХК', '201811');

CREATE TABLE smSite (SiteID TEXT, Name TEXT, NameEng TEXT, CpnyID TEXT);
INSERT INTO smSite VALUES
 ('01', 'Төв салбар', 'Head office', 'BODI'),
 ('02', 'Дархан салбар', 'Darkhan branch', 'BODI'),
 ('03', 'Эрдэнэт салбар', 'Erdenet branch', 'BODI'),
 ('P1', 'Практикал төв', 'Practical head office', 'PRACTICAL');

CREATE TABLE cmCurrency (CurrencyID TEXT, Descr TEXT, Rate TEXT);
INSERT INTO cmCurrency VALUES
 ('MNT', 'Төгрөг', '1'),
 ('USD', 'Америк доллар', '2450'),
 ('EUR', 'Евро', '2850');

-- ===== HR =====
CREATE TABLE hrDepartment (DepartmentID TEXT, Descr TEXT, CpnyID TEXT);
INSERT INTO hrDepartment VALUES
 ('01001', 'Захиргааны хэлтэс', 'BODI'),
 ('01002', 'Санхүүгийн хэлтэс', 'BODI'),
 ('01003', 'Даатгалын хэлтэс', 'BODI'),
 ('01004', 'Нөхөн төлбөрийн хэлтэс', 'BODI');

CREATE TABLE hrPosType (PosTypeID TEXT, Descr TEXT);
INSERT INTO hrPosType VALUES
 ('01', 'Удирдах ажилтан'),
 ('02', 'Мэргэжилтэн'),
 ('03', 'Гэрээт ажилтан');

CREATE TABLE hrEmployee (EmpCode TEXT PRIMARY KEY, EmpLName TEXT, EmpFName TEXT, LastName1 TEXT, FirstName1 TEXT,
 Gender TEXT, BirthDate TEXT, Phone TEXT, Email TEXT, Addr1 TEXT, HireDate TEXT, DepartmentID TEXT, PosTypeID TEXT,
 SiteID TEXT, Status TEXT, RegistryNumber TEXT, CountryID TEXT, BirthAimagID TEXT, BirthSoumID TEXT, BirthPlace TEXT,
 NationalityID TEXT, IsMarried TEXT, BankName TEXT, CardNumber TEXT, NDSHTypeID TEXT, NDDNumber TEXT, EMDNumber TEXT,
 EmergencyContact TEXT, LastUserName TEXT);
INSERT INTO hrEmployee VALUES
 ('E001', 'Дорж', 'Бат', 'Dorj', 'Bat', 'M', '1988.04.12', '99110011', 'bat.dorj@bodi.example',
  'УБ, СБД, 6-р хороо, 12-р байр', '2015.03.02', '01001', '01', '01', 'A', 'УА88041213', 'MN', '11', '1101',
  'Улаанбаатар', '01', 'Y', 'Хаан банк', '5012003456', '01', '1234567', '7654321', 'Нараа (эхнэр) 99001122', 'Bat Dorj'),
 ('E002', 'Болд', 'Сараа', 'Bold', 'Saraa', 'F', '1992.11.03', '88220022', 'saraa.bold@bodi.example',
  'Дархан, 3-р баг, 7-р байр', '2018.09.10', '01002', '02', '02', 'A', 'УЕ92110321', 'MN', '21', '2105',
  'Дархан', '01', 'N', 'Голомт банк', '1102003344', '01', '2345678', '8765432', 'Цэцэг (ээж) 99112244', 'Saraa Bold'),
 ('E003', 'Тулга', 'Ганзориг', 'Tulga', 'Ganzorig', 'M', '1990.07.21', '95330033', 'ganzorig@bodi.example',
  'УБ, ХУД, 15-р хороо', '2016.05.16', '01003', '02', '03', 'L', 'УБ90072115', 'MN', '11', '1105',
  'Улаанбаатар', '01', 'Y', 'Төрийн банк', '1300112233', '01', '3456789', '9876543', 'Оюун (эхнэр) 95001133', 'Bat Dorj');

CREATE TABLE hrFamilyMember (FamilyMemberID TEXT, EmpCode TEXT, RelationID TEXT, LastName TEXT, FirstName TEXT,
 BirthDate TEXT, Gender TEXT, PhoneNumber TEXT, CurrentJob TEXT);
INSERT INTO hrFamilyMember VALUES
 ('1', 'E001', '02', 'Ганбаатар', 'Нараа', '1990.06.01', 'F', '99001122', 'Багш'),
 ('2', 'E001', '03', 'Бат', 'Тэмүүлэн', '2016.02.20', 'M', '99001122', 'Цэцэрлэг'),
 ('3', 'E002', '01', 'Дамдин', 'Цэцэг', '1966.01.15', 'F', '99112244', 'Тэтгэвэрт');

CREATE TABLE hrEducation (EducationID TEXT, EmpCode TEXT, FromYear TEXT, ToYear TEXT, DegreeID TEXT,
 ProfessionID TEXT, CertificateNo TEXT, SchoolName TEXT);
INSERT INTO hrEducation VALUES
 ('1', 'E001', '2006.09.01', '2010.06.15', '03', 'Бизнесийн удирдлага', 'Б1012345', 'МУИС'),
 ('2', 'E002', '2010.09.01', '2014.06.20', '03', 'Нягтлан бодох бүртгэл', 'Б1423456', 'СЭЗИС'),
 ('3', 'E002', '2015.09.01', '2017.06.10', '04', 'Санхүү', 'М1734567', 'СЭЗИС');

CREATE TABLE hrExperienceHistory (ExperienceID TEXT, EmpCode TEXT, OrgName TEXT, PositionDesc TEXT, DateFrom TEXT,
 DateTo TEXT);
INSERT INTO hrExperienceHistory VALUES
 ('1', 'E001', 'Хаан банк', 'Зээлийн ажилтан', '2010.08.01', '2015.02.28'),
 ('2', 'E002', 'Монгол шуудан', 'Нягтлан бодогч', '2014.08.01', '2018.08.31');

CREATE TABLE hrLanguageSkill (LanguageSkillID TEXT, EmpCode TEXT, LanguageID TEXT, Listening TEXT, Speaking TEXT,
 Reading TEXT, Writing TEXT);
INSERT INTO hrLanguageSkill VALUES
 ('1', 'E001', 'EN', '4', '3', '4', '3'),
 ('2', 'E001', 'RU', '2', '2', '3', '2'),
 ('3', 'E002', 'EN', '5', '4', '5', '4');

CREATE TABLE hrSkill (SkillID TEXT, EmpCode TEXT, SkillTypeID TEXT, LevelValue TEXT, Note TEXT);
INSERT INTO hrSkill VALUES
 ('1', 'E001', '01', '5', 'Excel, Word чөлөөтэй'),
 ('2', 'E001', '02', '4', 'B, C ангиллын жолооч'),
 ('3', 'E002', '01', '5', 'Infinity ERP, Excel');

-- Company documents (HR_191) and employee documents (Web_employeeDoc); FilePath -> smStoredFile.
CREATE TABLE hrDocumentFile (DocumentFileNo TEXT, Descr TEXT, FilePath TEXT, RegDate TEXT);
INSERT INTO hrDocumentFile VALUES
 ('D0001', 'Дотоод журам', 'Documents/HR/D0001.txt', '2018.01.05'),
 ('D0002', 'Цалин хөлсний журам', 'Documents/HR/D0002.txt', '2018.02.12');

CREATE TABLE hrEmpDocument (EmpDocID TEXT, EmpCode TEXT, Descr TEXT, FilePath TEXT, RegDate TEXT);
INSERT INTO hrEmpDocument VALUES
 ('1', 'E001', 'Хөдөлмөрийн гэрээ', 'EmpDocs/E001/contract.txt', '2015.03.02'),
 ('2', 'E001', 'Иргэний үнэмлэхний хуулбар', 'EmpDocs/E001/idcard.txt', '2015.03.02'),
 ('3', 'E002', 'Хөдөлмөрийн гэрээ', 'EmpDocs/E002/contract.txt', '2018.09.10');

-- Sites where an employee may sign contracts (IS_173).
CREATE TABLE hrEmpSite (EmpCode TEXT, SiteID TEXT);
INSERT INTO hrEmpSite VALUES ('E001', '01'), ('E001', '02'), ('E001', '03'), ('E002', '02');

-- Which contract statuses each employee may set (IS_149): 'S' = allowed.
CREATE TABLE isStatusPermission (EmpCode TEXT, IsH TEXT, IsR TEXT, IsA TEXT, IsB TEXT, IsK TEXT, IsL TEXT, IsF TEXT,
 IsE TEXT, IsM TEXT, IsN TEXT, IsJ TEXT, IsO TEXT, IsP TEXT, IsQ TEXT, IsW TEXT, IsT TEXT, IsV TEXT, IsD TEXT, IsC TEXT,
 IsG TEXT, IsS TEXT, IsX TEXT, IsY TEXT, IsZ TEXT, IsF1 TEXT, IsF2 TEXT, IsI TEXT);
INSERT INTO isStatusPermission VALUES
 ('E001', 'S', 'S', 'S', 'S', 'N', 'N', 'N', 'N', 'N', 'N', 'N', 'N', 'N', 'N', 'N', 'S', 'S', 'S', 'S',
  'N', 'N', 'N', 'N', 'N', 'N', 'N', 'N'),
 ('E002', 'S', 'N', 'N', 'N', 'N', 'N', 'N', 'N', 'N', 'N', 'N', 'N', 'N', 'N', 'N', 'N', 'N', 'N', 'S',
  'N', 'N', 'N', 'N', 'N', 'N', 'N', 'N');

-- ===== Insurance =====
-- NumberingType '1' = sheet numbers are given automatically; anything else = typed by the user.
CREATE TABLE isProduct (ProductID TEXT, ProductName TEXT, NumberingType TEXT, ProductCategoryID TEXT, CpnyID TEXT);
INSERT INTO isProduct VALUES
 ('0105', 'Тээврийн хэрэгслийн даатгал', '1', '01', 'BODI'),
 ('0106', 'Гэнэтийн ослын даатгал', '2', '02', 'BODI'),
 ('0113', 'Гадаадад зорчигчийн даатгал', '1', '02', 'BODI'),
 ('0307', 'Эд хөрөнгийн даатгал', '1', '03', 'BODI'),
 ('0308', 'Барилга угсралтын даатгал', '2', '03', 'BODI'),
 ('2002', 'Эрүүл мэндийн даатгал', '1', '10', 'BODI'),
 ('10115', 'Жолоочийн хариуцлагын даатгал', '1', '01', 'PRACTICAL');

-- Extra item fields per product; an item carries property PropertyID in column n<PropertyID>.
-- ShowType: C = contract screen, S = sheet screen, B = both.
CREATE TABLE isProductProperty (ProductID TEXT, PropertyID TEXT, ColumnCaption TEXT, ShowType TEXT, isRequired TEXT,
 DataType TEXT, ViewOrder TEXT);
INSERT INTO isProductProperty VALUES
 ('0105', '01', 'Улсын дугаар', 'B', 'Y', 'text', '1'),
 ('0105', '02', 'Арлын дугаар', 'B', 'Y', 'text', '2'),
 ('0105', '03', 'Үйлдвэрлэсэн он', 'B', 'N', 'number', '3'),
 ('0106', '08', 'Ажил мэргэжил', 'B', 'Y', 'text', '1'),
 ('0113', '06', 'Паспортын дугаар', 'B', 'Y', 'text', '1'),
 ('0113', '07', 'Очих улс', 'S', 'Y', 'text', '2'),
 ('0307', '04', 'Хөрөнгийн хаяг', 'B', 'Y', 'text', '1'),
 ('0307', '05', 'Талбай (м2)', 'C', 'N', 'number', '2'),
 ('0308', '09', 'Барилгын нэр', 'B', 'Y', 'text', '1'),
 ('2002', '10', 'Эмнэлэг', 'S', 'N', 'text', '1'),
 ('10115', '01', 'Улсын дугаар', 'B', 'Y', 'text', '1');

CREATE TABLE isAgent (AgentID TEXT, AgentFName TEXT, AgentLName TEXT, AgentType TEXT, Phone TEXT, CpnyID TEXT);
INSERT INTO isAgent VALUES
 ('A001', 'Ганбат', 'Төмөр', '1', '99445566', 'BODI'),
 ('A002', 'Оюун', 'Сүх', '2', '88556677', 'BODI'),
 ('A101', 'Нямаа', 'Лхам', '1', '99667788', 'PRACTICAL');

-- Customers: CustID is the registry number (company 7 digits, citizen 2 letters + 8 digits).
CREATE TABLE arCustomer (CustID TEXT PRIMARY KEY, Name TEXT, LastName TEXT, RegNo TEXT, CustType TEXT, Phone TEXT,
 Email TEXT, Addr1 TEXT, CountryType TEXT, CpnyID TEXT, LastUserName TEXT);
INSERT INTO arCustomer VALUES
 ('5012345', 'Номин Трейд ХХК', '', '5012345', 'O', '77001122', 'info@nomin.example', 'УБ, СБД, 1-р хороо', 'MN',
  'BODI', 'Bat Dorj'),
 ('6012345', 'Хүслэн Констракшн ХХК', '', '6012345', 'O', '77003344', 'office@khuslen.example', 'УБ, ХУД, 3-р хороо',
  'MN', 'BODI', 'Bat Dorj'),
 ('УА90010112', 'Болд', 'Батсүх', 'УА90010112', 'I', '99112233', 'bold@mail.example', 'УБ, БЗД, 8-р хороо', 'MN',
  'BODI', 'Saraa Bold');

CREATE TABLE isCustomerRelation (CustID TEXT, RelCustID TEXT, RelationType TEXT, RelationName TEXT);
INSERT INTO isCustomerRelation VALUES
 ('5012345', 'УА90010112', 'D', 'Гүйцэтгэх захирал'),
 ('5012345', '6012345', 'P', 'Түнш байгууллага'),
 ('6012345', '5012345', 'P', 'Түнш байгууллага');

CREATE TABLE isVehicle (VehicleID TEXT, CabinNo TEXT, MarkName TEXT, ModelName TEXT, ManufacturedYear TEXT,
 Color TEXT, CustID TEXT);
INSERT INTO isVehicle VALUES
 ('1234УБА', 'JTDBR32E720012345', 'Toyota', 'Prius', '2012', 'Цагаан', '5012345'),
 ('5678УНА', 'KMHCT41DAEU123456', 'Hyundai', 'Accent', '2015', 'Хар', '5012345'),
 ('9012УАМ', 'WDB2110421A654321', 'Mercedes-Benz', 'E200', '2010', 'Мөнгөлөг', 'УА90010112');

-- Contracts (isContract = 'Y', numbers C......) and sheets (isContract = 'N', numbers S......).
-- Amounts live on the items; paid amounts are the sum of isContractPayment.
CREATE TABLE isContract (ContractNo TEXT PRIMARY KEY, isContract TEXT, ContractDate TEXT, CustID TEXT, AgentID TEXT,
 EmpCode TEXT, SiteID TEXT, CurrencyID TEXT, ProductID TEXT, BeginDate TEXT, EndDate TEXT, Duration TEXT, Status TEXT,
 Type TEXT, PaymentType TEXT, InsType TEXT, PerPost TEXT, Descr TEXT, CpnyID TEXT, LastUserName TEXT);
INSERT INTO isContract VALUES
 ('C000001', 'Y', '2018.02.10', '5012345', 'A001', 'E001', '01', 'MNT', '0105', '2018.02.15', '2019.02.14', '12', 'C',
  '1', '2', 'INS1', '201802', 'Байгууллагын автомашины гэрээ', 'BODI', 'Bat Dorj'),
 ('C000002', 'Y', '2018.05.25', '6012345', 'A002', 'E001', '02', 'MNT', '0307', '2018.06.01', '2019.05.31', '12', 'H',
  '1', '1', 'INS1', '201805', 'Оффис, агуулахын даатгал', 'BODI', 'Bat Dorj'),
 ('C000003', 'Y', '2019.01.15', 'УА90010112', 'A001', 'E002', '02', 'MNT', '2002', '2019.01.20', '2020.01.19', '12', 'B',
  '1', '1', 'INS1', '201901', 'Эрүүл мэндийн гэрээ', 'BODI', 'Saraa Bold'),
 ('S000001', 'N', '2018.03.12', '5012345', 'A001', 'E001', '01', 'MNT', '0105', '2018.03.12', '2019.03.11', '12', 'C',
  '1', '1', 'INS1', '201803', '', 'BODI', 'Bat Dorj'),
 ('S000002', 'N', '2018.05.20', 'УА90010112', 'A002', 'E002', '02', 'MNT', '0307', '2018.05.21', '2019.05.20', '12', 'H',
  '1', '1', 'INS1', '201805', '', 'BODI', 'Saraa Bold'),
 ('S000003', 'N', '2018.07.02', '6012345', 'A001', 'E001', '01', 'MNT', '0106', '2018.07.02', '2019.07.01', '12', 'C',
  '1', '1', 'INS1', '201807', '', 'BODI', 'Bat Dorj'),
 ('S000004', 'N', '2018.08.15', 'УА90010112', 'A002', 'E002', '02', 'MNT', '0113', '2018.08.20', '2018.09.05', '1', 'C',
  '1', '1', 'INS1', '201808', 'Франц руу аялал', 'BODI', 'Saraa Bold'),
 ('S000005', 'N', '2018.09.03', 'УА90010112', 'A001', 'E001', '03', 'MNT', '0105', '2018.09.03', '2019.09.02', '12', 'C',
  '1', '1', 'INS2', '201809', '', 'BODI', 'Bat Dorj'),
 ('S000006', 'N', '2018.10.01', '6012345', 'A002', 'E001', '02', 'MNT', '0308', '2018.10.01', '2019.03.31', '6', 'H',
  '1', '2', 'INS1', '201810', '', 'BODI', 'Bat Dorj'),
 ('S000007', 'N', '2018.11.05', '5012345', 'A001', 'E001', '01', 'MNT', '2002', '2018.11.05', '2019.11.04', '12', 'V',
  '1', '1', 'INS1', '201811', '', 'BODI', 'Bat Dorj');
-- Contracts and sheets of this year, which the mobile lists show.
INSERT INTO isContract SELECT 'C000004', 'Y', y, '6012345', 'A002', 'E001', '02', 'MNT', '0307', y, '', '12', 'H', '1', '1',
  'INS1', '', '', 'BODI', 'Bat Dorj' FROM (SELECT strftime('%Y.%m.%d', 'now', 'localtime', 'start of year') AS y)
 UNION ALL SELECT 'C000005', 'Y', t, '5012345', 'A001', 'E002', '01', 'MNT', '0105', t, '', '12', 'C', '1', '1',
  'INS1', '', '', 'BODI', 'Saraa Bold' FROM (SELECT strftime('%Y.%m.%d', 'now', 'localtime') AS t)
 UNION ALL SELECT 'S000008', 'N', y, '5012345', 'A001', 'E001', '01', 'MNT', '0105', y, '', '12', 'C', '1', '1',
  'INS1', '', '', 'BODI', 'Bat Dorj' FROM (SELECT strftime('%Y.%m.%d', 'now', 'localtime', 'start of year') AS y)
 UNION ALL SELECT 'S000009', 'N', t, '6012345', 'A002', 'E002', '02', 'MNT', '0307', t, '', '12', 'H', '1', '1',
  'INS1', '', '', 'BODI', 'Saraa Bold' FROM (SELECT strftime('%Y.%m.%d', 'now', 'localtime') AS t);

CREATE TABLE isContractItem (ContractItemNo TEXT PRIMARY KEY, ContractNo TEXT, ProductID TEXT, SheetNo TEXT,
 SheetDate TEXT, BeginDate TEXT, EndDate TEXT, ActualAmt TEXT, BasePremiumAmt TEXT, PremiumAmt TEXT,
 CountryType TEXT, InsType TEXT, PackageType TEXT, "Limit" TEXT, Rate TEXT,
 n01 TEXT, n02 TEXT, n03 TEXT, n04 TEXT, n05 TEXT, n06 TEXT, n07 TEXT, n08 TEXT, n09 TEXT, n10 TEXT, LastUserName TEXT);
INSERT INTO isContractItem VALUES
 ('100001', 'C000001', '0105', 'P0105-00001', '2018.02.10', '2018.02.15', '2019.02.14', '45000000', '900000', '900000',
  '', 'INS1', '', '', '', '1234УБА', 'JTDBR32E720012345', '2012', '', '', '', '', '', '', '', 'Bat Dorj'),
 ('100002', 'C000001', '0105', 'P0105-00002', '2018.02.10', '2018.02.15', '2019.02.14', '60000000', '1200000', '1200000',
  '', 'INS1', '', '', '', '5678УНА', 'KMHCT41DAEU123456', '2015', '', '', '', '', '', '', '', 'Bat Dorj'),
 ('100003', 'C000002', '0307', 'P0307-00003', '2018.05.25', '2018.06.01', '2019.05.31', '1500000000', '3000000', '3000000',
  '', 'INS1', '', '', '', '', '', '', 'УБ, СБД, 1-р хороо, Оффис А', '850', '', '', '', '', '', 'Bat Dorj'),
 ('100004', 'C000002', '0307', 'P0307-00004', '2018.05.25', '2018.06.01', '2019.05.31', '500000000', '1000000', '1000000',
  '', 'INS1', '', '', '', '', '', '', 'УБ, СБД, 1-р хороо, Агуулах Б', '1200', '', '', '', '', '', 'Bat Dorj'),
 ('100005', 'C000003', '2002', 'P2002-00005', '2019.01.15', '2019.01.20', '2020.01.19', '20000000', '600000', '600000',
  '', 'INS1', '', '', '', '', '', '', '', '', '', '', '', '', 'Интермед', 'Saraa Bold'),
 ('100006', 'S000001', '0105', 'P0105-00006', '2018.03.12', '2018.03.12', '2019.03.11', '35000000', '350000', '350000',
  '', 'INS1', '', '', '', '5678УНА', 'KMHCT41DAEU123456', '2015', '', '', '', '', '', '', '', 'Bat Dorj'),
 ('100007', 'S000002', '0307', 'P0307-00007', '2018.05.20', '2018.05.21', '2019.05.20', '200000000', '400000', '400000',
  '', 'INS1', '', '', '', '', '', '', 'УБ, БЗД, 8-р хороо, 12-р байр 45 тоот', '78', '', '', '', '', '', 'Saraa Bold'),
 ('100008', 'S000003', '0106', 'AC-180702', '2018.07.02', '2018.07.02', '2019.07.01', '10000000', '120000', '120000',
  '', 'INS1', '', '', '', '', '', '', '', '', '', '', 'Инженер', '', '', 'Bat Dorj'),
 ('100009', 'S000004', '0113', 'P0113-00009', '2018.08.15', '2018.08.20', '2018.09.05', '85500000', '95000', '95000',
  '2', 'INS1', 'I', '30000', '2850', '', '', '', '', '', 'E1234567', 'Франц', '', '', '', 'Saraa Bold'),
 ('100010', 'S000005', '0105', 'P0105-00010', '2018.09.03', '2018.09.03', '2019.09.02', '25000000', '81000', '81000',
  '', 'INS2', '', '', '', '9012УАМ', 'WDB2110421A654321', '2010', '', '', '', '', '', '', '', 'Bat Dorj'),
 ('100011', 'S000006', '0308', 'CN-181001', '2018.10.01', '2018.10.01', '2019.03.31', '800000000', '1600000', '1600000',
  '', 'INS1', '', '', '', '', '', '', '', '', '', '', '', 'Нарны хороолол 3-р блок', '', 'Bat Dorj'),
 ('100012', 'S000007', '2002', 'P2002-00012', '2018.11.05', '2018.11.05', '2019.11.04', '15000000', '450000', '450000',
  '', 'INS1', '', '', '', '', '', '', '', '', '', '', '', '', 'Гранд мед', 'Bat Dorj');

CREATE TABLE isContractCoManager (ContractNo TEXT, CoInsurerID TEXT, CoInsurerName TEXT, Percentage TEXT);
INSERT INTO isContractCoManager VALUES
 ('C000001', 'BODI', 'Боди даатгал', '70'),
 ('C000001', 'MIG', 'Миг даатгал', '30'),
 ('C000002', 'BODI', 'Боди даатгал', '100'),
 ('C000003', 'BODI', 'Боди даатгал', '100');

CREATE TABLE isContractPayment (ContractNo TEXT, PaymentNo TEXT, PayDate TEXT, Amount TEXT);
INSERT INTO isContractPayment VALUES
 ('C000001', '1', '2018.02.15', '1000000'),
 ('C000001', '2', '2018.05.15', '800000'),
 ('C000002', '1', '2018.06.01', '2000000'),
 ('C000003', '1', '2019.01.20', '600000'),
 ('S000001', '1', '2018.03.12', '350000'),
 ('S000003', '1', '2018.07.02', '120000'),
 ('S000004', '1', '2018.08.15', '95000'),
 ('S000005', '1', '2018.09.03', '81000');

-- Indemnity cases (two registered this year). Status: isIndemnity_Status constants.
CREATE TABLE isIndemnity (IndemnityNo TEXT, ContractNo TEXT, SheetNo TEXT, CaseNo TEXT, CaseDate TEXT,
 IndemRegDate TEXT, RequiredAmt TEXT, CalculateAmt TEXT, SolvedAmt TEXT, ReturnAmt TEXT, HutaamjAmt TEXT,
 EmpCode TEXT, Status TEXT, Reason TEXT, CaseEndSolveDate TEXT, IndemnityReason TEXT, CaseZipCode TEXT);
INSERT INTO isIndemnity VALUES
 ('I1800001', 'C000001', 'P0105-00001', '201803015', '2018.03.28', '2018.03.30', '4500000', '4200000', '4200000', '0',
  '300000', 'E001', 'S', '', '2018.04.20', 'Зам тээврийн осол', '14'),
 ('I1800002', 'S000001', 'P0105-00006', '201806007', '2018.06.10', strftime('%Y.%m.%d', 'now', 'localtime', 'start of year'), '800000', '750000', '0', '0',
  '50000', 'E002', 'R', '', '', 'Салхины шил хагарсан', '14'),
 ('I1800003', 'C000002', 'P0307-00003', '201809021', '2018.09.05', strftime('%Y.%m.%d', 'now', 'localtime'), '12000000', '0', '0', '0',
  '0', 'E001', 'N', '', '', 'Усны шугам гоожсон', '14');

-- Travel insurance (GZD) rate table and per-company setup.
CREATE TABLE isGZDType (CountryType TEXT, Period TEXT, Individual1 TEXT, Family1 TEXT, Individual2 TEXT, Family2 TEXT,
 Student TEXT, "Limit" TEXT);
INSERT INTO isGZDType VALUES
 ('1', '7', '15000', '30000', '20000', '40000', '10000', '10000'),
 ('1', '30', '35000', '70000', '45000', '90000', '25000', '10000'),
 ('2', '7', '25000', '50000', '32000', '64000', '18000', '30000'),
 ('2', '30', '60000', '120000', '75000', '150000', '45000', '30000'),
 ('3', '30', '80000', '160000', '100000', '200000', '60000', '50000');

CREATE TABLE isSetup (CpnyID TEXT, GZInsurance TEXT, CasePicsPath TEXT);
INSERT INTO isSetup VALUES
 ('BODI', '0113', '/tmp/inPICount/CasePics'),
 ('PRACTICAL', '10115', '/tmp/inPICount/CasePicsPractical');

-- One row per contract or sheet with its names and totals (used by the insurance procedures).
CREATE VIEW vIsContract AS
SELECT c.*,
       CASE WHEN COALESCE(cu.LastName, '') <> '' THEN cu.LastName || ' ' || cu.Name ELSE cu.Name END AS CustName,
       a.AgentFName || ' ' || a.AgentLName AS AgentName,
       p.ProductName, p.ProductCategoryID,
       st.ValueStr1 AS StatusName,
       (SELECT COUNT(*) FROM isContractItem i WHERE i.ContractNo = c.ContractNo) AS ItemCount,
       (SELECT MIN(i.SheetNo) FROM isContractItem i WHERE i.ContractNo = c.ContractNo) AS SheetNo,
       (SELECT COALESCE(SUM(i.ActualAmt), 0) FROM isContractItem i WHERE i.ContractNo = c.ContractNo) AS ActualAmt,
       (SELECT COALESCE(SUM(i.BasePremiumAmt), 0) FROM isContractItem i WHERE i.ContractNo = c.ContractNo) AS BasePremiumAmt,
       (SELECT COALESCE(SUM(i.PremiumAmt), 0) FROM isContractItem i WHERE i.ContractNo = c.ContractNo) AS PremiumAmt,
       (SELECT COALESCE(SUM(pm.Amount), 0) FROM isContractPayment pm WHERE pm.ContractNo = c.ContractNo) AS PaidAmt
  FROM isContract c
  LEFT JOIN arCustomer cu ON cu.CustID = c.CustID
  LEFT JOIN isAgent a ON a.AgentID = c.AgentID
  LEFT JOIN isProduct p ON p.ProductID = c.ProductID
  LEFT JOIN smConstants st ON st.ConstType = 'isContract_Status' AND st.ConstKey = c.Status;
