/*
 * Exercises the insurance methods: the contract list and its status update, the contract sheet
 * list, and the indemnity list with its status update and history totals. Each test reads the
 * answers as JsonElement and compares fields with fixed values, so it depends on the seeded
 * contracts, sheets and indemnities. A wrong password gives no error status. It gives a single row
 * whose number field holds the literal LoginFailed.
 */
using System.Linq;
using System.Text.Json;
using Xunit;
using static Backend.Tests.Api;

namespace Backend.Tests
{
    /// <summary>Jobs 25 and 26: the mobile insurance contract and indemnity lists, of this year up to today.</summary>
    public class InsuranceTests
    {
        /// <summary>
        /// Requests the contract answer with the valid admin credentials. Each check calls it
        /// again, so every assertion sees the state left by any update before it.
        /// </summary>
        static JsonElement Contracts() => Get("getInInsuranceInfo", ("pName", "ADMIN"), ("pPassword", "admin123"));

        /// <summary>
        /// Finds the one row whose key column equals no and returns its StatusName. Single throws
        /// when the number is missing or appears twice, so a duplicated seed row fails the test.
        /// </summary>
        static string Status(JsonElement rows, string key, string no) =>
            rows.EnumerateArray().Single(r => r.GetProperty(key).GetString() == no).GetProperty("StatusName").GetString();

        [Fact]
        public void ContractStatusUpdateIsSaved()
        {
            Assert.Equal("LoginFailed", Get("getInInsuranceInfo", ("pName", "ADMIN"), ("pPassword", "wrong")).GetProperty("InsuranceEntity")[0].GetProperty("ContractNo").GetString());
            // The answer to this wrong-password update is ignored. The next assertion checks only
            // that both contracts are still listed, in this order.
            Get("Update_InsuranceStatus", ("pName", "ADMIN"), ("pPassword", "wrong"), ("pContractNo", "C000004"), ("pStatus", "V"));
            Assert.Equal(new[] { "C000004", "C000005" }, Column(Contracts().GetProperty("InsuranceEntity"), "ContractNo"));
            // ContractStatus is the lookup of status codes and names. The last assertion uses it
            // to translate code B.
            Assert.True(Contracts().GetProperty("ContractStatus").GetArrayLength() > 1);
            // A successful update is reported in the same place as a refusal: the ContractNo field
            // of the first row, here holding Success.
            JsonElement done = Get("Update_InsuranceStatus", ("pName", "ADMIN"), ("pPassword", "admin123"), ("pContractNo", "C000005"), ("pStatus", "B"));
            Assert.Equal("Success", done.GetProperty("InsuranceEntity")[0].GetProperty("ContractNo").GetString());
            JsonElement statuses = Contracts().GetProperty("ContractStatus");
            // The expected name for B comes from the lookup, not from a literal, so the check
            // holds whatever text the seed gives that status.
            string b = statuses.EnumerateArray().Single(r => r.GetProperty("Status").GetString() == "B").GetProperty("StatusName").GetString();
            Assert.Equal(b, Status(Contracts().GetProperty("InsuranceEntity"), "ContractNo", "C000005"));
        }

        [Fact]
        public void SheetListShowsTheSheets()
        {
            JsonElement sheets = Get("getIsContractSheetInfo", ("pName", "ADMIN"), ("pPassword", "admin123")).GetProperty("InsuranceEntity");
            Assert.Equal(new[] { "S000008", "S000009" }, Column(sheets, "ContractNo"));
            // The sheet list reports a wrong password the same way as the contract list.
            Assert.Equal("LoginFailed", Get("getIsContractSheetInfo", ("pName", "ADMIN"), ("pPassword", "wrong")).GetProperty("InsuranceEntity")[0].GetProperty("ContractNo").GetString());
        }

        [Fact]
        public void IndemnityStatusUpdateIsSavedAndHistoryTotalsTheContract()
        {
            JsonElement list = Get("getIsIndemnityInfo", ("pName", "ADMIN"), ("pPassword", "admin123"));
            Assert.Equal(new[] { "I1800002", "I1800003" }, Column(list.GetProperty("IndemnityEntity"), "IndemnityNo"));
            // The seeded data has three void reasons.
            Assert.Equal(3, list.GetProperty("IndVoidReason").GetArrayLength());
            // This wrong-password update would set I1800002 to S. Its answer is not checked; the
            // status comparison below covers it.
            Get("Update_IndemnityStatus", ("pName", "ADMIN"), ("pPassword", "wrong"), ("pIndemnityNo", "I1800002"), ("pStatus", "S"), ("pReason", ""));
            // The reason mixes an ampersand with Cyrillic text to check that it comes back
            // unchanged.
            Get("Update_IndemnityStatus", ("pName", "ADMIN"), ("pPassword", "admin123"), ("pIndemnityNo", "I1800003"), ("pStatus", "R"), ("pReason", "Баримт & зураг дутуу"));
            JsonElement after = Get("getIsIndemnityInfo", ("pName", "ADMIN"), ("pPassword", "admin123")).GetProperty("IndemnityEntity");
            // I1800003 now has R's status name. Equality therefore requires that I1800002 kept a
            // seed status with that same name and did not become S.
            Assert.Equal(Status(after, "IndemnityNo", "I1800002"), Status(after, "IndemnityNo", "I1800003"));
            Assert.Equal("Баримт & зураг дутуу", after.EnumerateArray().Single(r => r.GetProperty("IndemnityNo").GetString() == "I1800003").GetProperty("Reason").GetString());

            // pSheetNo and pIndemnityNo are sent empty. For C000001 the answer holds one indemnity
            // and a contract amount of 2100000, both as strings.
            JsonElement history = Get("getIsIndemnityHistory", ("pName", "ADMIN"), ("pPassword", "admin123"), ("pContractNo", "C000001"), ("pSheetNo", ""), ("pIndemnityNo", ""));
            Assert.Equal("1", history.GetProperty("TotalIndemnityCount").GetString());
            Assert.Equal("2100000", history.GetProperty("ContractAmt").GetString());
            // The unknown contract C000099 gives a count of "0" instead of a refusal.
            Assert.Equal("0", Get("getIsIndemnityHistory", ("pName", "ADMIN"), ("pPassword", "admin123"), ("pContractNo", "C000099"), ("pSheetNo", ""), ("pIndemnityNo", "")).GetProperty("TotalIndemnityCount").GetString());
        }
    }
}
