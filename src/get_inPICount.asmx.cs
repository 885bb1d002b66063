/*
 * Exposes ASMX web methods that take credentials or a session token, run one SQL Server stored
 * procedure each, and write the result sets back as JSON strings. Most methods follow the same
 * path: clear the response, check the login, open the class-level connection, build an XML
 * parameter document, fill a DataSet, rename its tables, and splice GetJSONString output into one
 * JSON object. The connection, command and isConnected fields are shared instance state: each
 * method creates a new connection, sets isConnected only after Open succeeds, and the finally
 * block disposes and closes only in that case. When an exception is thrown, most methods write a
 * fixed JSON document with a marker value such as "LoginFailed" or "unSuccess" instead of an error
 * status. ModifyhrEmpAcceptFinger and getPrCalcList use token-based CheckLogin with SendError or
 * SendResult, and getMainMenu returns its JSON rather than writing it.
 */
using Infinity.Shared.C.Globals;
using Infinity.SM.Entity;
using Infinity.SM.S.Admin;
using Shared.Entity;
using Shared.Library;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Net.Mail;
using System.Web.Configuration;
using System.Web.Services;

namespace inPICountService
{
    public partial class get_inPICount : System.Web.Services.WebService
    {
        /* GET */
        [WebMethod(EnableSession = true)]
        [System.Web.Script.Services.ScriptMethod(UseHttpGet = true, ResponseFormat = System.Web.Script.Services.ResponseFormat.Json)]
        public void getIsContractSheetInfo(string pName, string pPassword)
        {
            // A fresh SqlConnection replaces whatever the shared field held, so the finally block
            // always closes the connection from this call, not one left over from an earlier call.
            connection = new SqlConnection(connetionString);
            try
            {
                Context.Response.Clear();
                Context.Response.ContentType = "application/json";
                // Login is checked before the connection is opened, so a failing CheckUserLogin
                // goes straight to the catch block with isConnected still false, and finally does
                // no cleanup.
                CheckUserLogin(pName, pPassword);
                connection.Open();
                // The finally block uses this flag to decide whether command and connection need
                // disposing; it stays false if Open throws.
                isConnected = true;

                // The procedure receives its filter as an XML document of FieldName/Value pairs:
                // Status -1, a date range from 1 January of the current year to today (for example
                // 2024.01.01 to 2024.06.15, formatted yyyy.MM.dd), and a Permission block with a
                // screen ID, the caller's name passed through XmlText, and a fixed company ID.
                String pString = "<NewDataSet>\r\n" +
                                  "                                  <BusinessObject>\r\n" +
                                    "                                    <FieldName>Status</FieldName>\r\n" +
                                    "                                    <Value>-1</Value>\r\n" +
                                  "                                  </BusinessObject>\r\n" +
                                  "                                  <BusinessObject>\r\n" +
                                    "                                    <FieldName>EndDate</FieldName>\r\n" +
                                    "                                    <Value>" + DateTime.Today.ToString("yyyy.MM.dd") + "</Value>\r\n" +
                                  "                                  </BusinessObject>\r\n" +
                                  "                                  <BusinessObject>\r\n" +
                                    "                                    <FieldName>BeginDate</FieldName>\r\n" +
                                    "                                    <Value>" + DateTime.Today.ToString("yyyy.01.01") + "</Value>\r\n" +
                                  "                                  </BusinessObject>\r\n" +
                                "                                <Permission><ScreenID>IS00027</ScreenID><UserID>" + XmlText(pName) + "</UserID><CpnyID>BODI</CpnyID></Permission></NewDataSet>";

                SqlDataAdapter da = new SqlDataAdapter();
                command = connection.CreateCommand();
                // USE switches the batch to the named database before EXEC; the XML travels as the
                // @pString parameter and the two trailing arguments are fixed.
                command.CommandText = "USE [InfinitySystem] EXEC uspis_BRWS_isContractSheet_Service @pString,0,''";
                command.Parameters.AddWithValue("@pString", pString);
                da.SelectCommand = command;
                DataSet ds = new DataSet();
                da.Fill(ds);
                // The procedure must return at least two result sets; indexing Tables[1] throws if
                // it returns fewer, and that exception ends in the catch block. The names given
                // here become the JSON keys that GetJSONString writes.
                ds.Tables[0].TableName = "InsuranceEntity";
                ds.Tables[1].TableName = "ContractStatus";

                // When the main table is empty, the second table is ignored and a JSON object with
                // two empty arrays is written.
                if (ds.Tables[0].Rows.Count != 0)
                {
                    String strJson = GetJSONString(ds.Tables[0]);
                    // This slicing assumes GetJSONString returns an object keyed by the table
                    // name, such as {"InsuranceEntity" : [...]}. Dropping the final character
                    // leaves the object open so the second table can be appended after a comma.
                    strJson = strJson.Substring(0, strJson.Length - 1);
                    String strJson2 = "";
                    // The two branches remove the leading brace from the second table's JSON in
                    // different ways, because the empty-table output needs an extra trailing
                    // character removed before the array is closed.
                    if (ds.Tables[1].Rows.Count > 0)
                    {
                        // Substring(1, Length-1) keeps everything after the opening brace, giving
                        // "ContractStatus" : [...]} with the closing brace still present.
                        // GetJSONString is called twice here, once for the text and once for its
                        // length.
                        strJson2 = GetJSONString(ds.Tables[1]).Substring(1, GetJSONString(ds.Tables[1]).Length - 1);
                    }
                    else
                    {
                        // For an empty table, the first character and the last two characters are
                        // dropped and "]}" is appended, so both branches end in the same ]} shape
                        // before the next step.
                        strJson2 = GetJSONString(ds.Tables[1]).Substring(1, GetJSONString(ds.Tables[1]).Length - 3) + "]}";
                    }
                    // Removing the trailing brace leaves "ContractStatus" : [...], which is then
                    // placed inside the open object from the first table.
                    strJson2 = strJson2.Substring(0, strJson2.Length - 1);
                    // Result shape: {"InsuranceEntity" : [...],"ContractStatus" : [...]}, closed
                    // by the single brace added here.
                    Context.Response.Write(strJson + "," + strJson2 + "}");
                }
                else
                {
                    // The fallback keeps the same two keys as the success path, so clients can
                    // read the same fields in both cases.
                    Context.Response.Write("{\"InsuranceEntity\" : [],\"ContractStatus\" : []}");
                }
            }
            catch (Exception ex)
            {
                // Any exception (login failure, SQL error, a missing result set) produces this
                // fixed single-row document, whose ContractNo field carries "LoginFailed" as the
                // marker a client can test for.
                Context.Response.Write("{\"InsuranceEntity\" : [{\"ActualAmt\" : \"10500000000\",\"PremiumAmt\" : \"4458300.00\",\"PaidAmt\" : \"4458300.0000\",\"DiffAmt\" : \"0.00\",\"ContractNo\" : \"LoginFailed\",\"ContractDate\" : \"2018.05.25\",\"SiteID\" : \"14\",\"AgentName\" : \"Sample Agent\",\"StatusName\" : \"Хуульч хүлээлт\",\"CustName\" : \"SAMPLE CUSTOMER LLC\",\"ContractAmt\" : \"4458300.00\",\"ProductName\" : \"Bodi global  Healthcare эрүүл мэндийн даатгал\",\"ItemCount\" : \"1\",\"ProductID\" : \"2002\"}],\"ContractStatus\" : [{\"Status\" : \"H\",\"StatusName\" : \"Гэрээлж байна\"}]}");
            }
            finally
            {
                // Resetting isConnected before closing means a later call on the same instance
                // does not reuse this call's cleanup state.
                if (isConnected == true)
                {
                    isConnected = false;
                    command.Dispose();
                    connection.Close();
                }
            }
        }

        [WebMethod(EnableSession = true)]
        [System.Web.Script.Services.ScriptMethod(UseHttpGet = true, ResponseFormat = System.Web.Script.Services.ResponseFormat.Json)]
        public void getIsIndemnityInfo(string pName, string pPassword)
        {
            connection = new SqlConnection(connetionString);
            try
            {
                Context.Response.Clear();
                Context.Response.ContentType = "application/json";
                CheckUserLogin(pName, pPassword);
                connection.Open();
                isConnected = true;

                // The filter uses the same FieldName/Value format as the contract query but adds
                // CaseZipCode, StatusPermission and VoidReasonStatus fields, with the same
                // year-to-date range and a different screen ID.
                String pString = "<NewDataSet>\r\n" +
                                  "                                  <BusinessObject>\r\n" +
                                    "                                    <FieldName>CaseZipCode</FieldName>\r\n" +
                                    "                                    <Value>-1</Value>\r\n" +
                                  "                                  </BusinessObject>\r\n" +
                                  "                                  <BusinessObject>\r\n" +
                                    "                                    <FieldName>StatusPermission</FieldName>\r\n" +
                                    "                                    <Value>Y</Value>\r\n" +
                                  "                                  </BusinessObject>\r\n" +
                                  "                                  <BusinessObject>\r\n" +
                                    "                                    <FieldName>VoidReasonStatus</FieldName>\r\n" +
                                    "                                    <Value>-1</Value>\r\n" +
                                  "                                  </BusinessObject>\r\n" +
                                  "                                  <BusinessObject>\r\n" +
                                    "                                    <FieldName>Status</FieldName>\r\n" +
                                    "                                    <Value>-1</Value>\r\n" +
                                  "                                  </BusinessObject>\r\n" +
                                  "                                  <BusinessObject>\r\n" +
                                    "                                    <FieldName>EndDate</FieldName>\r\n" +
                                    "                                    <Value>" + DateTime.Today.ToString("yyyy.MM.dd") + "</Value>\r\n" +
                                  "                                  </BusinessObject>\r\n" +
                                  "                                  <BusinessObject>\r\n" +
                                    "                                    <FieldName>BeginDate</FieldName>\r\n" +
                                    "                                    <Value>" + DateTime.Today.ToString("yyyy.01.01") + "</Value>\r\n" +
                                  "                                  </BusinessObject>\r\n" +
                                "                                <Permission><ScreenID>IS00021</ScreenID><UserID>" + XmlText(pName) + "</UserID><CpnyID>BODI</CpnyID></Permission></NewDataSet>";

                SqlDataAdapter da = new SqlDataAdapter();
                command = connection.CreateCommand();
                // This procedure runs in the InfinityERP database and must return three result
                // sets, which are named below.
                command.CommandText = "USE [InfinityERP] EXEC uspis_SEL_isIndemnityList_Service @pString,0,''";
                command.Parameters.AddWithValue("@pString", pString);
                da.SelectCommand = command;
                DataSet ds = new DataSet();
                da.Fill(ds);
                ds.Tables[0].TableName = "IndemnityEntity";
                ds.Tables[1].TableName = "ContractStatus";
                // A third table is required here; if the procedure returns only two, this line
                // throws and the caller receives the catch-block document.
                ds.Tables[2].TableName = "IndVoidReason";

                if (ds.Tables[0].Rows.Count != 0)
                {
                    String strJson = GetJSONString(ds.Tables[0]);
                    strJson = strJson.Substring(0, strJson.Length - 1);
                    String strJson2 = "";
                    String strJson3 = "";
                    // Each secondary table is trimmed the same way as in getIsContractSheetInfo:
                    // the leading brace is dropped, the empty case is normalised to end in ]}, and
                    // the trailing brace is removed afterwards.
                    if (ds.Tables[1].Rows.Count > 0)
                    {
                        strJson2 = GetJSONString(ds.Tables[1]).Substring(1, GetJSONString(ds.Tables[1]).Length - 1);
                    }
                    else
                    {
                        strJson2 = GetJSONString(ds.Tables[1]).Substring(1, GetJSONString(ds.Tables[1]).Length - 3) + "]}";
                    }
                    if (ds.Tables[2].Rows.Count > 0)
                    {
                        strJson3 = GetJSONString(ds.Tables[2]).Substring(1, GetJSONString(ds.Tables[2]).Length - 1);
                    }
                    else
                    {
                        // Same empty-table normalisation as for ContractStatus, applied to the
                        // void-reason table.
                        strJson3 = GetJSONString(ds.Tables[2]).Substring(1, GetJSONString(ds.Tables[2]).Length - 3) + "]}";
                    }
                    strJson2 = strJson2.Substring(0, strJson2.Length - 1);
                    strJson3 = strJson3.Substring(0, strJson3.Length - 1);
                    // Result shape: {"IndemnityEntity" : [...],"ContractStatus" :
                    // [...],"IndVoidReason" : [...]}.
                    Context.Response.Write(strJson + "," + strJson2 + "," + strJson3 + "}");
                }
                else
                {
                    // The empty fallback lists all three keys so its shape matches the success
                    // path.
                    Context.Response.Write("{\"IndemnityEntity\" : [],\"ContractStatus\" : [],\"IndVoidReason\" : []}");
                }
            }
            catch (Exception ex)
            {
                // On any exception, one fixed indemnity row is written with "LoginFailed" in
                // ContractNo, and the other two arrays are empty.
                Context.Response.Write("{\"IndemnityEntity\" : [{\"IndemnityNo\" : \"03I1800882\",\"IndemRegDate\" : \"2018.01.30\",\"RequiredAmt\" : \"400000.0000\",\"CalculateAmt\" : \"400000.0000\",\"SheetNo\" : \"P0101001126586\",\"SolvedAmt\" : \"0.0000\",\"ContractNo\" : \"LoginFailed\",\"CustomerName\" : \"SAMPLE CLIENT LLC\",\"CaseNo\" : \"201801124\",\"EmpName\" : \"Sample Employee.A\",\"CaseEndSolveDate\" : \"2018.01.30\",\"ProductName\" : \"Гэнэтийн ослын даатгал\",\"CaseDate\" : \"2017.08.15\",\"StatusName\" : \"НТ мэргэжилтэн хянасан\"}],\"ContractStatus\" : [],\"IndVoidReason\" : []}");
            }
            finally
            {
                if (isConnected == true)
                {
                    isConnected = false;
                    command.Dispose();
                    connection.Close();
                }
            }
        }

        [WebMethod(EnableSession = true)]
        [System.Web.Script.Services.ScriptMethod(UseHttpGet = true, ResponseFormat = System.Web.Script.Services.ResponseFormat.Json)]
        public void Update_IndemnityStatus(string pName, string pPassword, string pIndemnityNo, string pStatus, string pReason)
        {
            connection = new SqlConnection(connetionString);
            try
            {
                Context.Response.Clear();
                Context.Response.ContentType = "application/json";
                CheckUserLogin(pName, pPassword);
                connection.Open();
                isConnected = true;

                // Each of the three inputs goes through XmlText and becomes its own
                // FieldName/Value pair. Unlike the query methods, this document has no Permission
                // block.
                String pString = "<NewDataSet>\r\n" +
                                      "                                      <BusinessObject>\r\n" +
                                        "                                        <FieldName>IndemnityNo</FieldName><Value>" + XmlText(pIndemnityNo) + "</Value> </BusinessObject>\r\n" +
                                        "                                        <BusinessObject>\r\n" +
                                        "                                        <FieldName>Status</FieldName><Value>" + XmlText(pStatus) + "</Value> </BusinessObject>\r\n" +
                                        "                                        <BusinessObject>\r\n" +
                                        "                                        <FieldName>Reason</FieldName><Value>" + XmlText(pReason) + "</Value> </BusinessObject>\r\n" +
                                  "                                  </NewDataSet>";

                SqlDataAdapter da = new SqlDataAdapter();
                command = connection.CreateCommand();
                // The update procedure is run through a data adapter, so its first result set is
                // what decides the response below.
                command.CommandText = "USE [InfinityERP] EXEC uspis_isIndemnity_SERVICE_Update @pString,0,''";
                command.Parameters.AddWithValue("@pString", pString);
                da.SelectCommand = command;
                DataSet ds = new DataSet();
                da.Fill(ds);

                // Only the row count of the first result set is checked; none of its rows are
                // serialised into the response.
                if (ds.Tables[0].Rows.Count != 0)
                {
                    // On a non-empty result, a fixed contract-shaped document is written with
                    // ContractNo set to "Success", so callers should read that field rather than
                    // the other values.
                    Context.Response.Write("{\"InsuranceEntity\" : [{\"ActualAmt\" : \"10500000000\",\"PremiumAmt\" : \"4458300.00\",\"PaidAmt\" : \"4458300.0000\",\"DiffAmt\" : \"0.00\",\"ContractNo\" : \"Success\",\"ContractDate\" : \"2018.05.25\",\"SiteID\" : \"14\",\"AgentName\" : \"Sample Agent\",\"StatusName\" : \"Хуульч хүлээлт\",\"CustName\" : \"SAMPLE CUSTOMER LLC\",\"ContractAmt\" : \"4458300.00\",\"ProductName\" : \"Bodi global  Healthcare эрүүл мэндийн даатгал\",\"ItemCount\" : \"1\",\"ProductID\" : \"2002\"}],\"ContractStatus\" : [{\"Status\" : \"H\",\"StatusName\" : \"Гэрээлж байна\"}]}");
                }
                else
                {
                    // An empty result set writes empty InsuranceEntity and ContractStatus arrays,
                    // which a client can tell apart from both the "Success" and the "LoginFailed"
                    // documents.
                    Context.Response.Write("{\"InsuranceEntity\" : [],\"ContractStatus\" : []}");
                }
            }
            catch (Exception ex)
            {
                // Exceptions produce the same fixed document as the success branch, except that
                // ContractNo is "LoginFailed".
                Context.Response.Write("{\"InsuranceEntity\" : [{\"ActualAmt\" : \"10500000000\",\"PremiumAmt\" : \"4458300.00\",\"PaidAmt\" : \"4458300.0000\",\"DiffAmt\" : \"0.00\",\"ContractNo\" : \"LoginFailed\",\"ContractDate\" : \"2018.05.25\",\"SiteID\" : \"14\",\"AgentName\" : \"Sample Agent\",\"StatusName\" : \"Хуульч хүлээлт\",\"CustName\" : \"SAMPLE CUSTOMER LLC\",\"ContractAmt\" : \"4458300.00\",\"ProductName\" : \"Bodi global  Healthcare эрүүл мэндийн даатгал\",\"ItemCount\" : \"1\",\"ProductID\" : \"2002\"}],\"ContractStatus\" : [{\"Status\" : \"H\",\"StatusName\" : \"Гэрээлж байна\"}]}");
            }
            finally
            {
                if (isConnected == true)
                {
                    isConnected = false;
                    command.Dispose();
                    connection.Close();
                }
            }
        }

        [WebMethod(EnableSession = true)]
        [System.Web.Script.Services.ScriptMethod(UseHttpGet = true, ResponseFormat = System.Web.Script.Services.ResponseFormat.Json)]
        public void getIsIndemnityHistory(string pName, string pPassword, string pContractNo, string pSheetNo, string pIndemnityNo)
        {
            connection = new SqlConnection(connetionString);
            try
            {
                Context.Response.Clear();
                Context.Response.ContentType = "application/json";
                CheckUserLogin(pName, pPassword);
                connection.Open();
                isConnected = true;

                // This procedure takes an element-based document with ContractNo, SheetNo and
                // IndemnityNo children, not the FieldName/Value pairs used elsewhere.
                String pString = "<NewDataSet><isContract>" +
                                    "<ContractNo>" + XmlText(pContractNo) + "</ContractNo><SheetNo>" + XmlText(pSheetNo) + "</SheetNo><IndemnityNo>" + XmlText(pIndemnityNo) + "</IndemnityNo>" +
                                   "</isContract></NewDataSet>";
                SqlDataAdapter da = new SqlDataAdapter();
                command = connection.CreateCommand();
                // The history lookup runs against InfinitySystem, while the indemnity list and
                // update run against InfinityERP.
                command.CommandText = "USE [InfinitySystem] EXEC uspis_GET_isContractBase_Service @pString,0,''";
                command.Parameters.AddWithValue("@pString", pString);
                da.SelectCommand = command;
                DataSet ds = new DataSet();
                da.Fill(ds);
                ds.Tables[0].TableName = "ContractHistory";

                if (ds.Tables[0].Rows.Count != 0)
                {
                    // Removing the {"ContractHistory" : [ prefix and then the last two characters
                    // (]}) unwraps the array, so a single result row is written as a bare JSON
                    // object.
                    String strJson = GetJSONString(ds.Tables[0]).Replace("{\"ContractHistory\" : [", "");
                    strJson = strJson.Substring(0, strJson.Length - 2);
                    Context.Response.Write(strJson);
                }
                else
                {
                    // When no history exists, a flat object with zeroed amounts and an empty
                    // reason is written in the same unwrapped shape.
                    Context.Response.Write("{\"ContractAmt\" : \"0\",\"PaidAmt\" : \"0\",\"SolvedAmt\" : \"0\",\"TotalHutaamjAmt\" : \"0\",\"TotalIndemnityCount\" : \"0\",\"TotalIndemnityAmount\" : \"0\",\"TotalReturnAmt\" : \"0\",\"IndemnityReason\" : \"\"}");
                }
            }
            catch (Exception ex)
            {
                // The error document keeps the ContractHistory wrapper and places "LoginFailed" in
                // ContractAmt, so its shape differs from both the success and empty responses.
                Context.Response.Write("{\"ContractHistory\" : [{\"ContractAmt\" : \"LoginFailed\",\"PaidAmt\" : \"0\",\"TotalIndemnityCount\" : \"0\",\"TotalIndemnityAmount\" : \"0\",\"TotalReturnAmt\" : \"0\"}]}");
            }
            finally
            {
                if (isConnected == true)
                {
                    isConnected = false;
                    command.Dispose();
                    connection.Close();
                }
            }
        }

        [WebMethod(EnableSession = true)]
        [System.Web.Script.Services.ScriptMethod(UseHttpGet = true, ResponseFormat = System.Web.Script.Services.ResponseFormat.Json)]
        public void getTsTimeSummaryWorkDay(string pName, string pPassword, string pMonth, string pYear)
        {
            // This method reads its own connection string from configuration instead of using the
            // shared connetionString; a missing entry throws here, outside the try block.
            String pConnectionString = WebConfigurationManager.ConnectionStrings["tsTimeSummaryWorkDay"].ConnectionString;
            connection = new SqlConnection(pConnectionString);
            try
            {
                Context.Response.Clear();
                Context.Response.ContentType = "application/json";
                CheckUserLogin(pName, pPassword);
                // The month can arrive as a three-letter English abbreviation or as 1 to 12; both
                // are mapped to a two-digit string. Any other value leaves pStrMonth empty, and
                // the date parse below then fails into the catch block.
                String pStrMonth = "";
                switch (pMonth)
                {
                    case "Jan":
                        pStrMonth = "01";
                        break;
                    case "Feb":
                        pStrMonth = "02";
                        break;
                    case "Mar":
                        pStrMonth = "03";
                        break;
                    case "Apr":
                        pStrMonth = "04";
                        break;
                    case "May":
                        pStrMonth = "05";
                        break;
                    case "Jun":
                        pStrMonth = "06";
                        break;
                    case "Jul":
                        pStrMonth = "07";
                        break;
                    case "Aug":
                        pStrMonth = "08";
                        break;
                    case "Sep":
                        pStrMonth = "09";
                        break;
                    case "Oct":
                        pStrMonth = "10";
                        break;
                    case "Nov":
                        pStrMonth = "11";
                        break;
                    case "Dec":
                        pStrMonth = "12";
                        break;
                    case "1":
                        pStrMonth = "01";
                        break;
                    case "2":
                        pStrMonth = "02";
                        break;
                    case "3":
                        pStrMonth = "03";
                        break;
                    case "4":
                        pStrMonth = "04";
                        break;
                    case "5":
                        pStrMonth = "05";
                        break;
                    case "6":
                        pStrMonth = "06";
                        break;
                    case "7":
                        pStrMonth = "07";
                        break;
                    case "8":
                        pStrMonth = "08";
                        break;
                    case "9":
                        pStrMonth = "09";
                        break;
                    case "10":
                        pStrMonth = "10";
                        break;
                    case "11":
                        pStrMonth = "11";
                        break;
                    case "12":
                        pStrMonth = "12";
                        break;
                }
                // Example: pYear "2024" and pMonth "Feb" give a begin date of 2024.02.01.
                String pBeginDate = pYear + "." + pStrMonth + "." + "01";
                // The date is parsed with the current culture's DateTime.Parse, so yyyy.MM.dd must
                // be a form that culture accepts.
                DateTime endMonth = DateTime.Parse(pYear + "." + pStrMonth + "." + "01");
                endMonth = endMonth.AddMonths(1);
                // Adding one month and subtracting one day gives the last day of the month. For
                // February 2024 that is 2024.03.01 minus one day, 2024.02.29, so leap years are
                // handled without a table.
                endMonth = endMonth.AddDays(-1);
                String pEndDate = endMonth.ToString("yyyy.MM.dd");

                connection.Open();
                isConnected = true;
                // The date range goes in as FieldName/Value pairs, with a Permission block holding
                // a screen ID, the caller's name through XmlText, and a fixed company ID. The
                // begin date is built from the raw pYear.
                String pString = "<NewDataSet><BusinessObject><FieldName>EndDate</FieldName><Value>" + pEndDate + "</Value></BusinessObject><BusinessObject><FieldName>BeginDate</FieldName><Value>" + pBeginDate + "</Value></BusinessObject><Permission><ScreenID>TS20004</ScreenID><UserID>" + XmlText(pName) + "</UserID><CpnyID>TELRIRIX</CpnyID></Permission></NewDataSet>";
                SqlDataAdapter da = new SqlDataAdapter();
                command = connection.CreateCommand();
                // The procedure must return a summary table and a detail table, named in the next
                // two lines.
                command.CommandText = "USE [InfinitySystem] EXEC uspts_SELECT_tsTimeSummaryWorkDay_MobileService @pString,0,''";
                command.Parameters.AddWithValue("@pString", pString);
                da.SelectCommand = command;
                DataSet ds = new DataSet();
                da.Fill(ds);
                ds.Tables[0].TableName = "TimeSheetSummary1";
                ds.Tables[1].TableName = "TimeSheetDtl1";

                if (ds.Tables[0].Rows.Count != 0)
                {
                    String strJson = GetJSONString(ds.Tables[0]);
                    strJson = strJson.Substring(0, strJson.Length - 1);
                    String strJson2 = "";
                    if (ds.Tables[1].Rows.Count > 0)
                    {
                        // A non-empty detail table is serialised by ConvertDataTabletoString and
                        // given its key by hand, not sliced out of GetJSONString output as the
                        // summary is.
                        strJson2 = "\"TimeSheetDtl1\" : " + ConvertDataTabletoString(ds.Tables[1]);
                    }
                    else
                    {
                        // The empty detail table is reduced to "TimeSheetDtl1" : [ ... ] by
                        // dropping the first character and the last two and appending "]"; no
                        // trailing brace is stripped afterwards, unlike the contract methods.
                        strJson2 = GetJSONString(ds.Tables[1]).Substring(1, GetJSONString(ds.Tables[1]).Length - 3) + "]";
                    }
                    // Result shape: {"TimeSheetSummary1" : [...],"TimeSheetDtl1" : [...]}.
                    Context.Response.Write(strJson + "," + strJson2 + "}");
                }
                else
                {
                    Context.Response.Write("{\"TimeSheetSummary1\" : [],\"TimeSheetDtl1\" : []}");
                }
            }
            catch (Exception ex)
            {
                // The error document puts "LoginFailed" in EmpCode. Its detail key is spelled
                // "TImeSheetDtl1", which differs from the success key, so clients that match keys
                // exactly see different names.
                Context.Response.Write("{\"TimeSheetSummary1\" : [{\"EmpCode\" : \"LoginFailed\",\"EmpName\" : \"Sample Employee.B\",\"AllWorkDay\" : \"6\",\"WorkPercent\" : \"28\",\"TotalWorkMinute\" : \"54\",\"TotalLostMinute\" : \"0:30\"}],\"TImeSheetDtl1\" : [{\"IsSelect\" : \"N\",\"RowRecID\" : \"199903220002047\",\"DepartmentID\" : \"01003\",\"DepartmentName\" : \"TELRIRIX - RECRUITMENT TEAM\",\"EmpCode\" : \"TELRIRIX020\",\"EmpName\" : \"Sample Employee.B\",\"Status\" : \"A\",\"TimeTableID\" : \"01\",\"SheetDate\" : \"2019.03.01 - Баасан\",\"CheckIn\" : \"\",\"CheckOut\" : \"\",\"BCheckIn\" : \"\",\"BCheckOut\" : \"\",\"TotalWorkDuty\" : \"8\",\"TotalWorkMinute\" : \"0:0\",\"TotalLostMinute\" : \"0\",\"Performance\" : \"0.00000000000\",\"StatusConfirm\" : \"Баталгаажсан\"}]}");
            }
            finally
            {
                if (isConnected == true)
                {
                    isConnected = false;
                    command.Dispose();
                    connection.Close();
                }
            }
        }

        [WebMethod(EnableSession = true)]
        [System.Web.Script.Services.ScriptMethod(UseHttpGet = true, ResponseFormat = System.Web.Script.Services.ResponseFormat.Json)]
        public void ModifyhrEmpAcceptFinger(String token, string pName, string pPassword, string pDepartmentID, string pEmpCode, string pSheetDate, string pCheckIn, string pCheckOut, string pReason, string pReasonID, int pOvertime, string pIsfullday, string pIswithwage, string pIsExcused, string pIsCheckIn, string pIsCheckOut, string pIsSendEmail)
        {

            // The four boolean-style inputs become Y/N; only the exact lowercase string "true"
            // gives Y. These lines run before the try block, so a null argument throws here and is
            // not turned into a SendError response.
            String pIsfulldaystr = "N"; String pIswithwagestr = "N"; String pIsCheckInstr = "N"; String pIsCheckOutstr = "N";
            if (pIsfullday.ToString() == "true") { pIsfulldaystr = "Y"; }
            if (pIswithwage.ToString() == "true") { pIswithwagestr = "Y"; }
            if (pIsCheckIn.ToString() == "true") { pIsCheckInstr = "Y"; }
            if (pIsCheckOut.ToString() == "true") { pIsCheckOutstr = "Y"; }
            try
            {
                Context.Response.Clear();
                Context.Response.ContentType = "application/json";
                CGlobalsERP pGlobal;
                // Authentication here uses a session token through CheckLogin rather than
                // CheckUserLogin, and pPassword is not used for it.
                if (this.CheckLogin(token, out pGlobal))
                {
                    // The request is sent as a single Table row. The Y/N flags are inserted
                    // directly, pOvertime is written as its integer text, and the free-text fields
                    // pass through XmlText.
                    string _pString = "<NewDataSet><Table>\r\n" +
                                    "                                    <DepartmentID>" + XmlText(pDepartmentID) + "</DepartmentID><EmpCode>" + XmlText(pEmpCode) + "</EmpCode><SheetDate>" + XmlText(pSheetDate) + "</SheetDate><ReasonID>" + XmlText(pReasonID) + "</ReasonID><Reason>" + XmlText(pReason) + "</Reason>" +
                                    "<CheckIn>" + pIsCheckInstr + "</CheckIn><CheckInTime>" + XmlText(pCheckIn) + "</CheckInTime><CheckOut>" + pIsCheckOutstr + "</CheckOut><CheckOutTime>" + XmlText(pCheckOut) + "</CheckOutTime><Overtime>" + pOvertime + "</Overtime>" +
                                    "<IsFullday>" + pIsfulldaystr + "</IsFullday><IsWithwage>" + pIswithwagestr + "</IsWithwage><IsExcused>" + XmlText(pIsExcused) + "</IsExcused><UserID>" + XmlText(pName) + "</UserID>" +
                                    "<IPAddress>fe80::1dfd:9e7b:d0f6:d11e%11</IPAddress><MACAddress>7A:79:19:08:B9:EC</MACAddress>" +
                                   "</Table></NewDataSet>";

                    // ExecuteStoredProc takes the token, procedure name, a fixed "SM" argument and
                    // the XML, and returns a CResult that carries its own status instead of
                    // opening the shared connection.
                    CResult pResult = this.ExecuteStoredProc(token, "usphr_Modify_hrEmpAcceptFinger_MobileService", "SM", _pString, "");
                    // Any non-OK result is sent back at once and the email step is skipped.
                    if (pResult.retType != CResult.CResultStatus.OK)
                    {
                        this.SendResult(pResult);
                        return;
                    }
                    else
                    {
                        // The result is sent before the email is built, so a later failure in
                        // sendEmail goes to the catch block after the result has already been
                        // written.
                        this.SendResult(pResult);

                        // As with the other flags, only the exact string "true" triggers the
                        // notification email.
                        if (pIsSendEmail.ToString() == "true")
                        {
                            String pIsExcusedstr = "";
                            // pIsExcused chooses the email heading: "O" and "W" each have a fixed
                            // label, and any other value falls back to a third label.
                            if (pIsExcused == "O") { pIsExcusedstr = "Илүү цаг"; } else if (pIsExcused == "W") { pIsExcusedstr = "Чөлөө"; } else { pIsExcusedstr = "Хуруу нөхөх"; }
                            String pEmailstr = "<h2>" + pIsExcusedstr + "</h2>" +
                                                "<table border = 1 cellspacing = 1> <tr> <th>Ажилтны код</th> <th>Ажилтны нэр</th> <th>Хүсэлтийн огноо</th> <th>Хүсэлтийн төрөл</th>";
                            // Overtime requests ("O") get a single overtime column; every other
                            // type gets start and end columns, and the data row below follows the
                            // same choice.
                            if (pIsExcused != "O") { pEmailstr = pEmailstr + "<th>Эхлэх</th> <th>Дуусах</th>"; } else { pEmailstr = pEmailstr + "<th>Илүү цаг</th>"; }
                            pEmailstr = pEmailstr + "<th>Шалтгаан</th> </tr> <tr> <td>" + pEmpCode + "</td> <td>" + pName + "</td> <td>" + pSheetDate + "</td><td>" + pIsExcusedstr + "</td>";
                            // The raw check-in and check-out values, or the overtime integer, are
                            // written into the HTML without XmlText.
                            if (pIsExcused != "O") { pEmailstr = pEmailstr + "<td>" + pCheckIn + "</td> <td>" + pCheckOut + "</td>"; } else { pEmailstr = pEmailstr + "<td>" + pOvertime + "</td>"; }
                            pEmailstr = pEmailstr + "<td>" + pReason + "</td></tr></table>";
                            sendEmail(pEmailstr);
                        }
                        this.SendResult(pResult);
                    }
                }
                else
                {
                    // Error code 101 is returned when the token does not resolve to a login.
                    this.SendError(101, "Дахин нэвтэрнэ үү.");
                    return;
                }
            }
            catch (Exception ex)
            {
                // Unexpected exceptions are reported with int.MaxValue as the code and the
                // exception message as the text.
                this.SendError(int.MaxValue, ex.Message);
            }
        }


        [WebMethod(EnableSession = true)]
        [System.Web.Script.Services.ScriptMethod(UseHttpGet = true, ResponseFormat = System.Web.Script.Services.ResponseFormat.Json)]
        public void CheckOutInFinger(string pName, string pPassword, string pEmpCode)
        {
            connection = new SqlConnection(connetionString);
            try
            {
                Context.Response.Clear();
                Context.Response.ContentType = "application/json";
                CheckUserLogin(pName, pPassword);
                connection.Open();
                isConnected = true;

                // The only input is the employee code, wrapped in a Table element.
                String pString = "<NewDataSet><Table>\r\n" +
                                    "                                    <EmpCode>" + XmlText(pEmpCode) + "</EmpCode></Table></NewDataSet>";

                SqlDataAdapter da = new SqlDataAdapter();
                command = connection.CreateCommand();
                command.CommandText = "USE [InfinitySystem] EXEC usphr_AcceptFinger_CheckInOut_MobileService @pString,0,''";
                command.Parameters.AddWithValue("@pString", pString);
                da.SelectCommand = command;
                DataSet ds = new DataSet();
                da.Fill(ds);
                ds.Tables[0].TableName = "CheckTime";

                if (ds.Tables[0].Rows.Count != 0)
                {
                    // As in the history method, the table wrapper and the final ]} are removed, so
                    // one row comes back as a bare object.
                    String strJson = GetJSONString(ds.Tables[0]).Replace("{\"CheckTime\" : [", "");
                    strJson = strJson.Substring(0, strJson.Length - 2);
                    Context.Response.Write(strJson);
                }
                else
                {
                    // Both the empty result and the exception path write the same fixed object
                    // with SheetDate "unSuccess", so a client cannot tell them apart.
                    Context.Response.Write("{\"SheetDate\" : \"unSuccess\",\"CheckIn\" : \"11h 19m\",\"CheckOut\" : \"11h 44m\"}");
                }
            }
            catch (Exception ex)
            {
                Context.Response.Write("{\"SheetDate\" : \"unSuccess\",\"CheckIn\" : \"11h 19m\",\"CheckOut\" : \"11h 44m\"}");
            }
            finally
            {
                if (isConnected == true)
                {
                    isConnected = false;
                    command.Dispose();
                    connection.Close();
                }
            }
        }

        [WebMethod(EnableSession = true)]
        [System.Web.Script.Services.ScriptMethod(UseHttpGet = true, ResponseFormat = System.Web.Script.Services.ResponseFormat.Json)]
        public void getPrCalcList(string token, string pDepartmentID, string pPropertyID, string pEmpCode, string pMonth, string pYear)
        {
            connection = new SqlConnection(connetionString);
            try
            {
                Context.Response.Clear();
                Context.Response.ContentType = "application/json";
                CGlobalsERP wGlobalsERP;
                // A bad token returns error 101 before the connection is opened; isConnected stays
                // false, so finally skips cleanup.
                if (!CheckLogin(token, out wGlobalsERP))
                {
                    SendError(101, "Дахин нэвтэрнэ үү.");
                    return;
                }
                String pStrMonth = "";
                // Only three-letter English month names are mapped here; numeric months leave
                // pStrMonth empty, and SheetMonth is sent empty.
                switch (pMonth)
                {
                    case "Jan":
                        pStrMonth = "01";
                        break;
                    case "Feb":
                        pStrMonth = "02";
                        break;
                    case "Mar":
                        pStrMonth = "03";
                        break;
                    case "Apr":
                        pStrMonth = "04";
                        break;
                    case "May":
                        pStrMonth = "05";
                        break;
                    case "Jun":
                        pStrMonth = "06";
                        break;
                    case "Jul":
                        pStrMonth = "07";
                        break;
                    case "Aug":
                        pStrMonth = "08";
                        break;
                    case "Sep":
                        pStrMonth = "09";
                        break;
                    case "Oct":
                        pStrMonth = "10";
                        break;
                    case "Nov":
                        pStrMonth = "11";
                        break;
                    case "Dec":
                        pStrMonth = "12";
                        break;
                }

                connection.Open();
                isConnected = true;
                // The user ID comes from the logged-in session object, not from a request
                // parameter. CustomizePropertyID and the company ID are fixed values.
                String pString = "<NewDataSet><BusinessObject><DepartmentID>" + XmlText(pDepartmentID) + "</DepartmentID><CustomizePropertyID>01102</CustomizePropertyID><EmpCode>" + XmlText(pEmpCode) + "</EmpCode><SheetYear>" + XmlText(pYear) + "</SheetYear><SheetMonth>" + pStrMonth + "</SheetMonth></BusinessObject><Permission><UserID>" + XmlText(wGlobalsERP.UserID) + "</UserID><CpnyID>TELRIRIX</CpnyID></Permission></NewDataSet>";
                SqlDataAdapter da = new SqlDataAdapter();
                command = connection.CreateCommand();
                command.CommandText = "USE [InfinitySystem] EXEC PR_GET_CalcList_MobileService @pString,0,''";
                command.Parameters.AddWithValue("@pString", pString);
                da.SelectCommand = command;
                DataSet ds = new DataSet();
                da.Fill(ds);
                ds.Tables[0].TableName = "EmpPayroll";
                ds.Tables[1].TableName = "PayrollDesc";
                // Payroll turns the single wide payroll row into one row per field, using the
                // description table to choose fields, labels and order. ViewOrder is typed as
                // decimal, so string values assigned to it are converted and a non-numeric value
                // throws.
                DataTable Payroll = new DataTable();
                Payroll.Columns.AddRange(new DataColumn[] { new DataColumn("FieldName"), new DataColumn("Descr"), new DataColumn("ViewOrder", typeof(decimal)), new DataColumn("CurValue"), new DataColumn("FormulaDisplay") });
                Payroll.TableName = "Payroll";
                Payroll.AcceptChanges();
                // Each description row names a column of the payroll result. For example, a
                // FieldName of "BaseSalary" reads Tables[0].Rows[0]["BaseSalary"] into CurValue.
                foreach (DataRow dr in ds.Tables[1].Rows)
                {
                    DataRow dr1 = Payroll.NewRow();
                    dr1["FieldName"] = dr["FieldName"].ToString();
                    dr1["Descr"] = dr["Descr"].ToString();
                    dr1["ViewOrder"] = dr["ViewOrder"].ToString();
                    dr1["FormulaDisplay"] = dr["FormulaDisplay"].ToString();
                    // This reads only the first payroll row. An empty payroll table or a FieldName
                    // with no matching column throws, and the catch-block document is written
                    // instead. Double quotes are removed from the value, presumably to keep them
                    // out of the JSON text.
                    dr1["CurValue"] = ds.Tables[0].Rows[0][dr["FieldName"].ToString()].ToString().Replace("\"", "");
                    Payroll.Rows.Add(dr1);
                    // Accepting changes after each add leaves every row in the Unchanged state;
                    // the JSON output does not depend on this.
                    Payroll.AcceptChanges();
                }

                // The row count follows the description table, so a payroll with no description
                // rows writes an empty Payroll array.
                if (Payroll.Rows.Count != 0)
                {
                    String strJson = GetJSONString(Payroll);
                    Context.Response.Write(strJson);
                }
                else
                {
                    Context.Response.Write("{\"Payroll\" : []}");
                }
            }
            catch (Exception ex)
            {
                // The failure document is a single Payroll row with FieldName set to "Failed".
                Context.Response.Write("{\"Payroll\" : [{\"FieldName\" : \"Failed\",\"Descr\" : \"Нийт сард ажилласан хоног\",\"ViewOrder\" : \"2\",\"CurValue\" : \"0.00\"}]}");
            }
            finally
            {
                if (isConnected == true)
                {
                    isConnected = false;
                    command.Dispose();
                    connection.Close();
                }
            }
        }

        [WebMethod(EnableSession = true)]
        [System.Web.Script.Services.ScriptMethod(UseHttpGet = true, ResponseFormat = System.Web.Script.Services.ResponseFormat.Json)]
        public string getMainMenu()
        {
            // getMainMenu takes no credentials and uses its own configured connection string; it
            // returns its JSON as the method result instead of writing to the response.
            String pConnectionString = WebConfigurationManager.ConnectionStrings["MainMenu"].ConnectionString;
            connection = new SqlConnection(pConnectionString);
            try
            {
                connection.Open();
                isConnected = true;
                // The XML holds fixed contract, sheet and indemnity numbers, so every call sends
                // the same input.
                String pString = "<NewDataSet><isContract><ContractNo>231</ContractNo><SheetNo>21</SheetNo><IndemnityNo>12</IndemnityNo>" +
                                   "</isContract></NewDataSet>";
                SqlDataAdapter da = new SqlDataAdapter();
                command = connection.CreateCommand();
                // This XML is embedded in the SQL text as an N'...' literal instead of being
                // passed as a parameter.
                command.CommandText = "USE [InfinityERP] EXEC uspin_SEL_MainMenu N'" + pString + "',0,''";
                da.SelectCommand = command;
                DataSet ds = new DataSet();
                da.Fill(ds);
                ds.Tables[0].TableName = "MainMenu";

                if (ds.Tables[0].Rows.Count != 0)
                {
                    // Removing the {"MainMenu" : prefix and then the final brace leaves just the
                    // JSON array of menu rows.
                    String strJson = GetJSONString(ds.Tables[0]).Replace("{\"MainMenu\" : ", "");
                    strJson = strJson.Substring(0, strJson.Length - 1);
                    return strJson;
                }
                else
                {
                    // The empty result and the exception path both return the same one-element
                    // array with Status "unSuccess".
                    return "[{\"Status\" : \"unSuccess\"}]";
                }
            }
            catch (Exception ex)
            {
                return "[{\"Status\" : \"unSuccess\"}]";
            }
            finally
            {
                // The finally block runs after the return value has been computed, so the
                // connection is closed before the caller receives the string.
                if (isConnected == true)
                {
                    isConnected = false;
                    command.Dispose();
                    connection.Close();
                }
            }
        }
    }
}
