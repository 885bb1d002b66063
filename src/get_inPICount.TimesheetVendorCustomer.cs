/*
 * Serves JSON-over-GET endpoints for a monthly timesheet summary, vendor dashboard,
 * inventory-balance and tariff-payment reports, purchase-return lookup, fingerprint-exception
 * requests with their approve and deny actions, and customer and vehicle lookups for contract
 * sheets. Each endpoint packs its query-string arguments, and usually the session's UserID, into a
 * NewDataSet XML string and passes it to a stored procedure. Some go through the shared
 * ExecuteQuery and ExecuteStoredProc helpers; others run the procedure directly through the
 * instance fields connection and command. Most endpoints first call CheckLogin with the token and
 * reply with error 101 when it fails. Methods that open connection themselves set isConnected, so
 * their finally block disposes command, closes the connection and resets the flag.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using Infinity.Shared.C.Globals;
using Shared.Library;
using Newtonsoft.Json;
using System.Xml.Linq;
using System.Web.SessionState;

namespace inPICountService
{
    public partial class get_inPICount : System.Web.Services.WebService
    {
        /// <summary>
        /// Returns a monthly time summary for the logged-in user. It uses the explicit
        /// BeginDate–EndDate range, or the calendar month given by pYear and pMonth when both
        /// bounds are empty. pName and pPassword are accepted but not read here.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [System.Web.Script.Services.ScriptMethod(UseHttpGet = true, ResponseFormat = System.Web.Script.Services.ResponseFormat.Json)]
        public void getTsTimeSummaryMonth(string token, string pName, string pPassword, string pMonth, string pYear, string EndDate, string BeginDate)
        {
            // A new connection object goes into the shared field on each call; this method does
            // not open it itself.
            this.connection = new SqlConnection(connetionString);

            try
            {
                CGlobalsERP wGlobalsERP;
                // CheckLogin fills wGlobalsERP on success, and its UserID is what scopes the
                // query, so nothing below runs without it.
                if (CheckLogin(token, out wGlobalsERP))
                {
                    // The response is cleared and typed as JSON only on the success path; the
                    // login-failure branch goes to SendError without these two steps.
                    Context.Response.Clear();
                    Context.Response.ContentType = "application/json";
                    string month = "";
                    // Maps "1" to "12" to a two-digit month so the composed date reads yyyy.MM.dd.
                    // Any other text, including an already padded "01", leaves month empty, and
                    // the composed date then has no month between its dots.
                    switch (pMonth)
                    {
                        case "1":
                            month = "01";
                            break;
                        case "2":
                            month = "02";
                            break;
                        case "3":
                            month = "03";
                            break;
                        case "4":
                            month = "04";
                            break;
                        case "5":
                            month = "05";
                            break;
                        case "6":
                            month = "06";
                            break;
                        case "7":
                            month = "07";
                            break;
                        case "8":
                            month = "08";
                            break;
                        case "9":
                            month = "09";
                            break;
                        case "10":
                            month = "10";
                            break;
                        case "11":
                            month = "11";
                            break;
                        case "12":
                            month = "12";
                            break;

                    }
                    // The default month range applies only when both bounds are empty. If just one
                    // is supplied, both are passed through unchanged, so the empty one reaches the
                    // procedure as an empty value. A null bound throws here and ends in the catch
                    // below.
                    if (EndDate.ToString() == "" && BeginDate.ToString() == "")
                    {

                        BeginDate = pYear + "." + month + ".01";
                        // The last day is found by parsing the first of the month, stepping one
                        // month forward and one day back. pMonth "4" gives BeginDate pYear.04.01
                        // and EndDate pYear.04.30; pMonth "2" gives day 29 in a leap year and 28
                        // otherwise. The "." in the output format is a literal, so the shape does
                        // not depend on culture.
                        DateTime lastDay = DateTime.Parse(pYear + "." + month + ".01");
                        lastDay = lastDay.AddMonths(1);
                        lastDay = lastDay.AddDays(-1);
                        EndDate = lastDay.ToString("yyyy.MM.dd");
                    }

                    // Each filter is a FieldName/Value pair inside BusinessObject. The Permission
                    // block carries a fixed screen ID, the session UserID and a fixed company ID,
                    // and each inserted value is wrapped by XmlText.
                    string data = "<NewDataSet><BusinessObject><FieldName>EndDate</FieldName><Value>" + XmlText(EndDate) + "</Value></BusinessObject>" +
                        "<BusinessObject><FieldName>BeginDate</FieldName><Value>" + XmlText(BeginDate) + "</Value></BusinessObject>" +
                         "<Permission><ScreenID>TS20004</ScreenID><UserID>" + XmlText(wGlobalsERP.UserID) + "</UserID><CpnyID>SCC</CpnyID></Permission></NewDataSet>";

                    // The token, procedure name, "SM" code and this XML go to the shared helper.
                    // The returned CResult is forwarded to SendResult whether or not it reports
                    // success.
                    CResult wResult = ExecuteStoredProc(token, "uspts_GET_tsTimeSummaryMonth_MobileService", "SM", data, "");

                    if (wResult.retType != ResultType.Success)
                    {
                        SendResult(wResult);
                        return;
                    }

                    SendResult(wResult);
                    return;
                }
                else
                {
                    // Code 101 with a fixed message is the login-failure reply used by every
                    // endpoint here that checks the token.
                    SendError(101, "Дахин нэвтэрнэ үү.");
                }
            }

            catch (Exception ex)
            {
                // Any exception, such as a failed date parse or a null argument, is reported with
                // int.MaxValue as the code and the exception message as text.
                SendError(int.MaxValue, ex.Message);
            }
        }

        /// <summary>
        /// Returns the same summary as getTsTimeSummaryMonth, but always for the whole month given
        /// by pYear and pMonth. It calls the procedure with the _RTM suffix and offers no range
        /// override.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [System.Web.Script.Services.ScriptMethod(UseHttpGet = true, ResponseFormat = System.Web.Script.Services.ResponseFormat.Json)]
        public void getTsTimeSummaryMonth_RTM(string token, string pName, string pPassword, string pMonth, string pYear)
        {

            this.connection = new SqlConnection(connetionString);

            try
            {
                CGlobalsERP wGlobalsERP;
                if (CheckLogin(token, out wGlobalsERP))
                {
                    Context.Response.Clear();
                    Context.Response.ContentType = "application/json";

                    string month = "";
                    // Uses the same month mapping as getTsTimeSummaryMonth, so an unmapped pMonth
                    // leaves month empty.
                    switch (pMonth)
                    {
                        case "1":
                            month = "01";
                            break;
                        case "2":
                            month = "02";
                            break;
                        case "3":
                            month = "03";
                            break;
                        case "4":
                            month = "04";
                            break;
                        case "5":
                            month = "05";
                            break;
                        case "6":
                            month = "06";
                            break;
                        case "7":
                            month = "07";
                            break;
                        case "8":
                            month = "08";
                            break;
                        case "9":
                            month = "09";
                            break;
                        case "10":
                            month = "10";
                            break;
                        case "11":
                            month = "11";
                            break;
                        case "12":
                            month = "12";
                            break;

                    }
                    // beginDate is the first of the month and endDate the last, found as above:
                    // one month forward, then one day back.
                    string beginDate = pYear + "." + month + ".01";
                    string endDate;
                    DateTime lastDay = DateTime.Parse(pYear + "." + month + ".01");
                    lastDay = lastDay.AddMonths(1);
                    lastDay = lastDay.AddDays(-1);
                    endDate = lastDay.ToString("yyyy.MM.dd");


                    // The payload layout matches getTsTimeSummaryMonth, so both procedures read
                    // the same EndDate, BeginDate and Permission fields.
                    string data = "<NewDataSet><BusinessObject><FieldName>EndDate</FieldName><Value>" + endDate + "</Value></BusinessObject>" +
                        "<BusinessObject><FieldName>BeginDate</FieldName><Value>" + beginDate + "</Value></BusinessObject>" +
                         "<Permission><ScreenID>TS20004</ScreenID><UserID>" + XmlText(wGlobalsERP.UserID) + "</UserID><CpnyID>SCC</CpnyID></Permission></NewDataSet>";

                    CResult wResult = ExecuteStoredProc(token, "uspts_GET_tsTimeSummaryMonth_MobileService_RTM", "SM", data, "");

                    if (wResult.retType != ResultType.Success)
                    {
                        SendResult(wResult);
                        return;
                    }

                    SendResult(wResult);
                    return;
                }
                else
                {
                    SendError(101, "Дахин нэвтэрнэ үү.");
                }

            }
            catch (Exception ex)
            {
                SendError(int.MaxValue, ex.Message);
            }

        }

        /// <summary>
        /// Builds the vendor dashboard by running the procedure directly on the shared connection.
        /// It then hand-assembles a JSON object with four keys, table1 to table4, one per result
        /// set.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [System.Web.Script.Services.ScriptMethod(UseHttpGet = true, ResponseFormat = System.Web.Script.Services.ResponseFormat.Json)]
        public void getDashboard(string token, string pName, string pVendID, string pBDate, string pEDate)
        {
            this.connection = new SqlConnection(connetionString);

            try
            {
                // Unlike the summary methods, the response is cleared and typed before the login
                // check, so the login-failure reply is also sent as JSON content.
                Context.Response.Clear();
                Context.Response.ContentType = "application/json";
                CGlobalsERP wGlobalsERP;
                if (!CheckLogin(token, out wGlobalsERP))
                {
                    SendError(101, "Дахин нэвтэрнэ үү.");
                    return;
                }

                // isConnected is set right after Open succeeds. If Open throws, the flag stays
                // false and the finally block leaves command and connection alone; this matters
                // because command is only assigned further down.
                connection.Open();
                isConnected = true;
                string data = "<NewDataSet><BusinessObject><UserID>" + XmlText(wGlobalsERP.UserID) + "</UserID><VendID>" + XmlText(pVendID) + "</VendID><BeginDate>" + XmlText(pBDate) + "</BeginDate><EndDate>" + XmlText(pEDate) + "</EndDate></BusinessObject></NewDataSet>";


                SqlDataAdapter da = new SqlDataAdapter();
                this.command = this.connection.CreateCommand();
                // USE switches the session to the named database before EXEC. The procedure
                // receives the XML as its first argument and the literals 0 and '' as the other
                // two, the pattern every direct call in this file follows.
                this.command.CommandText = "USE [InfinityERP] EXEC uspws_SEL_Dashboard_WebService @pData,0,''";
                // Size -1 declares NVARCHAR(MAX), so the XML payload is not cut at a fixed length.
                this.command.Parameters.Add("@pData", SqlDbType.NVarChar, -1).Value = data;
                da.SelectCommand = this.command;
                DataSet ds = new DataSet();
                // Fill loads the procedure's result sets in order as Tables[0], Tables[1] and so
                // on. The four renames below need at least four; fewer raise
                // IndexOutOfRangeException, which the catch turns into the error text.
                da.Fill(ds);
                ds.Tables[0].TableName = "table1";
                ds.Tables[1].TableName = "table2";
                ds.Tables[2].TableName = "table3";
                ds.Tables[3].TableName = "table4";
                string t1 = "";
                string t2 = "";
                string t3 = "";
                string t4 = "";
                // Only the first result set decides the outcome. When it has no rows, the other
                // three are not serialized and the fixed error text is written instead.
                if (ds.Tables[0].Rows.Count != 0)
                {
                    t1 = ConvertDataTabletoString(ds.Tables[0]);
                    t2 = ConvertDataTabletoString(ds.Tables[1]);
                    t3 = ConvertDataTabletoString(ds.Tables[2]);
                    t4 = ConvertDataTabletoString(ds.Tables[3]);

                    // The keys are fixed, and each value is the string ConvertDataTabletoString
                    // returned, inserted unquoted between them.
                    Context.Response.Write("{ \"table1\":" + t1 + " , \"table2\":" + t2 + " , \"table3\":" + t3 + ", \"table4\":" + t4 + "}");


                }
                else
                {
                    // The literal {Error} is written under the JSON content type; the HTTP status
                    // is not changed here.
                    Context.Response.Write("{Error}");
                }

                return;
            }
            catch (Exception ex)
            {
                // Any failure after the login check, such as a missing result set or a database
                // error, produces the same {Error} text as an empty result, and the exception
                // detail is not returned.
                Context.Response.Write("{Error}"); return;
            }
            finally
            {
                // Checking the flag keeps the early login-failure return, which happens before
                // Open, from disposing a command this call never created. Resetting it leaves the
                // shared field state ready for the next call.
                if (isConnected == true)
                {
                    isConnected = false;
                    this.command.Dispose();
                    this.connection.Close();
                }
            }
        }


        /// <summary>
        /// Returns inventory balances for a vendor and date range through the shared ExecuteQuery
        /// helper and expects five result sets.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [System.Web.Script.Services.ScriptMethod(UseHttpGet = true, ResponseFormat = System.Web.Script.Services.ResponseFormat.Json)]
        public void getInvtBalance(string token, string pName, string pVendID, string pBDate, string pEDate)
        {
            this.connection = new SqlConnection(connetionString);

            try
            {
                Context.Response.Clear();
                Context.Response.ContentType = "application/json";
                CGlobalsERP wGlobalsERP;
                if (CheckLogin(token, out wGlobalsERP))
                {
                    string data = "<NewDataSet><BusinessObject><UserID>" + XmlText(wGlobalsERP.UserID) + "</UserID>" +
                        "<VendID>" + XmlText(pVendID) + "</VendID>" +
                        "<BeginDate>" + XmlText(pBDate) + "</BeginDate>" +
                        "<EndDate>" + XmlText(pEDate) + "</EndDate></BusinessObject></NewDataSet>";

                    // ExecuteQuery takes the same token, procedure, code and XML arguments as
                    // ExecuteStoredProc; here its retData is read back as a DataSet.
                    CResult wResult = ExecuteQuery(token, "uspws_SEL_InvtBalance_WebService", "IN", data, "");

                    if (wResult.retType != ResultType.Success)
                    {
                        SendResult(wResult);
                        return;
                    }

                    // The tables are renamed in place before SendData. A DataSet with fewer than
                    // five tables, or a retData that is not a DataSet (null from the as cast),
                    // throws here and is reported through the catch with int.MaxValue.
                    DataSet ds = wResult.retData as DataSet;
                    ds.Tables[0].TableName = "table1";
                    ds.Tables[1].TableName = "table2";
                    ds.Tables[2].TableName = "table3";
                    ds.Tables[3].TableName = "table4";
                    ds.Tables[4].TableName = "table5";
                    SendData(ds);

                    return;
                }
                else
                {
                    SendError(101, "Дахин нэвтэрнэ үү.");
                }

            }
            catch (Exception ex)
            {
                SendError(int.MaxValue, ex.Message);
            }
        }

        /// <summary>
        /// Looks up a single purchase return by number on the shared connection and writes it under
        /// the key table1.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [System.Web.Script.Services.ScriptMethod(UseHttpGet = true, ResponseFormat = System.Web.Script.Services.ResponseFormat.Json)]
        public void getWsPurchaseReturn(string token, string pName, string pPReturnNo)
        {
            this.connection = new SqlConnection(connetionString);

            try
            {
                Context.Response.Clear();
                Context.Response.ContentType = "application/json";
                CGlobalsERP wGlobalsERP;
                if (!CheckLogin(token, out wGlobalsERP))
                {
                    SendError(101, "Дахин нэвтэрнэ үү.");
                    return;
                }

                connection.Open();
                isConnected = true;
                // The payload carries only the session UserID and the requested PReturnNo.
                string data = "<NewDataSet><BusinessObject><UserID>" + XmlText(wGlobalsERP.UserID) + "</UserID><PReturnNo>" + XmlText(pPReturnNo) + "</PReturnNo></BusinessObject></NewDataSet>";


                SqlDataAdapter da = new SqlDataAdapter();
                this.command = this.connection.CreateCommand();
                this.command.CommandText = "USE [InfinityERP] EXEC uspws_SEL_wsPurchaseReturn_WebService @pData,0,''";
                this.command.Parameters.Add("@pData", SqlDbType.NVarChar, -1).Value = data;
                da.SelectCommand = this.command;
                DataSet ds = new DataSet();
                da.Fill(ds);
                ds.Tables[0].TableName = "table1";

                string t1 = "";

                // An empty first table and any exception both produce [], while a found return
                // gives an object with table1, so callers receive one of two different JSON
                // shapes.
                if (ds.Tables[0].Rows.Count != 0)
                {
                    t1 = ConvertDataTabletoString(ds.Tables[0]);

                    Context.Response.Write("{ \"table1\":" + t1 + "}");

                }
                else
                {
                    Context.Response.Write("[]");
                }

                return;
            }
            catch (Exception ex)
            {
                Context.Response.Write("[]"); return;
            }
            finally
            {
                if (isConnected == true)
                {
                    isConnected = false;
                    this.command.Dispose();
                    this.connection.Close();
                }
            }
        }


        /// <summary>
        /// Fetches the items of one tariff payment by number, using the same direct-call and
        /// response pattern as getWsPurchaseReturn.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [System.Web.Script.Services.ScriptMethod(UseHttpGet = true, ResponseFormat = System.Web.Script.Services.ResponseFormat.Json)]
        public void getCmTarifPaymentItem(string token, string pName, string pTarifPaymentNo)
        {
            this.connection = new SqlConnection(connetionString);

            try
            {
                Context.Response.Clear();
                Context.Response.ContentType = "application/json";
                CGlobalsERP wGlobalsERP;
                if (!CheckLogin(token, out wGlobalsERP))
                {
                    SendError(101, "Дахин нэвтэрнэ үү.");
                    return;
                }

                connection.Open();
                isConnected = true;
                // The TarifPaymentNo element and the procedure name are the only differences from
                // the purchase-return lookup.
                string data = "<NewDataSet><BusinessObject><UserID>" + XmlText(wGlobalsERP.UserID) + "</UserID><TarifPaymentNo>" + XmlText(pTarifPaymentNo) + "</TarifPaymentNo></BusinessObject></NewDataSet>";


                SqlDataAdapter da = new SqlDataAdapter();
                this.command = this.connection.CreateCommand();
                this.command.CommandText = "USE [InfinityERP] EXEC uspws_SEL_cmTarifPaymentItem_WebService @pData,0,''";
                this.command.Parameters.Add("@pData", SqlDbType.NVarChar, -1).Value = data;
                da.SelectCommand = this.command;
                DataSet ds = new DataSet();
                da.Fill(ds);
                ds.Tables[0].TableName = "table1";

                string t1 = "";

                // Here too, an empty result and a failure both yield [].
                if (ds.Tables[0].Rows.Count != 0)
                {
                    t1 = ConvertDataTabletoString(ds.Tables[0]);

                    Context.Response.Write("{ \"table1\":" + t1 + "}");

                }
                else
                {
                    Context.Response.Write("[]");
                }

                return;
            }
            catch (Exception ex)
            {
                Context.Response.Write("[]"); return;
            }
            finally
            {
                if (isConnected == true)
                {
                    isConnected = false;
                    this.command.Dispose();
                    this.connection.Close();
                }
            }
        }

        /// <summary>
        /// Lists tariff payments for a vendor and date range and writes four result sets as table1
        /// to table4.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [System.Web.Script.Services.ScriptMethod(UseHttpGet = true, ResponseFormat = System.Web.Script.Services.ResponseFormat.Json)]
        public void getTarifPayment(string token, string pName, string pVendID, string pBDate, string pEDate)
        {
            this.connection = new SqlConnection(connetionString);

            try
            {
                Context.Response.Clear();
                Context.Response.ContentType = "application/json";
                CGlobalsERP wGlobalsERP;
                if (!CheckLogin(token, out wGlobalsERP))
                {
                    SendError(101, "Дахин нэвтэрнэ үү.");
                    return;
                }
                connection.Open();
                isConnected = true;
                string data = "<NewDataSet><BusinessObject><UserID>" + XmlText(wGlobalsERP.UserID) + "</UserID><VendID>" + XmlText(pVendID) + "</VendID><BeginDate>" + XmlText(pBDate) + "</BeginDate><EndDate>" + XmlText(pEDate) + "</EndDate></BusinessObject></NewDataSet>";


                SqlDataAdapter da = new SqlDataAdapter();
                this.command = this.connection.CreateCommand();
                this.command.CommandText = "USE [InfinityERP] EXEC uspws_SEL_cmTarifPayment_WebService @pData,0,''";
                this.command.Parameters.Add("@pData", SqlDbType.NVarChar, -1).Value = data;
                da.SelectCommand = this.command;
                DataSet ds = new DataSet();
                da.Fill(ds);
                // These renames index four result sets before any check, so a short DataSet throws
                // here and the catch writes [].
                ds.Tables[0].TableName = "table1";
                ds.Tables[1].TableName = "table2";
                ds.Tables[2].TableName = "table3";
                ds.Tables[3].TableName = "table4";
                string t1 = "";
                string t2 = "";
                string t3 = "";
                string t4 = "";
                // This test counts tables, not rows, unlike getDashboard. Once four tables are
                // present, empty ones are still serialized and the four-key object is written.
                if (ds.Tables.Count != 0)
                {
                    t1 = ConvertDataTabletoString(ds.Tables[0]);
                    t2 = ConvertDataTabletoString(ds.Tables[1]);
                    t3 = ConvertDataTabletoString(ds.Tables[2]);
                    t4 = ConvertDataTabletoString(ds.Tables[3]);
                    Context.Response.Write("{ \"table1\":" + t1 + " , \"table2\":" + t2 + " , \"table3\":" + t3 + ", \"table4\":" + t4 + " }");


                }
                else
                {
                    Context.Response.Write("[]");
                }


                return;
            }
            catch (Exception ex)
            {
                Context.Response.Write("[]"); return;
            }
            finally
            {
                if (isConnected == true)
                {
                    isConnected = false;
                    this.command.Dispose();
                    this.connection.Close();
                }
            }
        }


        /// <summary>
        /// Returns balances for one inventory item within a vendor and date range as two result
        /// sets, table1 and table2.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [System.Web.Script.Services.ScriptMethod(UseHttpGet = true, ResponseFormat = System.Web.Script.Services.ResponseFormat.Json)]
        public void getInvtBalanceByInvt(string token, string pName, string pInvtID, string pVendID, string pBDate, string pEDate)
        {
            this.connection = new SqlConnection(connetionString);

            try
            {
                Context.Response.Clear();
                Context.Response.ContentType = "application/json";
                CGlobalsERP wGlobalsERP;
                if (!CheckLogin(token, out wGlobalsERP))
                {
                    SendError(101, "Дахин нэвтэрнэ үү.");
                    return;
                }

                connection.Open();
                isConnected = true;
                // InvtID comes before the vendor and date fields inside the same BusinessObject
                // element.
                string data = "<NewDataSet><BusinessObject><UserID>" + XmlText(wGlobalsERP.UserID) + "</UserID><InvtID>" + XmlText(pInvtID) + "</InvtID>" +
                    "<VendID>" + XmlText(pVendID) + "</VendID>" +
                    "<BeginDate>" + XmlText(pBDate) + "</BeginDate>" +
                    "<EndDate>" + XmlText(pEDate) + "</EndDate></BusinessObject></NewDataSet>";

                SqlDataAdapter da = new SqlDataAdapter();
                this.command = this.connection.CreateCommand();
                this.command.CommandText = "USE [InfinityERP] EXEC uspws_SEL_InvtBalance_WebServiceByInvt @pData,0,''";
                this.command.Parameters.Add("@pData", SqlDbType.NVarChar, -1).Value = data;
                da.SelectCommand = this.command;
                DataSet ds = new DataSet();
                da.Fill(ds);
                ds.Tables[0].TableName = "table1";
                ds.Tables[1].TableName = "table2";
                string t1 = "";
                string t2 = "";

                // Rows in the first table decide the outcome; the second table is serialized
                // alongside it even when it is empty.
                if (ds.Tables[0].Rows.Count != 0)
                {
                    t1 = ConvertDataTabletoString(ds.Tables[0]);
                    t2 = ConvertDataTabletoString(ds.Tables[1]);
                    Context.Response.Write("{ \"table1\":" + t1 + " , \"table2\":" + t2 + "}");

                }
                else
                {
                    Context.Response.Write("[]");
                }

                return;
            }
            catch (Exception ex)
            {
                Context.Response.Write("[]"); return;
            }
            finally
            {
                if (isConnected == true)
                {
                    isConnected = false;
                    this.command.Dispose();
                    this.connection.Close();
                }
            }
        }

        /// <summary>
        /// Lists fingerprint-exception requests in a fixed window around the server's current time.
        /// sheetdate is accepted, but the window does not use it.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [System.Web.Script.Services.ScriptMethod(UseHttpGet = true, ResponseFormat = System.Web.Script.Services.ResponseFormat.Json)]
        public void getTsTimeFingerRequest(string token, string pName, string sheetdate)
        {
            try
            {
                Context.Response.Clear();
                Context.Response.ContentType = "application/json";
                CGlobalsERP wGlobalsERP;
                if (CheckLogin(token, out wGlobalsERP))
                {
                    string xml2;
                    // DateTime.Now is server local time. The window runs from 31 days before it to
                    // 31 days after it, a 62-day span, with both ends formatted as yyyy.MM.dd.
                    DateTime date = DateTime.Now;
                    date = date.AddDays(31);
                    string endDate = date.ToString("yyyy.MM.dd");
                    date = DateTime.Now;
                    date = date.AddDays(-31);
                    string beginDate = date.ToString("yyyy.MM.dd");
                    // This payload uses a Table element with SheetDate and SheetDateEnd rather
                    // than the BusinessObject layout of the other endpoints.
                    xml2 = "<NewDataSet><Table><SheetDate>" + beginDate + "</SheetDate><SheetDateEnd>" + endDate + "</SheetDateEnd></Table></NewDataSet>";

                    // Unlike the other helper calls in this file, the last argument to
                    // ExecuteStoredProc is "WEB" instead of an empty string.
                    CResult wResult = ExecuteStoredProc(token, "HR_AcceptFinger", "SM", xml2, "WEB");

                    if (wResult.retType != ResultType.Success)
                    {
                        SendResult(wResult);
                        return;
                    }
                    SendResult(wResult);
                    return;
                }
                else
                {
                    SendError(101, "Дахин нэвтэрнэ үү.");
                }
            }
            catch (Exception ex)
            {
                SendError(int.MaxValue, ex.Message);
            }
        }

        /// <summary>
        /// Approves one fingerprint-exception request. It first reads the stored request by
        /// employee code, sheet date and registration date, then rebuilds it as an approval
        /// document for the modify procedure.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [System.Web.Script.Services.ScriptMethod(UseHttpGet = true, ResponseFormat = System.Web.Script.Services.ResponseFormat.Json)]
        public void getTsTimeFingerConfirm(string token, string pName, string pEmpCode, string pSheetdate, string pLast)
        {
            try
            {
                Context.Response.Clear();
                Context.Response.ContentType = "application/json";
                CGlobalsERP wGlobalsERP;
                if (CheckLogin(token, out wGlobalsERP))
                {
                    
                    // pLast is sent as RegDate; together with EmpCode and SheetDate it selects the
                    // request to approve.
                    string xml = "<NewDataSet><EmpAcceptFinger><EmpCode>" + XmlText(pEmpCode) + "</EmpCode><SheetDate>" + XmlText(pSheetdate) + "</SheetDate><RegDate>" + XmlText(pLast) + "</RegDate></EmpAcceptFinger></NewDataSet>";
                    CResult wResult1 = ExecuteQuery(token, "uspis_GET_hrEmpAcceptFinger", "SM", xml, "");
                  
                    if (wResult1.retType != ResultType.Success)
                    {
                        SendResult(wResult1);
                        return;
                    }
                    DataSet ds2 = wResult1.retData as DataSet;
                    string fingerXml = "";
                    // Only the first returned row is used. If there are none, a fixed not-found
                    // message is sent with int.MaxValue and nothing is modified.
                    if (ds2.Tables[0].Rows.Count > 0)
                    {
                        // The verbatim prefix keeps its line breaks and indentation as whitespace
                        // inside the XML. isCheck is fixed to Y, and the name and description
                        // elements are sent empty.
                        fingerXml = @"<NewDataSet>
                              <hrEmpAcceptFinger>
                                <isCheck>Y</isCheck>" +
                                "<EmpCode>" + ds2.Tables[0].Rows[0]["EmpCode"].ToString() + "</EmpCode>" +
                                "<EmpFullname></EmpFullname>" +
                                "<Descr></Descr>" +
                                "<SheetDate>" + ds2.Tables[0].Rows[0]["SheetDate"].ToString() + "</SheetDate>";

                        // Chooses between two fixed labels. The first applies when IsExcused is O,
                        // or when IsExcused is W with both IsFullDay and IsWithWage set to N; any
                        // other combination, for example W with IsFullDay Y, gets the second.
                        // CheckIn and CheckOut always receive the same label.
                        if (ds2.Tables[0].Rows[0]["IsExcused"].ToString() == "O" || (ds2.Tables[0].Rows[0]["IsExcused"].ToString() == "W" && ds2.Tables[0].Rows[0]["IsFullDay"].ToString() == "N" && ds2.Tables[0].Rows[0]["IsWithWage"].ToString() == "N"))
                        {
                            fingerXml += "<CheckIn>Нөхүүлэхгүй</CheckIn>" +
                                 "<CheckOut>Нөхүүлэхгүй</CheckOut>";
                        }
                        else
                        {
                            fingerXml += "<CheckIn>Нөхүүлнэ</CheckIn>" +
                                 "<CheckOut>Нөхүүлнэ</CheckOut>";
                        }
                        // The remaining fields are copied from the stored row through ToString, so
                        // DBNull values become empty elements. The Permission block carries the
                        // approver's session UserID and the fixed company ID.
                        fingerXml += "<CheckInTime>" + ds2.Tables[0].Rows[0]["CheckInTime"].ToString() + "</CheckInTime>" +
                         "<CheckOutTime>" + ds2.Tables[0].Rows[0]["CheckOutTime"].ToString() + "</CheckOutTime>" +
                         "<ReasonDescr>" + XmlText(ds2.Tables[0].Rows[0]["ReasonDescr"]) + "</ReasonDescr>" +
                         "<RegUserID>" + ds2.Tables[0].Rows[0]["RegUserID"].ToString() + "</RegUserID>" +
                         "<RegDate>" + ds2.Tables[0].Rows[0]["RegDate"].ToString() + "</RegDate>" +
                         "<IsExcused>" + ds2.Tables[0].Rows[0]["IsExcused"].ToString() + "</IsExcused>" +
                         "<Overtime>" + ds2.Tables[0].Rows[0]["Overtime"].ToString() + "</Overtime>" +
                         "<IsFullDay>" + ds2.Tables[0].Rows[0]["IsFullDay"].ToString() + "</IsFullDay>" +
                         "<IsWithWage>" + ds2.Tables[0].Rows[0]["IsWithWage"].ToString() + "</IsWithWage>" +

                         "<IPAddress>" + ds2.Tables[0].Rows[0]["IPAddress"].ToString() + "</IPAddress>" +
                         "<MACAddress>" + ds2.Tables[0].Rows[0]["MACAddress"].ToString() + "</MACAddress>" +

                         "</hrEmpAcceptFinger><Permission>" +
                         "<UserID>" + XmlText(wGlobalsERP.UserID) + "</UserID>" +
                         "<CpnyID>SCC</CpnyID></Permission></NewDataSet>";
                    }
                    else
                    {
                        SendError(int.MaxValue, "Мэдээлэл олдсонгүй.");
                        return;
                    }


                    // The approval is written by a different procedure from the read above, and
                    // its CResult is what the caller receives.
                    CResult wResult = ExecuteStoredProc(token, "usphr_Modify_FingerAllow", "SM", fingerXml, "");

                    if (wResult.retType != ResultType.Success)
                    {
                        SendResult(wResult);
                        return;
                    }
                    SendResult(wResult);
                    return;
                }
                else
                {
                    SendError(101, "Дахин нэвтэрнэ үү.");
                }
                return;
            }
            catch (Exception ex)
            {
                SendError(int.MaxValue, ex.Message);
                return;

            }
            finally
            {
                if (isConnected == true)
                {
                    isConnected = false;
                    this.command.Dispose();
                    this.connection.Close();
                }
            }
        }
     
        /// <summary>
        /// Rejects one fingerprint-exception request. It reads the stored request the same way as
        /// getTsTimeFingerConfirm, then sends a rejection document that includes the caller's
        /// reason.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [System.Web.Script.Services.ScriptMethod(UseHttpGet = true, ResponseFormat = System.Web.Script.Services.ResponseFormat.Json)]
        public void getTsTimeFingerDeny(string token, string pName, string pEmpCode, string pSheetdate, string pLast, string pReason)
        {
            try
            {
                Context.Response.Clear();
                Context.Response.ContentType = "application/json";
                CGlobalsERP wGlobalsERP;
                if (CheckLogin(token, out wGlobalsERP))
                {
                    
                    string xml = "<NewDataSet><EmpAcceptFinger><EmpCode>" + XmlText(pEmpCode) + "</EmpCode><SheetDate>" + XmlText(pSheetdate) + "</SheetDate><RegDate>" + XmlText(pLast) + "</RegDate></EmpAcceptFinger></NewDataSet>";
                    CResult wResult1 = ExecuteQuery(token, "uspis_GET_hrEmpAcceptFinger", "SM", xml, "");

                    if (wResult1.retType != ResultType.Success)
                    {
                        SendResult(wResult1);
                        return;
                    }

                    DataSet ds2 = wResult1.retData as DataSet;


                    string fingerXml = "";
                    // No matching row gives the same not-found reply as the approval and skips the
                    // deny call.
                    if (ds2.Tables[0].Rows.Count > 0)
                    {
                        // Unlike the approval, CheckIn and CheckOut are copied from the stored row
                        // unchanged. The reason goes in BReason, AcceptFingerNo identifies the
                        // request, and the session UserID appears both in the record and in
                        // Permission.
                        fingerXml = @"<NewDataSet>
                              <hrEmpAcceptFinger>
                                <isCheck>Y</isCheck>" +
                                "<EmpCode>" + ds2.Tables[0].Rows[0]["EmpCode"].ToString() + "</EmpCode>" +
                                "<EmpFullname></EmpFullname>" +
                                "<Descr></Descr>" +
                                "<SheetDate>" + ds2.Tables[0].Rows[0]["SheetDate"].ToString() + "</SheetDate>" +
                                "<CheckIn>" + ds2.Tables[0].Rows[0]["CheckIn"].ToString() + "</CheckIn>" +
                                "<CheckOut>" + ds2.Tables[0].Rows[0]["CheckOut"].ToString() + "</CheckOut>" +
                                "<CheckInTime>" + ds2.Tables[0].Rows[0]["CheckInTime"].ToString() + "</CheckInTime>" +
                                "<CheckOutTime>" + ds2.Tables[0].Rows[0]["CheckOutTime"].ToString() + "</CheckOutTime>" +
                                "<BReason>" + XmlText(pReason) + "</BReason>" +
                                "<AcceptFingerNo>" + ds2.Tables[0].Rows[0]["AcceptFingerNo"].ToString() + "</AcceptFingerNo>" +
                                "<UserID>" + XmlText(wGlobalsERP.UserID) + "</UserID>" +
                                "<IPAddress>" + ds2.Tables[0].Rows[0]["IPAddress"].ToString() + "</IPAddress>" +
                                "<MACAddress>" + ds2.Tables[0].Rows[0]["MACAddress"].ToString() + "</MACAddress>" +
                                "</hrEmpAcceptFinger><Permission>" +
                                "<UserID>" + XmlText(wGlobalsERP.UserID) + "</UserID>" +
                                "<CpnyID>SCC</CpnyID></Permission></NewDataSet>";
                    }
                    else
                    {
                        SendError(int.MaxValue, "Мэдээлэл олдсонгүй.");
                        return;
                    }

                    CResult wResult = ExecuteStoredProc(token, "usphr_Modify_FingerDeny", "SM", fingerXml, "");

                    if (wResult.retType != ResultType.Success)
                    {
                        SendResult(wResult);
                        return;
                    }
                    SendResult(wResult);
                    return;
                }
                else
                {
                    SendError(101, "Дахин нэвтэрнэ үү.");
                }
            }
            catch (Exception ex)
            {
                SendError(int.MaxValue, ex.Message);
            }
        }

        /// <summary>
        /// Returns fingerprint-exception history. The filter UserID comes from pName as supplied by
        /// the caller, not from the session's UserID; the login check only gates access.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [System.Web.Script.Services.ScriptMethod(UseHttpGet = true, ResponseFormat = System.Web.Script.Services.ResponseFormat.Json)]
        public void getTsTimeFingerHistory(string token, string pName)
        {
            try
            {
                // This method does not clear the response or set its content type before sending.
                CGlobalsERP wGlobalsERP;
                if (CheckLogin(token, out wGlobalsERP))
                {
                    string query = "<NewDataSet><Table><UserID>" + XmlText(pName) + "</UserID></Table></NewDataSet>";
                    CResult wResult = ExecuteQuery(token, "HR_AcceptFinger_History", "SM", query, "");

                    if (wResult.retType != ResultType.Success)
                    {
                        SendResult(wResult);
                        return;
                    }
                    SendResult(wResult);
                    return;
                }
                else
                {
                    SendError(101, "Дахин нэвтэрнэ үү.");
                }
            }
            catch (Exception ex)
            {
                SendError(int.MaxValue, ex.Message);
            }
        }

        /// <summary>
        /// Searches contract customers by code or name and returns the rows as a table named
        /// Customer. The token is passed on to ExecuteQuery, but CheckLogin is not called here.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [System.Web.Script.Services.ScriptMethod(ResponseFormat = System.Web.Script.Services.ResponseFormat.Json, UseHttpGet = true)]
        public void ContractSheet_GetCustomer(string token, string CustID, string Name)
        {
            try
            {
                DataSet wDataSet = new DataSet();
                // At least one of CustID and Name must be non-blank after trimming. A null
                // argument throws at Trim and is reported through the catch.
                if (CustID.Trim() == "" && Name.Trim() == "")
                {
                    SendError(int.MaxValue, "Даатгуулагчийн код эсвэл нэрийн аль нэгийг оруулна уу.");
                    return;
                }
                DataTable Table;
                // Both fields are always sent, so a blank one reaches the procedure as an empty
                // Value, and how it is treated is up to the procedure.
                string data = "<NewDataSet><BusinessObject><FieldName>CustID</FieldName><Value>" + XmlText(CustID) + "</Value></BusinessObject><BusinessObject><FieldName>Name</FieldName><Value>" + XmlText(Name) + "</Value></BusinessObject></NewDataSet>";

                CResult wResult = ExecuteQuery(token, "uspar_GET_ContractCustomer", "SM", data,"");

                if (wResult.retType != ResultType.Success)
                {
                    SendResult(wResult);
                    return;
                }

                // DefaultView.ToTable copies the first result into a new table named Customer. The
                // copy is needed because a DataTable that already belongs to retData's DataSet
                // cannot be added to a second DataSet.
                Table = (wResult.retData as DataSet).Tables[0].DefaultView.ToTable("Customer");
                wDataSet.Tables.Add(Table);
                SendData(wDataSet);
            }

            catch (Exception ex)
            {
                SendError(int.MaxValue, ex.Message);
            }
        }


        /// <summary>
        /// Saves a customer record sent as JSON in the query string. The JSON is turned into XML,
        /// checked, extended with session fields and passed to the update procedure.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [System.Web.Script.Services.ScriptMethod(ResponseFormat = System.Web.Script.Services.ResponseFormat.Json, UseHttpGet = true)]
        public void ContractSheet_ModifyCustomer(string token, string json)
        {
            try
            {
                CGlobalsERP wGlobalsERP;
                if (CheckLogin(token, out wGlobalsERP))
                {
                    // DeserializeXNode wraps the JSON object in a NewDataSet root and turns each
                    // property into a child element. For example,
                    // {"arCustomer":{"CustID":"A1","Name":"B"}} becomes
                    // <NewDataSet><arCustomer><CustID>A1</CustID><Name>B</Name></arCustomer></NewDataSet>.
                    XDocument xdoc = JsonConvert.DeserializeXNode(json, "NewDataSet");

                    // If arCustomer, CustID or Name is missing, Element returns null and the
                    // .Value read throws, which the catch reports with int.MaxValue. Values that
                    // are present but empty get the specific messages below.
                    XElement table = xdoc.Root.Element("arCustomer");
                    if (table.Element("CustID").Value == "")
                    {
                        SendError(int.MaxValue, "Регистрийн дугаар мэдээллийг оруулаагүй байна.");
                        return;
                    }
                    if (table.Element("Name").Value == "")
                    {
                        SendError(int.MaxValue, "Харилцагчийн нэр мэдээллийг оруулаагүй байна.");
                        return;
                    }
                    // RegNo receives a copy of CustID, and CpnyID and LastUserName come from the
                    // session. Add appends, so any same-named element already in the JSON stays
                    // beside these.
                    table.Add(new XElement("RegNo", table.Element("CustID").Value));
                    table.Add(new XElement("CpnyID", wGlobalsERP.CompanyID));
                    table.Add(new XElement("LastUserName", wGlobalsERP.LoggedSysuser.UserName));
                    // The whole document, root included, is serialized with XDocument.ToString,
                    // and the result goes to SendResult without a success check.
                    CResult wResult = ExecuteQuery(token, "uspis_UPDATE_arCustomerDLG", "SM", xdoc.ToString(), "");

                    SendResult(wResult);
                }
                else
                {
                    SendError(101, "Дахин нэвтэрнэ үү.");
                }
            }
            catch (Exception ex)
            {
                SendError(int.MaxValue, ex.Message);
            }
        }

        /// <summary>
        /// Looks up customers related to a given CustID through the IS_160 query and returns them
        /// as a table named isCustomer; CheckLogin is not called here.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [System.Web.Script.Services.ScriptMethod(ResponseFormat = System.Web.Script.Services.ResponseFormat.Json, UseHttpGet = true)]
        public void ContractSheet_GetRelatedCustomer(string token, string CustID)
        {
            try
            {
                // A blank or whitespace CustID is refused before any query, and a null one throws
                // at Trim and lands in the catch.
                if (CustID.Trim() == "")
                {
                    SendError(int.MaxValue, "Даатгуулагчийн дугаарыг оруулна уу.");
                    return;
                }
                DataSet wDataSet = new DataSet();
                DataTable Table;
                string data = "<NewDataSet><BusinessObject><FieldName>CustID</FieldName><Value>" + XmlText(CustID) + "</Value></BusinessObject></NewDataSet>";

                CResult wResult = ExecuteQuery(token, "IS_160", "SM", data, "");

                if (wResult.retType != ResultType.Success)
                {
                    SendResult(wResult);
                    return;
                }

                // Copying through DefaultView.ToTable lets the table join the new DataSet under
                // the name isCustomer.
                Table = (wResult.retData as DataSet).Tables[0].DefaultView.ToTable("isCustomer");
                wDataSet.Tables.Add(Table);
                SendData(wDataSet);
            }

            catch (Exception ex)
            {
                SendError(int.MaxValue, ex.Message);
            }
        }

        /// <summary>
        /// Looks up records related to a vehicle number through the IS_161 query and returns them
        /// as isVehicle. It follows the same validate, query, copy and send steps as
        /// ContractSheet_GetRelatedCustomer.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [System.Web.Script.Services.ScriptMethod(ResponseFormat = System.Web.Script.Services.ResponseFormat.Json, UseHttpGet = true)]
        public void ContractSheet_GetRelatedVehicle(string token, string VehicleID)
        {
            try
            {
                
                if (VehicleID.Trim() == "")
                {
                    SendError(int.MaxValue, "Тээврийн хэрэгслийн дугаарыг оруулна уу.");
                    return;
                }

                DataSet wDataSet = new DataSet();
                DataTable Table;
                string data = "<NewDataSet><BusinessObject><FieldName>VehicleID</FieldName><Value>" + XmlText(VehicleID) + "</Value></BusinessObject></NewDataSet>";

                CResult wResult = ExecuteQuery(token, "IS_161", "SM", data, "");

                if (wResult.retType != ResultType.Success)
                {
                    SendResult(wResult);
                    return;
                }

                // As above, the first result set is copied so it can be added to wDataSet under
                // its new name.
                Table = (wResult.retData as DataSet).Tables[0].DefaultView.ToTable("isVehicle");
                wDataSet.Tables.Add(Table);
                SendData(wDataSet);
            }

            catch (Exception ex)
            {
                SendError(int.MaxValue, ex.Message);
            }
        }
    }
}
