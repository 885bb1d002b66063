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
        static JsonElement Month(string user, string month, string begin = "", string end = "") =>
            Data(Call("getTsTimeSummaryMonth", ("pName", user), ("pPassword", ""), ("pMonth", month), ("pYear", "2025"), ("EndDate", end), ("BeginDate", begin)));

        [Fact]
        public void MonthTimesheetListsTheUsersDaysOfThatMonth()
        {
            Assert.Equal(new[] { "2025.03.03", "2025.03.04", "2025.03.05" }, Column(Month("ADMIN", "3").GetProperty("Table1"), "SheetDate"));
            Assert.Equal(2, Month("USER2", "3").GetProperty("Table1").GetArrayLength());
            Assert.Equal(0, Month("ADMIN", "6").GetProperty("Table1").GetArrayLength());
        }

        [Fact]
        public void GivenDatesOverrideTheMonth()
        {
            Assert.Equal(new[] { "2025.03.04", "2025.03.05" }, Column(Month("ADMIN", "4", "2025.03.04", "2025.03.31").GetProperty("Table1"), "SheetDate"));
        }

        [Fact]
        public void RealTimeMonthShowsLateMinutes()
        {
            JsonElement rows = Data(Call("getTsTimeSummaryMonth_RTM", ("pName", "ADMIN"), ("pPassword", ""), ("pMonth", "4"), ("pYear", "2025"))).GetProperty("Table");
            Assert.Equal(new[] { "0", "10" }, Column(rows, "LateMinute"));
        }

        [Fact]
        public void WorkdayTimesheetAnswersTheDetailRowsOfTheMonth()
        {
            JsonElement rows = Get("getTsTimeSummaryWorkDay", ("pName", "ADMIN"), ("pPassword", ""), ("pMonth", "Mar"), ("pYear", "2025"));
            Assert.Equal(3, rows.GetArrayLength());
            Assert.StartsWith("2025.03.03 - ", rows[0].GetProperty("SheetDate").GetString());
        }

        [Fact]
        public void CheckTimesAreThoseOfTheEmployee()
        {
            JsonElement e1 = Get("CheckOutInFinger", ("pName", "ADMIN"), ("pPassword", ""), ("pEmpCode", "E001"));
            JsonElement e2 = Get("CheckOutInFinger", ("pName", "ADMIN"), ("pPassword", ""), ("pEmpCode", "E002"));
            Assert.Equal("08h 52m", e1.GetProperty("CheckIn").GetString());
            Assert.Equal("08h 59m", e2.GetProperty("CheckIn").GetString());
        }

        [Fact]
        public void PayrollGivesEachFieldsValueForTheEmployeeAndMonth()
        {
            JsonElement rows = Get("getPrCalcList", ("pDepartmentID", ""), ("pPropertyID", ""), ("pEmpCode", "E002"), ("pMonth", "Apr"), ("pYear", "2025")).GetProperty("Payroll");
            JsonElement net = rows.EnumerateArray().Single(r => r.GetProperty("FieldName").GetString() == "NetSalary");
            Assert.Equal("1383995.46", net.GetProperty("CurValue").GetString());
            Assert.Equal(8, rows.GetArrayLength());
            Assert.Equal("Failed", Get("getPrCalcList", ("pDepartmentID", ""), ("pPropertyID", ""), ("pEmpCode", "E002"), ("pMonth", "Jun"), ("pYear", "2025")).GetProperty("Payroll")[0].GetProperty("FieldName").GetString());
        }

        [Fact]
        public void MainMenuListsTheActiveItems()
        {
            string text = Text("getMainMenu");
            string json = text.Substring(text.IndexOf('['), text.LastIndexOf(']') - text.IndexOf('[') + 1);
            Assert.Equal(new[] { "PICOUNT", "INVTINFO", "TIMESHEET", "INSURANCE" }, Column(JsonDocument.Parse(json).RootElement, "MenuID"));
        }

        static string[] Open() =>
            Column(Data(Call("getTsTimeFingerRequest", ("pName", "ADMIN"), ("sheetdate", ""))).GetProperty("Table"), "AcceptFingerNo");

        static JsonElement History() => Data(Call("getTsTimeFingerHistory", ("pName", "ADMIN"))).GetProperty("Table");

        static JsonElement Request(string no) =>
            Data(Call("getTsTimeFingerRequest", ("pName", "ADMIN"), ("sheetdate", ""))).GetProperty("Table").EnumerateArray().Single(r => r.GetProperty("AcceptFingerNo").GetString() == no);

        [Fact]
        public void ConfirmAndDenyCloseTheRequestAndHistoryListsIt()
        {
            Assert.Contains("AF0001", Open());
            Assert.Contains("AF0002", Open());
            JsonElement first = Request("AF0001");
            Data(Call("getTsTimeFingerConfirm", ("pName", "ADMIN"), ("pEmpCode", "E002"), ("pSheetdate", first.GetProperty("SheetDate").GetString()), ("pLast", first.GetProperty("RegDate").GetString())));
            JsonElement second = Request("AF0002");
            Data(Call("getTsTimeFingerDeny", ("pName", "ADMIN"), ("pEmpCode", "E001"), ("pSheetdate", second.GetProperty("SheetDate").GetString()), ("pLast", second.GetProperty("RegDate").GetString()), ("pReason", "Баримтгүй")));

            Assert.DoesNotContain("AF0001", Open());
            Assert.DoesNotContain("AF0002", Open());
            var history = History().EnumerateArray().ToDictionary(r => r.GetProperty("AcceptFingerNo").GetString(), r => r.GetProperty("StatusName").GetString());
            Assert.Equal("Зөвшөөрсөн", history["AF0001"]);
            Assert.Equal("Татгалзсан", history["AF0002"]);
        }
    }
}
