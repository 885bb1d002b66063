using System.Linq;
using System.Text.Json;
using Xunit;
using static Backend.Tests.Api;

namespace Backend.Tests
{
    /// <summary>Jobs 20 to 24: stock count, item by barcode, vendor dashboard, stock balance, returns and tariffs.</summary>
    public class StockTests
    {
        /// <summary>
        /// Reads every line of a count with valid credentials. Used after a set to see what was
        /// stored.
        /// </summary>
        static JsonElement Lines(string countNo) =>
            Get("getPICount", ("pName", "ADMIN"), ("pPassword", "admin123"), ("pCountNo", countNo)).GetProperty("CountEntity");

        [Fact]
        public void CountLinesFollowTheCountNumberAndBarcode()
        {
            JsonElement byBarcode = Get("getPICountItemBarCode", ("pName", "ADMIN"), ("pPassword", "admin123"), ("pCountNo", "PI250001"), ("pBarcode", "8650001000017")).GetProperty("CountEntity");
            Assert.Equal(new[] { "1", "2" }, Column(byBarcode, "PICountItemID"));
            Assert.Equal(new[] { "0", "0" }, Column(byBarcode, "UnitQty"));
            // The same barcode finds no lines in PI250002, so lines are filtered by both count and
            // barcode.
            Assert.Equal(0, Get("getPICountItemBarCode", ("pName", "ADMIN"), ("pPassword", "admin123"), ("pCountNo", "PI250002"), ("pBarcode", "8650001000017")).GetProperty("CountEntity").GetArrayLength());
            // The header answer is a single object, not an array, and BatchNo is read from it
            // directly.
            Assert.Equal("B0001", Get("getPICountHeader", ("pName", "ADMIN"), ("pPassword", "admin123"), ("pCountNo", "PI250001")).GetProperty("BatchNo").GetString());
            Assert.Equal(new[] { "5", "6" }, Column(Lines("PI250002"), "PICountItemID"));
        }

        [Fact]
        public void CountMethodsRefuseAWrongPassword()
        {
            JsonElement refused = Get("getPICount", ("pName", "ADMIN"), ("pPassword", "wrong"), ("pCountNo", "PI250002")).GetProperty("CountEntity");
            // The refusal comes back as a row whose RowStatus is LoginFailed.
            Assert.Equal("LoginFailed", refused[0].GetProperty("RowStatus").GetString());
            string item = Json(new { PICountItemID = "6", PICountNo = "PI250002", CountedQty = "1" });
            // The answer to the wrong-password set is ignored. Only the stored quantity is checked
            // afterwards.
            Get("setPICountItemQty", ("pName", "ADMIN"), ("pPassword", "wrong"), ("pCountNo", "PI250002"), ("pJsonData", item));
            // The check is only "not 1", not a fixed value, because SettingAQuantitySavesIt can
            // already have stored 297 on this same line.
            Assert.NotEqual("1", Lines("PI250002").EnumerateArray().Single(r => r.GetProperty("PICountItemID").GetString() == "6").GetProperty("CountedQty").GetString());
        }

        [Fact]
        public void SettingAQuantitySavesIt()
        {
            // UnitQty is empty and Descr holds an ampersand with Cyrillic text. This checks that
            // the set accepts such fields inside pJsonData.
            string item = Json(new { PICountItemID = "6", PICountNo = "PI250002", CountedQty = "297", UnitQty = "", Descr = "Ус & ундаа" });
            Get("setPICountItemQty", ("pName", "ADMIN"), ("pPassword", "admin123"), ("pCountNo", "PI250002"), ("pJsonData", item));
            JsonElement line = Lines("PI250002").EnumerateArray().Single(r => r.GetProperty("PICountItemID").GetString() == "6");
            Assert.Equal("297", line.GetProperty("CountedQty").GetString());
        }

        [Fact]
        public void SettingAnUnknownLineAnswersNotFound()
        {
            string item = Json(new { PICountItemID = "999", CountedQty = "1" });
            JsonElement answer = Get("setPICountItemQty", ("pName", "ADMIN"), ("pPassword", "admin123"), ("pCountNo", "PI250002"), ("pJsonData", item));
            // The not-found answer is retType "200", given as a string inside Message, not as a
            // top-level retType.
            Assert.Equal("200", answer.GetProperty("Message").GetProperty("retType").GetString());
        }

        [Fact]
        public void ItemByBarcodeAnswersTheItemAndItsSites()
        {
            JsonElement milk = Get("getInInventoryInfo", ("pName", "ADMIN"), ("pPassword", "admin123"), ("pBarCode", "8650001000017"));
            Assert.Equal("INV001", milk.GetProperty("Inventory")[0].GetProperty("InvtID").GetString());
            // InventoryDetail has one row per site, here 01 and 02.
            Assert.Equal(new[] { "01", "02" }, Column(milk.GetProperty("InventoryDetail"), "SiteID"));
            JsonElement water = Get("getInInventoryInfo", ("pName", "ADMIN"), ("pPassword", "admin123"), ("pBarCode", "8650001000048")).GetProperty("Inventory")[0];
            // The description contains double quotes, which must come back as plain characters in
            // the parsed string.
            Assert.Equal("Ус \"Цэвэр\" 0.5л", water.GetProperty("Descr").GetString());
        }

        [Fact]
        public void DashboardSumsTheVendorsPeriod()
        {
            // Dates are in yyyy.MM.dd form. V001 in March gives SalesQty 55 and two table4 rows;
            // V002 in April gives 120.
            JsonElement v1 = Call("getDashboard", ("pName", "ADMIN"), ("pVendID", "V001"), ("pBDate", "2025.03.01"), ("pEDate", "2025.03.31"));
            Assert.Equal("55", v1.GetProperty("table1")[0].GetProperty("SalesQty").GetString());
            Assert.Equal(2, v1.GetProperty("table4").GetArrayLength());
            JsonElement v2 = Call("getDashboard", ("pName", "ADMIN"), ("pVendID", "V002"), ("pBDate", "2025.04.01"), ("pEDate", "2025.04.30"));
            Assert.Equal("120", v2.GetProperty("table1")[0].GetProperty("SalesQty").GetString());
            // The token is sent empty, so the call must be refused with the sign-in-again message.
            Refused(Get("getDashboard", ("token", ""), ("pName", "ADMIN"), ("pVendID", "V001"), ("pBDate", "2025.03.01"), ("pEDate", "2025.03.31")), "Дахин нэвтэрнэ үү.");
        }

        [Fact]
        public void StockBalanceByVendorAndByItem()
        {
            // getInvtBalance is read through Data, while getInvtBalanceByInvt is read directly as
            // its answer. The two methods shape their results differently.
            JsonElement byVendor = Data(Call("getInvtBalance", ("pName", "ADMIN"), ("pVendID", "V001"), ("pBDate", "2025.03.01"), ("pEDate", "2025.03.31")));
            Assert.Equal("330", byVendor.GetProperty("table1")[0].GetProperty("EndQty").GetString());
            Assert.Equal(2, byVendor.GetProperty("table2").GetArrayLength());
            Assert.True(byVendor.TryGetProperty("table5", out _));
            JsonElement byItem = Call("getInvtBalanceByInvt", ("pName", "ADMIN"), ("pInvtID", "INV001"), ("pVendID", "V001"), ("pBDate", "2025.03.01"), ("pEDate", "2025.04.30"));
            // INV001 for V001 over March and April ends at EndQty 175. The same item for V002
            // returns an empty array.
            Assert.Equal("175", byItem.GetProperty("table1")[0].GetProperty("EndQty").GetString());
            Assert.Equal(0, Call("getInvtBalanceByInvt", ("pName", "ADMIN"), ("pInvtID", "INV001"), ("pVendID", "V002"), ("pBDate", "2025.03.01"), ("pEDate", "2025.04.30")).GetArrayLength());
            Refused(Get("getInvtBalanceByInvt", ("token", ""), ("pName", "ADMIN"), ("pInvtID", "INV001"), ("pVendID", "V001"), ("pBDate", "2025.03.01"), ("pEDate", "2025.04.30")), "Дахин нэвтэрнэ үү.");
        }

        [Fact]
        public void ReturnsAndTariffsFollowTheirNumbersAndVendor()
        {
            Assert.Equal(new[] { "1", "2" }, Column(Call("getWsPurchaseReturn", ("pName", "ADMIN"), ("pPReturnNo", "PR0001")).GetProperty("table1"), "LineNbr"));
            Assert.Equal(new[] { "INV002" }, Column(Call("getWsPurchaseReturn", ("pName", "ADMIN"), ("pPReturnNo", "PR0002")).GetProperty("table1"), "InvtID"));
            // The column is compared in order, so SHELF must come before PROMO.
            Assert.Equal(new[] { "SHELF", "PROMO" }, Column(Call("getCmTarifPaymentItem", ("pName", "ADMIN"), ("pTarifPaymentNo", "TP0001")).GetProperty("table1"), "TarifID"));
            // For V001 over March and April, table2 lists TP0001 and TP0002, and table4 holds the
            // period total, 680000, as a string.
            JsonElement period = Call("getTarifPayment", ("pName", "ADMIN"), ("pVendID", "V001"), ("pBDate", "2025.03.01"), ("pEDate", "2025.04.30"));
            Assert.Equal(new[] { "TP0001", "TP0002" }, Column(period.GetProperty("table2"), "TarifPaymentNo"));
            Assert.Equal("680000", period.GetProperty("table4")[0].GetProperty("TarifAmount").GetString());
            Refused(Get("getWsPurchaseReturn", ("token", ""), ("pName", "ADMIN"), ("pPReturnNo", "PR0001")), "Дахин нэвтэрнэ үү.");
            Refused(Get("getCmTarifPaymentItem", ("token", ""), ("pName", "ADMIN"), ("pTarifPaymentNo", "TP0001")), "Дахин нэвтэрнэ үү.");
        }
    }
}
