/*
 * Checks the query methods: Get_QueryDetail column layouts, Execute_Query with a QueryID and
 * filter fields in one json parameter, and Get_Constants by type. The expected values are row
 * counts and key columns of the seeded data, compared in order.
 */
using System.Linq;
using System.Text.Json;
using Xunit;
using static Backend.Tests.Api;

namespace Backend.Tests
{
    /// <summary>Jobs 3, 4 and 5: column layouts, named queries and system constants.</summary>
    public class QueryTests
    {
        [Fact]
        public void QueryDetailIsSortedByVisibleIndex()
        {
            JsonElement rows = Data(Call("Get_QueryDetail", ("QueryID", "IS_043"))).GetProperty("smQueryDetail");
            // IS_043 has 14 columns whose VisibleIndex must read 0 through 13 in order. A text
            // sort would fail, because it puts 10 before 2.
            Assert.Equal(Enumerable.Range(0, 14).Select(i => i.ToString()), Column(rows, "VisibleIndex"));
            Assert.Equal(4, Data(Call("Get_QueryDetail", ("QueryID", "HR_001"))).GetProperty("smQueryDetail").GetArrayLength());
        }

        [Fact]
        public void NamedQueryAnswersItsRowsForTheFilter()
        {
            // Filter fields sit beside QueryID in the same object. DepartmentID 01002 returns only
            // that department's rows; without the filter, all four come back.
            JsonElement one = Data(Call("Execute_Query", ("json", Json(new { QueryID = "HR_027", DepartmentID = "01002" })))).GetProperty("Table");
            Assert.Equal(new[] { "01002" }, Column(one, "DepartmentID"));
            Assert.Equal(4, Data(Call("Execute_Query", ("json", Json(new { QueryID = "HR_027" })))).GetProperty("Table").GetArrayLength());
            // For IS_020, ModuleID IS and ProductCategoryID 03 give products 0307 and 0308.
            JsonElement products = Data(Call("Execute_Query", ("json", Json(new { QueryID = "IS_020", ModuleID = "IS", ProductCategoryID = "03" })))).GetProperty("Table");
            Assert.Equal(new[] { "0307", "0308" }, Column(products, "ProductID"));
        }

        [Fact]
        public void MissingOrUnknownQueryIsRefused()
        {
            // A missing QueryID gets the generic refusal.
            Refused(Call("Execute_Query", ("json", Json(new { ModuleID = "HR" }))), "Хүсэлт алдаатай байна.");
            // An unknown QueryID passes the database error through. This shows the QueryID is used
            // as a stored procedure name.
            Refused(Call("Execute_Query", ("json", Json(new { QueryID = "HR_999" }))), "Could not find stored procedure 'HR_999'.");
        }

        [Fact]
        public void ConstantsOfThatTypeAndEmptyTypeIsRefused()
        {
            JsonElement rows = Data(Call("Get_Constants", ("constType", "hrEmp_Status")));
            Assert.Equal(new[] { "A", "L", "R" }, Column(rows, "ConstKey"));
            // The first row is key A, and ValueStr1 holds its display text.
            Assert.Equal("Ажиллаж байгаа", rows[0].GetProperty("ValueStr1").GetString());
            Assert.Equal(new[] { "INS1", "INS2" }, Column(Data(Call("Get_Constants", ("constType", "isContract_InsType"))), "ConstKey"));
            // An empty constType gets the generic refusal.
            Refused(Call("Get_Constants", ("constType", "")), "Хүсэлт алдаатай байна.");
        }
    }
}
