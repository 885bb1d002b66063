/*
 * Tests of the contract and sheet screens, the sheet-list search and the customer lookups, all
 * called through Api and checked against data already on the server. NewContract and NewSheet are
 * requests that save successfully. Each refusal test uses Edit to change one field of a copy, so
 * exactly one rule is broken, and expects that rule's message. The number of a saved record comes
 * back in the first row of the answer and is reused to read or delete the same record. The lookup
 * assertions depend on the exact keys and counts in the server's lookup tables.
 */
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Xunit;
using static Backend.Tests.Api;

namespace Backend.Tests
{
    /// <summary>Jobs 27 to 30: the contract and sheet screens, the sheet list and customers.</summary>
    public class ContractTests
    {
        const string NewContract = @"{""isContract"":{""ContractNo"":"""",""RowStatus"":""I"",""ContractDate"":""2018.12.05"",""CustID"":""6012345"",""AgentID"":""A002"",""EmpCode"":""E001"",""SiteID"":""01"",""CurrencyID"":""MNT"",""ProductID"":""0105"",""BeginDate"":""2018.12.10"",""EndDate"":""2019.12.09"",""Duration"":""12"",""Status"":""H"",""Type"":""1"",""PaymentType"":""1"",""InsType"":""INS1"",""PerPost"":"""",""Descr"":"""",""LastUserName"":"""",""IPAddress"":"""",""MACAddress"":""""},
""isContractItem"":[{""ContractNo"":"""",""ContractItemNo"":"""",""RowStatus"":""I"",""ProductID"":""0105"",""SheetNo"":"""",""SheetDate"":""2018.12.05"",""BeginDate"":""2018.12.10"",""EndDate"":""2019.12.09"",""ActualAmt"":""30000000"",""BasePremiumAmt"":""600000"",""PremiumAmt"":""600000"",""n01"":""1234УБА"",""n02"":""JTDBR32E720012345"",""n03"":""2012""}],
""isContractCoManager"":[{""CoInsurerID"":""BODI"",""CoInsurerName"":""Боди даатгал"",""Percentage"":""60"",""RowStatus"":""I""},{""CoInsurerID"":""MIG"",""CoInsurerName"":""Миг даатгал"",""Percentage"":""40"",""RowStatus"":""I""}]}";

        /// <summary>
        /// Unlike NewContract, isContractItem is a single object rather than an array, RowStatus is
        /// empty and Duration is blank. The item uses product 0307 with property fields n04 and
        /// n05.
        /// </summary>
        const string NewSheet = @"{""isContract"":{""ContractNo"":"""",""RowStatus"":"""",""ContractDate"":""2018.12.03"",""CustID"":""УА90010112"",""AgentID"":""A001"",""EmpCode"":""E001"",""SiteID"":""01"",""CurrencyID"":""MNT"",""BeginDate"":""2018.12.05"",""EndDate"":""2019.12.04"",""Duration"":"""",""Status"":""H"",""Type"":""1"",""PaymentType"":""1"",""InsType"":""INS1"",""PerPost"":"""",""Descr"":"""",""LastUserName"":"""",""IPAddress"":"""",""MACAddress"":""""},
""isContractItem"":{""ContractItemNo"":"""",""ContractNo"":"""",""RowStatus"":"""",""ProductID"":""0307"",""SheetNo"":"""",""ActualAmt"":""150000000"",""BasePremiumAmt"":""300000"",""PremiumAmt"":""300000"",""n04"":""УБ, ЧД, 4-р хороо"",""n05"":""65"",""LastUserName"":"""",""IPAddress"":"""",""MACAddress"":""""}}";

        /// <summary>
        /// The JSON is parsed again on every call, so the constants are never changed. When the
        /// element is an array, the row at index item is edited; when it is an object, it is edited
        /// directly. A null value is written as a JSON null. Nested calls change several fields.
        /// </summary>
        static string Edit(string json, string element, string field, string value, int item = 0)
        {
            JsonNode doc = JsonNode.Parse(json);
            JsonNode target = doc[element] is JsonArray rows ? rows[item] : doc[element];
            target[field] = value;
            return doc.ToJsonString();
        }

        [Fact]
        public void ScreensLoadTheirLookupTables()
        {
            foreach (string screen in new[] { "Contract_Initialize", "Sheet_Initialize" })
            {
                JsonElement tables = Data(Call(screen));
                // Both screens must return the same lookup tables: six products, the three sheet
                // statuses in any order, and the sites in the order 01, 02, 03.
                Assert.Equal(6, tables.GetProperty("Product").GetArrayLength());
                Assert.Equal(new[] { "H", "C", "V" }.OrderBy(k => k), Column(tables.GetProperty("isContractSheet_Status"), "ConstKey").OrderBy(k => k));
                Assert.Equal(new[] { "01", "02", "03" }, Column(tables.GetProperty("ContractSite"), "SiteID"));
            }
            // For product 0307, the contract screen lists properties 04 and 05, while the sheet
            // screen lists only 04.
            Assert.Equal(new[] { "04", "05" }, Column(Data(Call("Contract_GetProductProperty", ("ProductID", "0307"))).GetProperty("ProductProperty"), "PropertyID"));
            Assert.Equal(new[] { "04" }, Column(Data(Call("Sheet_GetProductProperty", ("ProductID", "0307"))).GetProperty("ProductProperty"), "PropertyID"));
            // A ProductID made of a single space counts as missing.
            Refused(Call("Sheet_GetProductProperty", ("ProductID", " ")), "Бүтээгдэхүүн оруулна уу.");
        }

        [Fact]
        public void ValidContractIsSavedWithItsItems()
        {
            // The item's ContractNo is sent as JSON null and the save still succeeds. The new
            // contract number is read from the first row of retData.
            string contractNo = Data(Call("Contract_ModifyContract", ("json", Edit(NewContract, "isContractItem", "ContractNo", null))))[0].GetProperty("ContractNo").GetString();
            JsonElement saved = Data(Call("Contract_GetContract", ("ContractNo", contractNo)));
            Assert.Equal("201812", saved.GetProperty("isContract")[0].GetProperty("PerPost").GetString());
            Assert.Equal(new[] { "JTDBR32E720012345" }, Column(saved.GetProperty("isContractItem"), "n02"));
            Assert.Equal(2, saved.GetProperty("isContractCoManager").GetArrayLength());
            // The existing contract C000001 has two items.
            Assert.Equal(2, Data(Call("Contract_GetContract", ("ContractNo", "C000001"))).GetProperty("isContractItem").GetArrayLength());
        }

        [Fact]
        public void InvalidContractsAnswerTheirValidationMessage()
        {
            // Setting the first co-insurer to 50 makes the shares 50 + 40 = 90 instead of 100. The
            // next calls send an empty n02, raise PremiumAmt to the ActualAmt value, and use an
            // unregistered customer ID; each gets its own message.
            Refused(Call("Contract_ModifyContract", ("json", Edit(NewContract, "isContractCoManager", "Percentage", "50"))), "Хамтран даатгагчийн нийт хувь нь 100% байх ёстой.");
            Refused(Call("Contract_ModifyContract", ("json", Edit(NewContract, "isContractItem", "n02", ""))), "Арлын дугаар баганад мэдээлэл оруулна уу!");
            Refused(Call("Contract_ModifyContract", ("json", Edit(NewContract, "isContractItem", "PremiumAmt", "30000000"))), "Зүйлийн нийт хураамж нь үнэлгээнээс их байж болохгүй.");
            Refused(Call("Contract_ModifyContract", ("json", Edit(NewContract, "isContract", "CustID", "0000000"))), "< 0000000 > дугаартай харилцагч бүртгэлгүй байна");
            // Contract_GetContract refuses the existing S000001, just as Sheet_GetContract refuses
            // C000001 in the sheet test.
            Refused(Call("Contract_GetContract", ("ContractNo", "S000001")), "Баталгаа тул засах боломжгүй.");
        }

        [Fact]
        public void SheetIsSavedFoundAndDeleted()
        {
            // The save returns an array whose first row is the stored sheet. Duration is sent
            // blank and must come back as 12.
            JsonElement saved = Data(Call("Sheet_ModifyContract", ("json", NewSheet)))[0];
            string contractNo = saved.GetProperty("ContractNo").GetString();
            Assert.Equal("12", saved.GetProperty("Duration").GetString());
            JsonElement sheet = Data(Call("Sheet_GetContract", ("ContractNo", contractNo)));
            Assert.Equal("0307", sheet.GetProperty("isContractItem")[0].GetProperty("ProductID").GetString());

            // The delete call takes a JSON object holding ContractNo. Reading that number
            // afterwards must be refused with a message that quotes it.
            Data(Call("Sheet_DeleteContract", ("json", Json(new { ContractNo = contractNo }))));
            Refused(Call("Sheet_GetContract", ("ContractNo", contractNo)), "< " + contractNo + " > дугаартай гэрээ олдсонгүй.");
            Refused(Call("Sheet_GetContract", ("ContractNo", "C000001")), "Гэрээ тул засах боломжгүй.");
        }

        [Fact]
        public void InvalidSheetsAnswerTheirValidationMessage()
        {
            Refused(Call("Sheet_ModifyContract", ("json", Edit(NewSheet, "isContract", "AgentID", ""))), "Төлөөлөгчийн мэдээллийг оруулаагүй байна.");
            Refused(Call("Sheet_ModifyContract", ("json", Edit(NewSheet, "isContractItem", "ActualAmt", "0"))), "Үнэлгээ мэдээлэл буруу байна.");
            // Edit is applied twice so that both dates change and BeginDate falls after EndDate.
            Refused(Call("Sheet_ModifyContract", ("json", Edit(Edit(NewSheet, "isContract", "BeginDate", "2019.12.05"), "isContract", "EndDate", "2019.01.01"))), "Эхлэх огноо дуусах огнооноос их байж болохгүй.");
            Refused(Call("Sheet_ModifyContract", ("json", Edit(NewSheet, "isContract", "AgentID", "A999"))), "Төлөөлөгч / зуучлагч бүртгэлгүй байна!");
            // Changing the product to 0106 makes a sheet number required, and NewSheet sends
            // SheetNo empty.
            Refused(Call("Sheet_ModifyContract", ("json", Edit(NewSheet, "isContractItem", "ProductID", "0106"))), "Баталгааны дугаар оруулаагүй байна.");
        }

        /// <summary>
        /// SheetList_Search takes its filters as a BusinessObject list of FieldName/Value pairs.
        /// Dates are written in the yyyy.MM.dd form used by the server's data.
        /// </summary>
        static JsonElement Search(string begin, string end) => Call("SheetList_Search",
            ("json", Json(new { BusinessObject = new[] { new { FieldName = "BeginDate", Value = begin }, new { FieldName = "EndDate", Value = end } } })));

        [Fact]
        public void SheetListSearchesWithinThreeMonths()
        {
            JsonElement init = Data(Call("SheetList_Initialize"));
            // The query layout must list 14 columns with VisibleIndex 0 through 13, in order.
            Assert.Equal(Enumerable.Range(0, 14).Select(i => i.ToString()), Column(init.GetProperty("smQueryDetail"), "VisibleIndex"));
            Assert.Equal(3, init.GetProperty("isContractSheet_Status").GetArrayLength());
            // Two searches, each spanning at most three months, return the listed sheets in order.
            // A span longer than three months is refused. An empty begin date gets its own
            // message, not the span message.
            Assert.Equal(new[] { "S000003", "S000004", "S000005" }, Column(Data(Search("2018.07.01", "2018.09.30")), "ContractNo"));
            Assert.Equal(new[] { "S000006", "S000007" }, Column(Data(Search("2018.10.01", "2018.12.31")), "ContractNo"));
            Refused(Search("2018.01.31", "2018.05.01"), "3 сараас урт хугацаагаар харах боломжгүй.");
            Refused(Search("", "2018.05.01"), "Эхлэх огноо оруулаагүй байна.");
        }

        [Fact]
        public void CustomersAreFoundSavedAndRelated()
        {
            // A search by name alone, with CustID empty, returns customers 5012345 and 6012345 in
            // that order.
            Assert.Equal(new[] { "5012345", "6012345" }, Column(Data(Call("ContractSheet_GetCustomer", ("CustID", ""), ("Name", "ХХК"))).GetProperty("Customer"), "CustID"));
            // When CustID is also empty, a name made of a single space counts as missing.
            Refused(Call("ContractSheet_GetCustomer", ("CustID", ""), ("Name", " ")), "Даатгуулагчийн код эсвэл нэрийн аль нэгийг оруулна уу.");

            // ModifyCustomer takes the customer under arCustomer. The new customer is then found
            // by its CustID alone, with an empty name.
            Data(Call("ContractSheet_ModifyCustomer", ("json", Json(new { arCustomer = new { CustID = "7012345", Name = "Шинэ Сүлжээ Групп", Phone = "99112233" } }))));
            Assert.Equal("Шинэ Сүлжээ Групп", Data(Call("ContractSheet_GetCustomer", ("CustID", "7012345"), ("Name", ""))).GetProperty("Customer")[0].GetProperty("Name").GetString());
            // Saving the same customer again with an empty Name is refused.
            Refused(Call("ContractSheet_ModifyCustomer", ("json", Json(new { arCustomer = new { CustID = "7012345", Name = "" } }))), "Харилцагчийн нэр мэдээллийг оруулаагүй байна.");

            // Customer 5012345 has two related customers and 6012345 has one. The vehicle lookup
            // by plate expects C000001 as the only contract.
            Assert.Equal(2, Data(Call("ContractSheet_GetRelatedCustomer", ("CustID", "5012345"))).GetProperty("isCustomer").GetArrayLength());
            Assert.Equal(1, Data(Call("ContractSheet_GetRelatedCustomer", ("CustID", "6012345"))).GetProperty("isCustomer").GetArrayLength());
            Assert.Equal(new[] { "C000001" }, Column(Data(Call("ContractSheet_GetRelatedVehicle", ("VehicleID", "1234УБА"))).GetProperty("isVehicle"), "ContractNo"));
            Refused(Call("ContractSheet_GetRelatedVehicle", ("VehicleID", "")), "Тээврийн хэрэгслийн дугаарыг оруулна уу.");
        }
    }
}
