/*
 * Exposes script web methods that answer HTTP GET calls by writing JSON straight to the response
 * instead of returning values. Login checks the user against an application server and caches the
 * session globals in HttpRuntime.Cache under a newly generated token, then sends the user's menu
 * and profile. The other methods first call CheckUserLogin with a name and password, then open a
 * new SqlConnection and pass one XML string as the @Data parameter of a stored procedure. They
 * rename the result tables, turn them into JSON with GetJSONString and sometimes splice or trim
 * that text; if any step throws, they write a fixed record marked "LoginFailed". The connection
 * and command fields carry state from each method's try block to its finally block, and
 * isConnected tells finally whether there is an open connection to close.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.Caching;
using System.Web.Services;
using System.Web.Script.Serialization;
using System.Web.Script.Services;
using System.Security.Cryptography;
using Shared.Library;
using Shared.Entity;
using Infinity.SM.S.Admin;
using Infinity.SM.Entity;
using Infinity.SM.C.Admin;
using Infinity.Shared.C.Globals;

namespace inPICountService
{
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    [System.Web.Script.Services.ScriptService]
    public partial class get_inPICount : System.Web.Services.WebService
    {
        /// <summary>
        /// Static, so every instance of the service and every request share this one table.
        /// </summary>
        private static DataTable _Constants;
        public bool isWeb;
        /// <summary>
        /// Replaced at the start of each data method and closed in that method's finally block, but
        /// only once Open has succeeded, which isConnected records.
        /// </summary>
        private SqlConnection connection;
        /// <summary>
        /// Created from the current connection inside each data method and disposed in the same
        /// finally block that closes the connection.
        /// </summary>
        private SqlCommand command;
        #region SMS
        /// <summary>
        /// Sends its reply through SendData, SendError or SendResult, not as a return value. A call
        /// with only a token (Name and Password both empty) tries to reuse cached globals; any
        /// other call, or a token that CheckLogin rejects, runs a full login and issues a new
        /// token.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(UseHttpGet = true, ResponseFormat = ResponseFormat.Json)]
        public void Login(string token, string Name, string Password)
        {

            // Set either by CheckLogin's out parameter or by InitGlobals; read later for the user
            // ID and the profile fields in the reply.
            CGlobalsERP globals = null;

            bool isLogged = false;

            try
            {

                //is Token available with assigned Globals
                if (!string.IsNullOrEmpty(token) && string.IsNullOrEmpty(Name) && string.IsNullOrEmpty(Password))
                {
                    // Only a token-only call reaches this check; a call with credentials always
                    // logs in again, even if it also sends a valid token.
                    isLogged = this.CheckLogin(token, out globals);
                }

                //tried login expiredly
                if (!isLogged)
                {

                    // ReadConfig has to succeed before InitGlobals runs and before _ERPConfig is
                    // read below, because the cache lifetime comes from ConnExpireMin in the first
                    // row of its first table.
                    if (this.ReadConfig())
                    {

                        //init Globals
                        globals = InitGlobals();

                        //login user
                        string reslt = this.AppServerLogin(globals, Name, Password);

                        //has error
                        if (reslt != "success")
                        {
                            // Code 101 marks a rejected login, while other failures in this method
                            // use int.MaxValue; the message text is whatever AppServerLogin
                            // returned instead of "success".
                            SendError(101, reslt);
                            return;
                        }

                        //generate token
                        token = this.GenerateToken();

                        //add global to cash
                        double minutes = CShared.ToDouble(_ERPConfig.Tables[0].Rows[0]["ConnExpireMin"]);
                        // Stores the globals under the token with no absolute expiry. With
                        // ConnExpireMin = 30, the entry is dropped 30 minutes after its last
                        // access; with 0 or a negative value there is no sliding expiry, so the
                        // entry stays until it is removed explicitly. NotRemovable priority keeps
                        // it from being evicted under memory pressure.
                        HttpRuntime.Cache.Add(
                          token,
                          globals,
                          null,
                          Cache.NoAbsoluteExpiration,
                          minutes > 0 ? TimeSpan.FromMinutes(minutes) : Cache.NoSlidingExpiration,
                          CacheItemPriority.NotRemovable,
                          delegate (string key, object value, CacheItemRemovedReason reason)
                          {
                              // Runs each time the entry leaves the cache, whatever the reason,
                              // and disconnects the remote session held by the cached globals so
                              // that an expired token releases it.
                              if (value != null)
                                  (value as CGlobalsERP).Remote.Disconnect();
                          });
                    }
                    else
                    {
                        // Thrown so that the catch below sends the message through SendError with
                        // code int.MaxValue.
                        throw new Exception("Тохиргооны мэдээлэл олдсонгүй.");
                    }
                }

                //get user screen list
                CResult result = this.ExecuteStoredProc(token, "uspsm_SEL_smMaiMenu_Web", "SM", "<NewDataSet><User><UserID>" + globals.LoggedSysuser.UserID + "</UserID></User></NewDataSet>", "");

                // The menu query above runs under the token that was just cached or validated,
                // with the user ID embedded in XML; a result other than Success is passed to the
                // client unchanged through SendResult.
                if (result.retType != ResultType.Success)
                {
                    SendResult(result);
                    return;
                }

                DataSet dataScreenLists = result.retData as DataSet;

                // Five tables are expected: four menu levels and a fifth holding SiteID and
                // Gender. A null result or fewer tables stops here with an error.
                if (dataScreenLists == null || dataScreenLists.Tables.Count < 5)
                {
                    SendError(int.MaxValue, "Үндсэн цэсний мэдээллийг авахад алдаа гарлаа.");
                    return;
                }

                // These names become the keys under which the tables appear in the ScreenList
                // JSON; the fifth table keeps whatever name it already had.
                dataScreenLists.Tables[0].TableName = "Screen";
                dataScreenLists.Tables[1].TableName = "GrandParent";
                dataScreenLists.Tables[2].TableName = "Parent";
                dataScreenLists.Tables[3].TableName = "Child";

                //send custom user data and token with menu list
                SendData(new
                {
                    ScreenList = dataScreenLists,
                    UserProfile = new
                    {
                        EmpCode = globals.LoggedSysuser.EmpCode,
                        EmpFLName = globals.LoggedSysuser.EmpFLName,
                        EmpFName = globals.LoggedSysuser.EmpFName,
                        EmpLName = globals.LoggedSysuser.EmpLName,
                        UserName = globals.LoggedSysuser.UserName,
                        UserID = globals.LoggedSysuser.UserID,
                        CompanyID = globals.CompanyID,
                        SiteID = dataScreenLists.Tables[4].Rows.Count > 0 ? dataScreenLists.Tables[4].Rows[0]["SiteID"] : "",
                        Gender = dataScreenLists.Tables[4].Rows.Count > 0 ? dataScreenLists.Tables[4].Rows[0]["Gender"] : "", //Хүйс
                        Token = token
                    }
                });
            }
            catch (Exception ex)
            {
                // Any exception from reading config, logging in, caching or loading the menu ends
                // here, and its message is sent with code int.MaxValue.
                SendError(int.MaxValue, ex.Message);
            }

        }

        /// <summary>
        /// Matches the CacheItemRemovedCallback signature and disconnects the Remote of a cached
        /// CGlobalsERP value, like the inline delegate in Login.
        /// </summary>
        private void RemovedCallback(String key, object value, CacheItemRemovedReason reason)
        {
            (value as CGlobalsERP).Remote.Disconnect();
        }
        #endregion



        #region PICount
        /// <summary>
        /// Finds the items of one count that match a barcode. The reply is {"CountEntity":[...]}
        /// built from the second result set, an empty array when nothing matches, or a single
        /// "LoginFailed" record on any error.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(UseHttpGet = true, ResponseFormat = ResponseFormat.Json)]
        public void getPICountItemBarCode(string pName, string pPassword, string pCountNo, string pBarcode)
        {
            // Uses connetionString1, as every method in this region does; the insurance methods
            // below use connetionString instead.
            connection = new SqlConnection(connetionString1);
            DataTable invtr = new DataTable();
            try
            {
                Context.Response.Clear();
                Context.Response.ContentType = "application/json";
                // Runs before Open, so if it throws, the catch writes the failure record and
                // finally skips cleanup because isConnected is still false.
                CheckUserLogin(pName, pPassword);
                connection.Open();
                // Set straight after Open so that the finally block closes only a connection that
                // actually opened.
                isConnected = true;
                // The procedure takes a list of FieldName/Value pairs. Each value goes through
                // XmlText before concatenation, and the whole document travels as the single @Data
                // parameter.
                string strData = "<DataSet><BusinessObject>" +
                          "<FieldName>PICountNo</FieldName>" +
                          "<Value>" + XmlText(pCountNo) + "</Value>" +
                                 "</BusinessObject>" +
                                 "<BusinessObject>" +
                                   "<FieldName>BarCode</FieldName>" +
                                   "<Value>" + XmlText(pBarcode) + "</Value>" +
                                 "</BusinessObject>" +
                       "</DataSet>";
                SqlDataAdapter dataAdapter = new SqlDataAdapter();
                command = connection.CreateCommand();

                // USE switches the database for this batch, so the procedure resolves in
                // InfinityERP whatever the connection's default database is; the trailing 0 and ''
                // are fixed positional arguments.
                command.CommandText = "USE [InfinityERP] EXEC uspin_SEL_inPICount_Service @Data,0,''";
                command.Parameters.AddWithValue("@Data", strData);
                dataAdapter.SelectCommand = command;
                DataSet dataSet = new DataSet();
                dataAdapter.Fill(dataSet);
                // Two result sets are expected; if there are fewer, Tables[1] throws and the
                // client gets the catch reply. Only the second set is sent back.
                dataSet.Tables[0].TableName = "inInventory";
                dataSet.Tables[1].TableName = "CountEntity";

                if (dataSet.Tables[1].Rows.Count != 0)
                {
                    foreach (DataRow row in dataSet.Tables[1].Rows)
                    {
                        // DBNull.ToString() returns "", so both a NULL and an empty UnitQty become
                        // 0; for example, a NULL in the database is written as 0 in the JSON.
                        if (row["UnitQty"].ToString() == "")
                        {
                            row["UnitQty"] = 0;
                        }
                    }
                    Context.Response.Write(GetJSONString(dataSet.Tables[1]));
                }
                else
                {
                    // With no matching rows, the reply keeps the same key with an empty array, so
                    // the client can parse it like a normal reply.
                    Context.Response.Write("{\"CountEntity\":[]}");
                }

            }
            catch (Exception)
            {
                // Any exception lands here, not only a failed CheckUserLogin: SQL errors, missing
                // tables and bad data included. The client gets one record with RowStatus
                // "LoginFailed" and the other fields as fixed literals, so it has to check
                // RowStatus instead of relying on the HTTP status.
                Context.Response.Write("{  \"CountEntity\":[  {  \"RowStatus\":\"LoginFailed\"" +
                                            ",\"PICountItemID\":\"\",\"PICountNo\":\"\",\"CpnyID\":\"\",\"BatchNo\":\"\",\"PIItemNo\":\"\",\"ItemNo\":\"\"," +
                                                "\"InvtID\":\"\",\"BinCode\":\"\",\"BarCode\":\"\",\"Descr\":\"\",\"CountQty\":\"0\",\"AvgCost\":\"0\"," +
                                                "\"CountTotalCost\":\"0\",\"UnitQty\":\"0\",\"UnitID\":\"\",\"QtyPerUnit\":\"0\",\"CountedQty\":\"0\",\"VarianceQty\":\"0\"," +
                                                "\"VarianceTotalCost\":\"\",\"Status\":\"\",\"ReasonTypeID\":\"\",\"ReasonTypeDescr\":\"\",\"BaseUnitID\":\"\",\"Cost\":\"0\"," +
                                                "\"ExpireDate\":\"\",\"AvgTotalCost\":\"\",\"MaterialType\":\"\",\"MaterialTypeName\":\"\",\"HStatus\":\"0\"," +
                                                "\"StandardPrice\":\"10\"}]}");
            }
            finally
            {
                // Cleanup runs only after a successful Open; it resets the flag first so that the
                // next call on this instance starts with it false.
                if (isConnected == true)
                {
                    isConnected = false;
                    command.Dispose();
                    connection.Close();
                }
            }
        }


        /// <summary>
        /// Returns the header of one count as a bare JSON object instead of an array wrapped under
        /// a key, built by trimming the GetJSONString output.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(UseHttpGet = true, ResponseFormat = ResponseFormat.Json)]
        public void getPICountHeader(string pName, string pPassword, string pCountNo)
        {
            connection = new SqlConnection(connetionString1);

            try
            {
                Context.Response.Clear();
                Context.Response.ContentType = "application/json";
                CheckUserLogin(pName, pPassword);
                connection.Open();
                isConnected = true;

                string strData = "<DataSet><BusinessObject>" +
                          "<FieldName>PICountNo</FieldName>" +
                          "<Value>" + XmlText(pCountNo) + "</Value>" +
                                 "</BusinessObject>" +
                       "</DataSet>";
                SqlDataAdapter dataAdapter = new SqlDataAdapter();
                command = connection.CreateCommand();

                command.CommandText = "USE [InfinityERP] EXEC uspin_SEL_inPICount_List_Header @Data,0,''";
                command.Parameters.AddWithValue("@Data", strData);
                dataAdapter.SelectCommand = command;
                DataSet dataSet = new DataSet();
                dataAdapter.Fill(dataSet);
                // The table has to be named CountHeader, because the Replace below strips a prefix
                // made from this name.
                dataSet.Tables[0].TableName = "CountHeader";

                if (dataSet.Tables[0].Rows.Count != 0)
                {
                    // Assuming the text has the shape {"CountHeader" : [{...}]}, the Replace
                    // removes everything up to and including the bracket, leaving {...}]}, and the
                    // Substring drops the last two characters, leaving {...}.
                    string strJson = GetJSONString(dataSet.Tables[0]).Replace("{\"CountHeader\" : [", "");
                    strJson = strJson.Substring(0, strJson.Length - 2);
                    Context.Response.Write(strJson);
                }
                else
                {
                    // When the header is not found, the reply is the empty CountEntity array
                    // rather than a header-shaped object.
                    Context.Response.Write("{\"CountEntity\":[]}");
                }

            }
            catch (Exception)
            {
                // On any exception, writes a header-shaped object with every field empty or zero
                // and RowStatus "LoginFailed", matching the keys of a normal reply.
                Context.Response.Write("{\"PICountNo\" : \"\",\"BatchNo\" : \"\",\"CpnyID\" : \"\",\"PerPost\" : \"\",\"TxnDate\" : \"\",\"TxnEmpCode\" : \"\","+
                                        "\"SiteID\" : \"\",\"CountType\" : \"\",\"CountMethod\" : \"\",\"CountMethodValue\" : \"\",\"CountSortBy\" : \"0\","+
                                        "\"TotalCountQty\" : \"0\",\"TotalCountedQty\" : \"0\",\"TotalVarianceQty\" : \"0\",\"TotalCountCost\" : \"0\","+
                                        "\"TotalVarianceCost\" : \"0\",\"Acct\" : \"\",\"Sub\" : \"\",\"Descr\" : \"\",\"Status\" : \"\",\"Rlsed\" : \"\","+
                                        "\"AdjustNo\" : \"\",\"CreatedProgID\" : \"\",\"CreatedDate\" : \"\",\"CreatedUserName\" : \"\",\"LastUpdate\" : \"\","+
                                        "\"LastUserName\" : \"\",\"IPAddress\" : \"\",\"MACAddress\" : \"\",\"RowStatus\" : \"LoginFailed\"}");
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



        /// <summary>
        /// Returns every item row of one count under CountEntity, provided its header row exists.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(UseHttpGet = true, ResponseFormat = ResponseFormat.Json)]
        public void getPICount(string pName, string pPassword, string pCountNo)
        {
            connection = new SqlConnection(connetionString1);

            try
            {
                Context.Response.Clear();
                Context.Response.ContentType = "application/json";
                CheckUserLogin(pName, pPassword);
                connection.Open();
                isConnected = true;

                string strData = "<DataSet><BusinessObject>" +
                          "<FieldName>PICountNo</FieldName>" +
                          "<Value>" + XmlText(pCountNo) + "</Value>" +
                                 "</BusinessObject>" +
                       "</DataSet>";
                SqlDataAdapter dataAdapter = new SqlDataAdapter();
                command = connection.CreateCommand();

                command.CommandText = "USE [InfinityERP] EXEC uspin_SEL_inPICount_List_Service @Data,0,''";
                command.Parameters.AddWithValue("@Data", strData);
                dataAdapter.SelectCommand = command;
                DataSet dataSet = new DataSet();
                dataAdapter.Fill(dataSet);
                dataSet.Tables[0].TableName = "CountHeader";
                dataSet.Tables[1].TableName = "CountEntity";

                // The header table decides whether the count exists; item rows are written only
                // when it has at least one row.
                if (dataSet.Tables[0].Rows.Count != 0)
                {
                    // Same normalisation as the barcode lookup: a NULL or empty UnitQty becomes 0
                    // before serialisation.
                    foreach (DataRow row in dataSet.Tables[1].Rows)
                    {
                        if (row["UnitQty"].ToString() == "")
                        {
                            row["UnitQty"] = 0;
                        }
                    }
                    // A count with a header but no items gets the same empty-array reply as a
                    // count that does not exist.
                    if (dataSet.Tables[1].Rows.Count > 0)
                    {
                        Context.Response.Write(GetJSONString(dataSet.Tables[1]));
                    }else
                    {
                        Context.Response.Write("{\"CountEntity\":[]}");
                    }
                    
                }
                else
                {
                    Context.Response.Write("{\"CountEntity\":[]}");
                }


            }
            catch (Exception)
            {
                // The same kind of failure record as in the barcode lookup, except that UnitQty is
                // "" instead of "0" and AvgTotalCost and StandardPrice are "0".
                Context.Response.Write("{  \"CountEntity\":[  {  \"RowStatus\":\"LoginFailed\"" +
                                            ",\"PICountItemID\":\"\",\"PICountNo\":\"\",\"CpnyID\":\"\",\"BatchNo\":\"\",\"PIItemNo\":\"\",\"ItemNo\":\"\"," +
                                                "\"InvtID\":\"\",\"BinCode\":\"\",\"BarCode\":\"\",\"Descr\":\"\",\"CountQty\":\"0\",\"AvgCost\":\"0\"," +
                                                "\"CountTotalCost\":\"0\",\"UnitQty\":\"\",\"UnitID\":\"\",\"QtyPerUnit\":\"0\",\"CountedQty\":\"0\",\"VarianceQty\":\"0\"," +
                                                "\"VarianceTotalCost\":\"\",\"Status\":\"\",\"ReasonTypeID\":\"\",\"ReasonTypeDescr\":\"\",\"BaseUnitID\":\"\",\"Cost\":\"0\"," +
                                                "\"ExpireDate\":\"\",\"AvgTotalCost\":\"0\",\"MaterialType\":\"\",\"MaterialTypeName\":\"\",\"HStatus\":\"0\"," +
                                                "\"StandardPrice\":\"0\"}]}");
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



        /// <summary>
        /// Saves one count item. Because the method uses UseHttpGet, pJsonData arrives in the query
        /// string as a JSON object whose properties are copied one by one into the XML sent to the
        /// update procedure.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(UseHttpGet = true, ResponseFormat = ResponseFormat.Json)]
        public void setPICountItemQty(string pName, string pPassword, string pCountNo, string pJsonData)
        {
            connection = new SqlConnection(connetionString1);

            try
            {
                Context.Response.Clear();
                Context.Response.ContentType = "application/json";
                CheckUserLogin(pName, pPassword);

                JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
                // Malformed JSON makes Deserialize throw, and the client then gets the
                // "LoginFailed" record like any other failure.
                PICountItem pICountItem = jsSerializer.Deserialize<PICountItem>(pJsonData);

                DataTable dataTable = new System.Data.DataTable();

                // Opened only after login and deserialisation have succeeded, so failures in those
                // steps leave nothing to clean up.
                connection.Open();
                isConnected = true;
                // Unlike the lookup methods, each property becomes its own element named after
                // that property, not a FieldName/Value pair; every value is passed through
                // XmlText.
                string postData = "<DataSet>" +
                                        "<BusinessObject> " +
                                            "<AvgCost>"+XmlText(pICountItem.AvgCost)+"</AvgCost>" +
                                            "<AvgTotalCost>" + XmlText(pICountItem.AvgTotalCost) + "</AvgTotalCost>" +
                                            "<BarCode>" + XmlText(pICountItem.BarCode) + "</BarCode>" +
                                            "<BaseUnitID>" + XmlText(pICountItem.BaseUnitID) + "</BaseUnitID>" +
                                            "<BatchNo>" + XmlText(pICountItem.BatchNo) + "</BatchNo>" +
                                            "<BinCode>" + XmlText(pICountItem.BinCode) + "</BinCode>" +
                                            "<Cost>" + XmlText(pICountItem.Cost) + "</Cost>" +
                                            "<CountedQty>" + XmlText(pICountItem.CountedQty) + "</CountedQty>" +
                                            "<CountQty>" + XmlText(pICountItem.CountQty) + "</CountQty>" +
                                            "<CountTotalCost>" + XmlText(pICountItem.CountTotalCost) + "</CountTotalCost>" +
                                            "<CpnyID>" + XmlText(pICountItem.CpnyID) + "</CpnyID>" +
                                            "<Descr>" + XmlText(pICountItem.Descr) + "</Descr>" +
                                            "<ExpireDate>" + XmlText(pICountItem.ExpireDate) + "</ExpireDate>" +
                                            "<InvtID>" + XmlText(pICountItem.InvtID) + "</InvtID>" +
                                            "<ItemNo>" + XmlText(pICountItem.ItemNo) + "</ItemNo>" +
                                            "<MaterialType>" + XmlText(pICountItem.MaterialType) + "</MaterialType>" +
                                            "<MaterialTypeName>" + XmlText(pICountItem.MaterialTypeName) + "</MaterialTypeName>" +
                                            "<PICountItemID>" + XmlText(pICountItem.PICountItemID) + "</PICountItemID>" +
                                            "<PICountNo>" + XmlText(pICountItem.PICountNo) + "</PICountNo>" +
                                            "<PIItemNo>" + XmlText(pICountItem.PIItemNo) + "</PIItemNo>" +
                                            "<QtyPerUnit>" + XmlText(pICountItem.QtyPerUnit) + "</QtyPerUnit>" +
                                            "<ReasonTypeDescr>" + XmlText(pICountItem.ReasonTypeDescr) + "</ReasonTypeDescr>" +
                                            "<ReasonTypeID>" + XmlText(pICountItem.ReasonTypeID) + "</ReasonTypeID>" +
                                            "<RowStatus>" + XmlText(pICountItem.RowStatus) + "</RowStatus>" +
                                            "<Status>" + XmlText(pICountItem.Status) + "</Status>" +
                                            "<UnitID>" + XmlText(pICountItem.UnitID) + "</UnitID>" +
                                            "<UnitQty>" + XmlText(pICountItem.UnitQty) + "</UnitQty>" +
                                            "<VarianceQty>" + XmlText(pICountItem.VarianceQty) + "</VarianceQty>" +
                                            "<VarianceTotalCost>" + XmlText(pICountItem.VarianceTotalCost) + "</VarianceTotalCost>" +
                                        "</BusinessObject>" +
                                  "</DataSet>";

                // Built with the constructor instead of CreateCommand, but it is still stored in
                // the shared field so that the finally block disposes it.
                command = new SqlCommand("USE [InfinityERP] EXEC uspin_SEL_inPICount_Service_Update @Data,0,''", connection);
                command.Parameters.AddWithValue("@Data", postData);

                dataTable.Load(command.ExecuteReader());
                dataTable.TableName = "CountEntity";

                // Any returned row counts as success. The rows are normalised, but the reply below
                // is a fixed record with an empty RowStatus rather than the rows themselves.
                if (dataTable.Rows.Count != 0)
                {
                    foreach (DataRow row in dataTable.Rows)
                    {
                        if (row["UnitQty"].ToString() == "")
                        {
                            row["UnitQty"] = 0;
                        }
                    }
                    // The client tells success from failure by RowStatus: empty here,
                    // "LoginFailed" in the catch reply.
                    Context.Response.Write("{  \"CountEntity\":[  {  \"RowStatus\":\"\"" +
                        ",\"PICountItemID\":\"\",\"PICountNo\":\"\",\"CpnyID\":\"\",\"BatchNo\":\"\",\"PIItemNo\":\"\",\"ItemNo\":\"\"," +
                            "\"InvtID\":\"\",\"BinCode\":\"\",\"BarCode\":\"\",\"Descr\":\"\",\"CountQty\":\"0\",\"AvgCost\":\"0\"," +
                            "\"CountTotalCost\":\"0\",\"UnitQty\":\"0\",\"UnitID\":\"\",\"QtyPerUnit\":\"0\",\"CountedQty\":\"0\",\"VarianceQty\":\"0\"," +
                            "\"VarianceTotalCost\":\"\",\"Status\":\"\",\"ReasonTypeID\":\"\",\"ReasonTypeDescr\":\"\",\"BaseUnitID\":\"\",\"Cost\":\"0\"," +
                            "\"ExpireDate\":\"\",\"AvgTotalCost\":\"\",\"MaterialType\":\"\",\"MaterialTypeName\":\"\",\"HStatus\":\"0\"," +
                            "\"StandardPrice\":\"10\"}]}");
                }
                else
                {
                    // When no row comes back, the reply has a different shape: a Message object
                    // with retType "200" and fixed text, serialised by resultJson.
                    string retDesc = " Мэдээлэл олдсонгүй! ";
                    var objLog = new { retType = "200", retDesc = retDesc };
                    Context.Response.Write(resultJson.Serialize(new { Message = objLog }));

                }

            }
            catch (Exception)
            {

                // Written for any exception, including bad JSON, SQL errors and a failed login.
                Context.Response.Write("{  \"CountEntity\":[  {  \"RowStatus\":\"LoginFailed\"" +
                                          ",\"PICountItemID\":\"\",\"PICountNo\":\"\",\"CpnyID\":\"\",\"BatchNo\":\"\",\"PIItemNo\":\"\",\"ItemNo\":\"\"," +
                                              "\"InvtID\":\"\",\"BinCode\":\"\",\"BarCode\":\"\",\"Descr\":\"\",\"CountQty\":\"0\",\"AvgCost\":\"0\"," +
                                              "\"CountTotalCost\":\"0\",\"UnitQty\":\"0\",\"UnitID\":\"\",\"QtyPerUnit\":\"0\",\"CountedQty\":\"0\",\"VarianceQty\":\"0\"," +
                                              "\"VarianceTotalCost\":\"\",\"Status\":\"\",\"ReasonTypeID\":\"\",\"ReasonTypeDescr\":\"\",\"BaseUnitID\":\"\",\"Cost\":\"0\"," +
                                              "\"ExpireDate\":\"\",\"AvgTotalCost\":\"\",\"MaterialType\":\"\",\"MaterialTypeName\":\"\",\"HStatus\":\"0\"," +
                                              "\"StandardPrice\":\"10\"}]}");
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


        /// <summary>
        /// Looks up one inventory item by barcode and merges the two result sets into one JSON
        /// object with Inventory and InventoryDetail keys.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(UseHttpGet = true, ResponseFormat = ResponseFormat.Json)]
        public void getInInventoryInfo(string pName, string pPassword, string pBarCode)
        {
            connection = new SqlConnection(connetionString1);
            try
            {

                Context.Response.Clear();
                Context.Response.ContentType = "application/json";
                CheckUserLogin(pName, pPassword);
                connection.Open();
                isConnected = true;
                string strData = "<DataSet><BusinessObject>" +
                              "<FieldName>BarCode</FieldName>" +
                              "<Value>" + XmlText(pBarCode) + "</Value>" +
                                     "</BusinessObject>" +
                           "</DataSet>";
                SqlDataAdapter dataAdapter = new SqlDataAdapter();
                command = connection.CreateCommand();

                command.CommandText = "USE [InfinityERP] EXEC uspin_SEL_inInvetory_Service @Data,0,''";
                command.Parameters.AddWithValue("@Data", strData);
                dataAdapter.SelectCommand = command;
                DataSet dataSet = new DataSet();
                dataAdapter.Fill(dataSet);
                // Both names become keys in the merged reply, so the client relies on them.
                dataSet.Tables[0].TableName = "Inventory";
                dataSet.Tables[1].TableName = "InventoryDetail";

                if (dataSet.Tables[0].Rows.Count != 0)
                {

                    // Drops the closing brace of the first table's JSON so the second table's key
                    // can follow. Assuming {"Inventory" : [...]}, this leaves {"Inventory" :
                    // [...].
                    string strJson = GetJSONString(dataSet.Tables[0]);
                    strJson = strJson.Substring(0, strJson.Length - 1);
                    string strJson2 = "";
                    if (dataSet.Tables[1].Rows.Count > 0)
                    {
                        // Drops the opening brace of the second table's JSON and keeps the rest;
                        // Substring(1, Length - 1) covers everything to the end.
                        strJson2 = GetJSONString(dataSet.Tables[1]).Substring(1, GetJSONString(dataSet.Tables[1]).Length - 1);
                    }
                    else
                    {
                        // For an empty detail table, removes the first character and the last two,
                        // then appends "]}" so the text ends with a closed array followed by one
                        // brace.
                        strJson2 = GetJSONString(dataSet.Tables[1]).Substring(1, GetJSONString(dataSet.Tables[1]).Length - 3) + "]}";
                    }
                    // Removes the final brace. With rows, "InventoryDetail" : [...] is left, and
                    // the Write below produces {"Inventory" : [...],"InventoryDetail" : [...]}.
                    strJson2 = strJson2.Substring(0, strJson2.Length - 1);
                    Context.Response.Write(strJson + "," + strJson2 + "}");
                }
                else
                {
                    // No matching item returns an empty CountEntity array, not an empty Inventory
                    // array.
                    Context.Response.Write("{\"CountEntity\":[]}");
                }
            }
            catch
            {
                // On failure the marker is carried in InvtID, and the record keeps the same
                // two-key shape, with a fixed detail row.
                Context.Response.Write("{   \"Inventory\":[   {   \"InvtID\":\"LoginFailed\"" +
                                                 ", \"BarCode\":\"\", \"Descr\":\"\", \"BaseUnitID\":\"\", \"PrimaryBinCode\":\"\"," +
                                                 " \"VendID\":\"\", \"MaterialType\":\"\", \"VendName\":\"\", \"MaterialName\":\"\", \"POPrice\":\"0\",\"HandTotalQty\":\"0\"}   ], \"InventoryDetail\":[   {  \"SiteID\":\"00\",\"StandardPrice\":\"17500\",\"HandQty\":\"0\",\"SpecialPrice\":\"0\", \"SiteName\":\"Center\",\"ZoneID\":\"\"}]}");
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
        #endregion


        #region webService сонгосон нь (2018-07-20)
        /// <summary>
        /// Lists contracts for the calling user under fixed filters and returns them together with
        /// the available contract statuses, merged into one JSON object in the same way as the
        /// inventory lookup.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(UseHttpGet = true, ResponseFormat = ResponseFormat.Json)]
        public void getInInsuranceInfo(string pName, string pPassword)
        {
            // Uses connetionString rather than connetionString1, and the procedure runs in
            // InfinitySystem.
            connection = new SqlConnection(connetionString);
            try
            {

                Context.Response.Clear();
                Context.Response.ContentType = "application/json";
                CheckUserLogin(pName, pPassword);
                connection.Open();
                isConnected = true;
                // Fixed flags and status -1 are sent together with a date range from the first of
                // January of the current year to today. For any day in year Y, BeginDate is
                // Y.01.01, because "01.01" in the format string is copied literally. The
                // permission block passes pName, escaped, as UserID with a fixed screen and
                // company.
                string strData = @"<NewDataSet>
                                      <BusinessObject>
                                        <FieldName>isShowChangedContract</FieldName>
                                        <Value>N</Value>
                                      </BusinessObject>
                                      <BusinessObject>
                                        <FieldName>IsShowVoidContract</FieldName>
                                        <Value>N</Value>
                                      </BusinessObject>
                                      <BusinessObject>
                                        <FieldName>StatusPermission</FieldName>
                                        <Value>Y</Value>
                                      </BusinessObject>
                                      <BusinessObject>
                                        <FieldName>AgentPayType</FieldName>
                                        <Value>--Бүгд--</Value>
                                      </BusinessObject>
                                      <BusinessObject>
                                        <FieldName>Status</FieldName>
                                        <Value>-1</Value>
                                      </BusinessObject>
                                      <BusinessObject>
                                        <FieldName>EndDate</FieldName>
                                        <Value>" + DateTime.Today.ToString("yyyy.MM.dd") + @"</Value>
                                      </BusinessObject>
                                      <BusinessObject>
                                        <FieldName>BeginDate</FieldName>
                                        <Value>" + DateTime.Today.ToString("yyyy.01.01") + @"</Value>
                                      </BusinessObject>
                                    <Permission><ScreenID>IS00026</ScreenID><UserID>" + XmlText(pName) + "</UserID><CpnyID>BODI</CpnyID></Permission></NewDataSet>";
                SqlDataAdapter dataAdapter = new SqlDataAdapter();
                command = connection.CreateCommand();

                // USE switches the batch to InfinitySystem so that this procedure resolves there.
                command.CommandText = "USE [InfinitySystem] EXEC uspis_BRWS_isContractBase_SERVICE @Data,0,''";
                command.Parameters.AddWithValue("@Data", strData);
                dataAdapter.SelectCommand = command;
                DataSet dataSet = new DataSet();
                dataAdapter.Fill(dataSet);
                dataSet.Tables[0].TableName = "InsuranceEntity";
                dataSet.Tables[1].TableName = "ContractStatus";

                if (dataSet.Tables[0].Rows.Count != 0)
                {

                    // Same splice as in the inventory lookup: the first table loses its closing
                    // brace, the second loses its opening brace and final brace, and the Write
                    // joins them with a comma inside one object.
                    string strJson = GetJSONString(dataSet.Tables[0]);
                    strJson = strJson.Substring(0, strJson.Length - 1);
                    string strJson2 = "";
                    if (dataSet.Tables[1].Rows.Count > 0)
                    {
                        strJson2 = GetJSONString(dataSet.Tables[1]).Substring(1, GetJSONString(dataSet.Tables[1]).Length - 1);
                    }
                    else
                    {
                        strJson2 = GetJSONString(dataSet.Tables[1]).Substring(1, GetJSONString(dataSet.Tables[1]).Length - 3) + "]}";
                    }
                    strJson2 = strJson2.Substring(0, strJson2.Length - 1);
                    Context.Response.Write(strJson + "," + strJson2 + "}");
                }
                else
                {
                    // With no contracts, both keys are sent with empty arrays.
                    Context.Response.Write("{\"InsuranceEntity\" : [],\"ContractStatus\" : []}");
                }
            }
            catch
            {
                // The failure record puts "LoginFailed" in ContractNo; all the other values are
                // fixed literals.
                Context.Response.Write("{\"InsuranceEntity\" : [{\"ActualAmt\" : \"10500000000\",\"PremiumAmt\" : \"4458300.00\","+
                                        "\"PaidAmt\" : \"4458300.0000\",\"DiffAmt\" : \"0.00\",\"ContractNo\" : \"LoginFailed\","+
                                        "\"ContractDate\" : \"2018.05.25\",\"SiteID\" : \"14\",\"AgentName\" : \"Агент\","+
                                        "\"StatusName\" : \"Хуульч хүлээлт\",\"CustName\" : \"ЖИШЭЭ КОМПАНИ\","+
                                        "\"ContractAmt\" : \"4458300.00\",\"ProductName\" : \"Sample global  Healthcare эрүүл мэндийн даатгал\","+
                                        "\"ItemCount\" : \"1\",\"ProductID\" : \"2002\"}],\"ContractStatus\" : [{\"Status\" : \"H\","+
                                        "\"StatusName\" : \"Гэрээлж байна\"}]}");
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


        /// <summary>
        /// Sets the status of one contract. The reply tells the result only through ContractNo in
        /// the first InsuranceEntity record: "Success", "LoginFailed", or an empty array when no
        /// row comes back.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(UseHttpGet = true, ResponseFormat = ResponseFormat.Json)]
        public void Update_InsuranceStatus(string pName, string pPassword, string pContractNo, string pStatus)
        {
            connection = new SqlConnection(connetionString);
            try
            {

                Context.Response.Clear();
                Context.Response.ContentType = "application/json";
                CheckUserLogin(pName, pPassword);
                connection.Open();
                isConnected = true;
                string strData = @"<NewDataSet>
                                      <BusinessObject>
                                        <FieldName>ContractNo</FieldName>
                                        <Value>"+XmlText(pContractNo)+@"</Value>
                                      </BusinessObject>
                                      <BusinessObject>
                                        <FieldName>Status</FieldName>
                                        <Value>"+XmlText(pStatus)+@"</Value>
                                      </BusinessObject>
                                  </NewDataSet>";
                SqlDataAdapter dataAdapter = new SqlDataAdapter();
                command = connection.CreateCommand();

                command.CommandText = "USE [InfinitySystem] EXEC uspis_BRWS_isContractBase_SERVICE_Update @Data,0,''";
                command.Parameters.AddWithValue("@Data", strData);
                dataAdapter.SelectCommand = command;
                DataSet dataSet = new DataSet();
                // The update procedure is run through Fill because it returns a result set;
                // whether that first table has any rows decides the reply.
                dataAdapter.Fill(dataSet);
                

                if (dataSet.Tables[0].Rows.Count != 0)
                {
                    // The success reply is a fixed literal with the same shape as a contract
                    // listing; only ContractNo differs from the failure reply.
                    Context.Response.Write("{\"InsuranceEntity\" : [{\"ActualAmt\" : \"10500000000\",\"PremiumAmt\" : \"4458300.00\"," +
                                        "\"PaidAmt\" : \"4458300.0000\",\"DiffAmt\" : \"0.00\",\"ContractNo\" : \"Success\"," +
                                        "\"ContractDate\" : \"2018.05.25\",\"SiteID\" : \"14\",\"AgentName\" : \"Агент\"," +
                                        "\"StatusName\" : \"Хуульч хүлээлт\",\"CustName\" : \"ЖИШЭЭ КОМПАНИ\"," +
                                        "\"ContractAmt\" : \"4458300.00\",\"ProductName\" : \"Sample global  Healthcare эрүүл мэндийн даатгал\"," +
                                        "\"ItemCount\" : \"1\",\"ProductID\" : \"2002\"}],\"ContractStatus\" : [{\"Status\" : \"H\"," +
                                        "\"StatusName\" : \"Гэрээлж байна\"}]}");
                }
                else
                {
                    // No returned row is reported as empty arrays, which the client has to treat
                    // as the update not being applied.
                    Context.Response.Write("{\"InsuranceEntity\" : [],\"ContractStatus\" : []}");
                }
            }
            catch
            {

                // Any exception, including a failed CheckUserLogin or an SQL error, produces this
                // record with "LoginFailed" in ContractNo.
                Context.Response.Write("{\"InsuranceEntity\" : [{\"ActualAmt\" : \"10500000000\",\"PremiumAmt\" : \"4458300.00\"," +
                                        "\"PaidAmt\" : \"4458300.0000\",\"DiffAmt\" : \"0.00\",\"ContractNo\" : \"LoginFailed\"," +
                                        "\"ContractDate\" : \"2018.05.25\",\"SiteID\" : \"14\",\"AgentName\" : \"Агент\"," +
                                        "\"StatusName\" : \"Хуульч хүлээлт\",\"CustName\" : \"ЖИШЭЭ КОМПАНИ\"," +
                                        "\"ContractAmt\" : \"4458300.00\",\"ProductName\" : \"Sample global  Healthcare эрүүл мэндийн даатгал\"," +
                                        "\"ItemCount\" : \"1\",\"ProductID\" : \"2002\"}],\"ContractStatus\" : [{\"Status\" : \"H\"," +
                                        "\"StatusName\" : \"Гэрээлж байна\"}]}");
            }
            finally
            {
                // Closes only a connection that opened; if the failure came before Open, there is
                // nothing to release.
                if (isConnected == true)
                {
                    isConnected = false;
                    command.Dispose();
                    connection.Close();
                }
            }
        }

        #endregion
    }
}
