/*
 * Integration tests for the timesheet, finger-request, payroll and main-menu endpoints, each
 * checking fixed seeded values through the shared Api helpers. Most tests only read data, but the
 * finger-request test confirms and denies two requests, which changes what the open and history
 * lists return afterwards.
 */
using System;
using System.Linq;
using System.Text.Json;
using Xunit;
using static Backend.Tests.Api;

namespace Backend.Tests
{
    /// <summary>Jobs 13, 14, 16, 17, 18 and 19: timesheets, finger requests, payroll and the main menu.</summary>
    public class TimesheetTests
    {
        /// <summary>
        /// Always asks for year 2025 as ADMIN; begin and end default to empty strings, so the month
        /// alone chooses the range unless dates are given.
        /// </summary>
        static JsonElement Month(string token, string month, string begin = "", string end = "") =>
            Data(Get("getTsTimeSummaryMonth", ("token", token), ("pName", "ADMIN"), ("pPassword", ""), ("pMonth", month), ("pYear", "2025"), ("EndDate", end), ("BeginDate", begin)));

        [Fact]
        public void MonthTimesheetListsTheSignedInUsersDaysOfThatMonth()
        {
            Assert.Equal(new[] { "2025.03.03", "2025.03.04", "2025.03.05" }, Column(Month(Token, "3").GetProperty("Table1"), "SheetDate"));
            // pName stays ADMIN in both calls, yet USER2's token gets two rows instead of three,
            // so the rows follow the token's user.
            string user2 = Login("USER2", "user2pass").GetProperty("retData").GetProperty("UserProfile").GetProperty("Token").GetString();
            Assert.Equal(2, Month(user2, "3").GetProperty("Table1").GetArrayLength());
            // A month with no sheets answers an empty Table1, not an error.
            Assert.Equal(0, Month(Token, "6").GetProperty("Table1").GetArrayLength());
        }

        [Fact]
        public void GivenDatesOverrideTheMonth()
        {
            // Month 4 is requested, but the range 2025.03.04 to 2025.03.31 returns the last two
            // March days, so explicit dates win over pMonth.
            Assert.Equal(new[] { "2025.03.04", "2025.03.05" }, Column(Month(Token, "4", "2025.03.04", "2025.03.31").GetProperty("Table1"), "SheetDate"));
        }

        [Fact]
        public void RealTimeMonthShowsLateMinutes()
        {
            // Sent through Call without a token, and its rows come back under Table rather than
            // Table1.
            JsonElement rows = Data(Call("getTsTimeSummaryMonth_RTM", ("pName", "ADMIN"), ("pPassword", ""), ("pMonth", "4"), ("pYear", "2025"))).GetProperty("Table");
            Assert.Equal(new[] { "0", "10" }, Column(rows, "LateMinute"));
        }

        [Fact]
        public void WorkdayTimesheetAnswersTheSummaryAndDetailRowsOfTheMonth()
        {
            // The month is given as the name "Mar", and the summary and detail arrays are read
            // straight from the response without Data.
            JsonElement month = Get("getTsTimeSummaryWorkDay", ("pName", "ADMIN"), ("pPassword", "admin123"), ("pMonth", "Mar"), ("pYear", "2025"));
            Assert.Equal("3", month.GetProperty("TimeSheetSummary1")[0].GetProperty("AllWorkDay").GetString());
            JsonElement rows = month.GetProperty("TimeSheetDtl1");
            Assert.Equal(3, rows.GetArrayLength());
            // StartsWith is used because the date is followed by " - " and further text.
            Assert.StartsWith("2025.03.03 - ", rows[0].GetProperty("SheetDate").GetString());
        }

        [Fact]
        public void CheckTimesAreThoseOfTheEmployee()
        {
            // The two requests differ only in pEmpCode, so differing CheckIn values show the
            // lookup is per employee.
            JsonElement e1 = Get("CheckOutInFinger", ("pName", "ADMIN"), ("pPassword", "admin123"), ("pEmpCode", "E001"));
            JsonElement e2 = Get("CheckOutInFinger", ("pName", "ADMIN"), ("pPassword", "admin123"), ("pEmpCode", "E002"));
            Assert.Equal("08h 52m", e1.GetProperty("CheckIn").GetString());
            Assert.Equal("08h 59m", e2.GetProperty("CheckIn").GetString());
        }

        [Fact]
        public void PayrollGivesEachFieldsValueForTheEmployeeAndMonth()
        {
            JsonElement rows = Call("getPrCalcList", ("pDepartmentID", ""), ("pPropertyID", ""), ("pEmpCode", "E002"), ("pMonth", "Apr"), ("pYear", "2025")).GetProperty("Payroll");
            // Single also asserts that exactly one NetSalary row exists among the eight fields.
            JsonElement net = rows.EnumerateArray().Single(r => r.GetProperty("FieldName").GetString() == "NetSalary");
            Assert.Equal("1383995.46", net.GetProperty("CurValue").GetString());
            Assert.Equal(8, rows.GetArrayLength());
            // A month without payroll still answers a row, whose FieldName is "Failed", rather
            // than an empty list.
            Assert.Equal("Failed", Call("getPrCalcList", ("pDepartmentID", ""), ("pPropertyID", ""), ("pEmpCode", "E002"), ("pMonth", "Jun"), ("pYear", "2025")).GetProperty("Payroll")[0].GetProperty("FieldName").GetString());
            // An empty token is refused with the re-login message.
            Refused(Get("getPrCalcList", ("token", ""), ("pDepartmentID", ""), ("pPropertyID", ""), ("pEmpCode", "E002"), ("pMonth", "Apr"), ("pYear", "2025")), "Дахин нэвтэрнэ үү.");
        }

        [Fact]
        public void MainMenuListsTheActiveItems()
        {
            string text = Text("getMainMenu");
            // Keeps the text from the first '[' through the last ']'; with '[' at 5 and ']' at 40
            // the length is 40 - 5 + 1 = 36.
            string json = text.Substring(text.IndexOf('['), text.LastIndexOf(']') - text.IndexOf('[') + 1);
            // The order of the MenuIDs is part of the assertion.
            Assert.Equal(new[] { "PICOUNT", "INVTINFO", "TIMESHEET", "INSURANCE" }, Column(JsonDocument.Parse(json).RootElement, "MenuID"));
        }

        static string[] Open() =>
            Column(Data(Call("getTsTimeFingerRequest", ("pName", "ADMIN"), ("sheetdate", ""))).GetProperty("Table"), "AcceptFingerNo");

        static JsonElement History() => Data(Call("getTsTimeFingerHistory", ("pName", "ADMIN"))).GetProperty("Table");

        /// <summary>
        /// Fetches the open list again on each call; Single throws if the number is missing or
        /// appears twice.
        /// </summary>
        static JsonElement Request(string no) =>
            Data(Call("getTsTimeFingerRequest", ("pName", "ADMIN"), ("sheetdate", ""))).GetProperty("Table").EnumerateArray().Single(r => r.GetProperty("AcceptFingerNo").GetString() == no);

        [Fact]
        public void ConfirmAndDenyCloseTheRequestAndHistoryListsIt()
        {
            Assert.Contains("AF0001", Open());
            Assert.Contains("AF0002", Open());
            JsonElement first = Request("AF0001");
            // The request's SheetDate and RegDate go back as pSheetdate and pLast. The history
            // below still records ADMIN as the confirmer, even though pName here is USER2.
            Data(Call("getTsTimeFingerConfirm", ("pName", "USER2"), ("pEmpCode", "E002"), ("pSheetdate", first.GetProperty("SheetDate").GetString()), ("pLast", first.GetProperty("RegDate").GetString())));
            JsonElement second = Request("AF0002");
            Data(Call("getTsTimeFingerDeny", ("pName", "ADMIN"), ("pEmpCode", "E001"), ("pSheetdate", second.GetProperty("SheetDate").GetString()), ("pLast", second.GetProperty("RegDate").GetString()), ("pReason", "Баримт & тайлбаргүй")));

            Assert.DoesNotContain("AF0001", Open());
            Assert.DoesNotContain("AF0002", Open());
            // ToDictionary throws on a repeated AcceptFingerNo, so each request must appear only
            // once in the history.
            var history = History().EnumerateArray().ToDictionary(r => r.GetProperty("AcceptFingerNo").GetString());
            Assert.Equal("Зөвшөөрсөн", history["AF0001"].GetProperty("StatusName").GetString());
            Assert.Equal("ADMIN", history["AF0001"].GetProperty("ConfirmUserID").GetString());
            Assert.Equal("Татгалзсан", history["AF0002"].GetProperty("StatusName").GetString());
            Assert.Equal("Баримт & тайлбаргүй", history["AF0002"].GetProperty("DenyReason").GetString());
        }
    }
}
