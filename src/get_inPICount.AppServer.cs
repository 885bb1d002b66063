/*
 * Reads the server settings from ERPConfig.xml and logs a user in to a remote application server
 * through a CGlobalsERP object. Most helpers take a token and look up a cached CGlobalsERP session
 * under it. They append a Permission block to the caller's XML and run MobileServer queries,
 * stored procedures, permission checks and file or report downloads on the remote server. All
 * remote calls share one static lock. Results are written into the HTTP response as JSON CResult
 * objects; generated PDFs and downloaded files are put in the cache, and only a new token is
 * returned for them.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.IO;
using System.Web.Script.Serialization;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Web.Caching;
using Infinity.Shared.C.Globals;
using Infinity.Shared.C.Security;
using Infinity.SM.C.Admin;
using Infinity.SM.Entity;
using DevExpress.XtraReports.UI;
using DevExpress.XtraReports.Parameters;
using Shared.Library;
using System.Data.SqlClient;
using Shared.Entity;
using Newtonsoft.Json;




namespace inPICountService
{
    public partial class get_inPICount : System.Web.Services.WebService
    {
        /// <summary>
        /// Filled by ReadConfig. InitGlobals reads the Server, Port and CpnyID columns of row 0 of
        /// table 0, so ReadConfig must have returned true first, or that indexing throws.
        /// </summary>
        private DataSet _ERPConfig = new DataSet();
        /// <summary>
        /// Used only by the error path of GetJSONString.
        /// </summary>
        private JavaScriptSerializer resultJson = new JavaScriptSerializer();

        /// <summary>
        /// Both strings are read from web.config when an instance is constructed; if either named
        /// entry is missing, the indexer returns null and construction fails.
        /// </summary>
        string connetionString = System.Web.Configuration.WebConfigurationManager.ConnectionStrings["connetionString"].ConnectionString;
        string connetionString1 = System.Web.Configuration.WebConfigurationManager.ConnectionStrings["connetionString1"].ConnectionString;
        /// Establish connection to the application server

        #region User Login

        private CGlobalsERP InitGlobals()
        {
            // Builds a fresh, not yet connected CGlobalsERP from the loaded configuration;
            // AppServerLogin must run on it before it can execute anything.
            CGlobalsERP _globals = new CGlobalsERP();
            _globals.ConnectionMode = Shared.Library.EnumConnectionMode.IISWCF;

            // Init runs before the remote settings below are assigned, so the values set after it
            // are the ones in effect.
            _globals.Init(false);

            _globals.Remote.IP = _ERPConfig.Tables[0].Rows[0]["Server"].ToString();
            _globals.Remote.Port = Convert.ToInt32(_ERPConfig.Tables[0].Rows[0]["Port"]);
            _globals.AppName = "InfinityERP";
            // 10,000,000 seconds is about 115.7 days (10,000,000 / 86,400).
            _globals.Remote.TimeOutSeconds = 10000000;
            _globals.Remote.Key = "YOUR_REMOTE_KEY";

            _globals.ProgID = "ERP";
            // Taken from the static mVersion field declared at the end of the class.
            _globals.VersionID = mVersion;
            _globals.CompanyID = _ERPConfig.Tables[0].Rows[0]["CpnyID"].ToString();
            _globals.LoggedTerminal = new Infinity.Shared.C.Globals.CLoggedTerminal();
            // Empty site and terminal values are passed to Login as they are; the site fields are
            // filled in from the login result.
            _globals.LoggedTerminal.SiteID = "";
            _globals.LoggedTerminal.TerminalNo = "";

            return _globals;
        } 

        #endregion
        /// <summary>
        /// Testing the connection to the application server
        /// </summary>
        /// <returns></returns>
        private string appServerConnection(string uname, string pass)
        {
            try
            {               

                return "success";
            }
            catch (Exception exc)
            {
                return exc.ToString();
            }
        }
        
        /// <summary>
        /// Application server constants
        /// </summary>
        
        #region Constants handling

        private void LoadConstants(CGlobalsERP _globals)
        {
            // Runs GetListConstants with no arguments. When retData is null, _Constants keeps its
            // old value, so GetSystemConstants then reports that nothing was found.
            CResult _result = _globals.Remote.Execute("Infinity.Shared.S.Globals", "CGlobals", "GetListConstants", "", 200, new object[] { }, _globals.ConnectionMode);
            if (_result.retData != null)
            {
                // retData is cast to DataSet, and only its first table is kept.
                _Constants = ((DataSet)_result.retData).Tables[0];
            }
        }

        #endregion

        #region Login zone

        /// <summary>
        /// Returns "success" or an error text. The text is the Connect message, or the retDesc of a
        /// failed Login or GetEntity call. On success it fills _globals with the trimmed UserID,
        /// the site details, IsLogged and LoggedSysuser.
        /// </summary>
        private string AppServerLogin(CGlobalsERP _globals, string uname, string pass)
        {
            // An empty string from Connect counts as a successful connection; any other text is
            // returned as the error.
            string strConnRes = _globals.Remote.Connect(_globals.Remote.IP, _globals.Remote.Port);
            if (strConnRes == "")
            {
                //Calling authentication
                CResult _result = new CUserAccess(_globals).Login(_globals.ProgID, _globals.CompanyID, _globals.LoggedTerminal.SiteID, _globals.LoggedTerminal.TerminalNo, _globals.SystemDate, uname, pass, _globals.ConnectionMode);
                if (_result.retType != ResultType.Success)
                {
                    return _result.retDesc;
                }

                // UserID is read back after Login and trimmed before it becomes the key for
                // GetEntity below.
                _globals.UserID = _globals.UserID.Trim();
                // retParams must be an object array with at least five entries, in the order
                // SiteNameMon, SiteNameEng, IsLocked, CurrentDate, LastDate; fewer entries throw.
                _globals.LoggedTerminal.SiteNameMon = CShared.ToStr(((object[])_result.retParams)[0]);
                _globals.LoggedTerminal.SiteNameEng = CShared.ToStr(((object[])_result.retParams)[1]);
                _globals.LoggedTerminal.IsLocked = CShared.ToBool(((object[])_result.retParams)[2]);
                _globals.LoggedTerminal.CurrentDate = CShared.ToStr(((object[])_result.retParams)[3]);
                _globals.LoggedTerminal.LastDate = CShared.ToStr(((object[])_result.retParams)[4]);

                // Set connection status to live
                _globals.Remote.IsLogged = true;

                //System user details
                _result = new CSysUserCont(_globals).GetEntity(_globals.UserID);
                if (_result.retType != ResultType.Success)
                {
                    return _result.retDesc;
                }

                // ExecuteQuery needs LoggedSysuser later for EmpFLName and EmpCode, and
                // CheckPermissions needs it for UserID.
                _globals.LoggedSysuser = (CSysUser)_result.retData;
            }
            else
            {
                return strConnRes;
            }

            return "success";
        } 

        /// <summary>
        /// Signs in with the name and password that a mobile method receives, and signs out again.
        /// Throws when they are refused, so that the method answers its own failure.
        /// </summary>
        private void CheckUserLogin(string uname, string pass)
        {
            // ReadConfig has to come before InitGlobals, because InitGlobals indexes into
            // _ERPConfig.
            if (!ReadConfig()) throw new Exception("Тохиргооны мэдээлэл олдсонгүй.");
            CGlobalsERP _globals = InitGlobals();
            try
            {
                // The session here is local and is never cached, so no token comes from this
                // check. The finally block disconnects after both success and failure.
                string reslt = AppServerLogin(_globals, uname, pass);
                if (reslt != "success") throw new Exception(reslt);
            }
            finally
            {
                _globals.Remote.Disconnect();
            }
        }
        #endregion

        #region process control

        private string GenerateToken()
        {
            // The 16 GUID bytes become 32 lowercase hex characters, two per byte (0x0A gives
            // "0a"). The result is used as a cache key.
            byte[] time = Guid.NewGuid().ToByteArray();
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < time.Length; i++)
            {
                sb.Append(time[i].ToString("x2"));
            }
            return sb.ToString();
        }

        private static string XmlText(object value)
        {
            // Convert.ToString(null) gives an empty string. Escape replaces <, >, &, " and ' with
            // entities, so "A&B" becomes "A&amp;B", and values can be placed in the hand-built XML
            // elements.
            return System.Security.SecurityElement.Escape(Convert.ToString(value));
        }

        private bool ReadConfig()
        {
            // Looks for ERPConfig.xml in the site's bin folder and returns false when the file is
            // missing or holds no table rows.
            string configPath = Path.Combine(Server.MapPath("~/bin"), "ERPConfig.xml");
            if (!File.Exists(configPath)) return false;

            _ERPConfig.ReadXml(configPath);

            if (_ERPConfig.Tables.Count == 0 || _ERPConfig.Tables[0].Rows.Count == 0)
                return false;

            return true;
        }

        private bool CheckLogin(string token, out CGlobalsERP _globals)
        {
            // A missing or expired entry, or a value of another type, gives null, so callers
            // answer with code 101.
            _globals = Context.Cache[token] as CGlobalsERP;
            return _globals != null;
        }

        #endregion

        #region Base functions to execute a call to the application server

        /// <summary>
        /// Executes a query because the QueryID (smServerQuery.QueryID) was received from the user interface.
        /// </summary>
        /// <param name="token">Token obtained at user login.</param>
        /// <param name="QueryID">Query ID in the smServerQuery object.</param>
        /// <param name="XmlParams">XML string to be sent to the query statement as a structure in the format below.
        /// <NewDataSet><BusinessObject><BranchCode>1</BranchCode></BusinessObject></NewDataSet></param>
        /// <param name="ScreenID">Screen number to be included in the query statement. Item key with ##Screen## Replace string</param>
        /// <returns>CResult</returns>
        private CResult ExecuteQuery(string token, string QueryID, string ModuleId, string XmlParams = "<NewDataSet/>", string ScreenID = "")
        {
            if (CheckLogin(token, out CGlobalsERP _globals))
            {
                // The Permission block ends with the closing NewDataSet tag, so it replaces the
                // caller's closing tag rather than being inserted before it.
                string sParams = string.Format("<Permission><ScreenID>{0}</ScreenID><UserID>{1}</UserID><UserName>{2}</UserName><EmpCode>{3}</EmpCode><CpnyID>{4}</CpnyID></Permission></NewDataSet>",
                        XmlText(ScreenID), XmlText(_globals.UserID), XmlText(_globals.LoggedSysuser.EmpFLName), XmlText(_globals.LoggedSysuser.EmpCode), XmlText(_globals.CompanyID));
                // An empty dataset is matched ignoring spaces and case, so "<newdataset />"
                // counts. Otherwise every "</NewDataSet>" is replaced, and the block becomes the
                // last child: "<NewDataSet><BusinessObject>…</BusinessObject></NewDataSet>"
                // becomes "…</BusinessObject><Permission>…</Permission></NewDataSet>". The replace
                // is case-sensitive, so a closing tag in other casing gets no block.
                if (XmlParams.Replace(" ", "").ToUpper() == "<NEWDATASET/>")
                    XmlParams = "<NewDataSet>" + sParams;
                else
                    XmlParams = XmlParams.Replace("</NewDataSet>", sParams);

                CResult _result;
                // lockObj is static, so remote calls from all instances in the process run one at
                // a time. The 300 ms sleep inside the lock adds at least that much to each call
                // and spaces calls that follow one another.
                lock (lockObj)
                {
                    // Arguments go in the order QueryID, ModuleId, XmlParams. ExecuteStoredProc
                    // sends ProcName, XmlParams, ModuleId instead.
                    _result = _globals.Remote.Execute("Infinity.Shared.S.Txn",
                         "MobileServer",
                         "ExecuteQuery", "", 200,
                         new object[] { QueryID, ModuleId, XmlParams }, _globals.ConnectionMode);
                    Thread.Sleep(300);

                }
                return _result;
            }
            // Code 101 with this message is the answer for an unknown or expired token throughout
            // the file.
            return new CResult(101, "Дахин нэвтэрнэ үү.");
        }
        /// <summary>
        /// It is executed in a way to call the application server GetObject function.
        /// </summary>
        /// <param name="token">Token received at login.</param>
        /// <param name="ProcName">Name of the stored procedure to be executed.</param>
        /// <param name="XmlParams">XML string in the format below at the input of the stored procedure.
        /// <NewDataSet><BusinessObject><BranchCode>1</BranchCode></BusinessObject></NewDataSet></param>
        /// <param name="ScreenID">Screen number to be included in the stored procedure.</param>
        /// <returns>CResult -> retData -> DataSet</returns>
        private CResult ExecuteStoredProc(string token, string ProcName, string ModuleId, string XmlParams = "<NewDataSet/>", string ScreenID = "")
        {
            if (CheckLogin(token, out CGlobalsERP _globals))
            {
                // Same merge rules as ExecuteQuery, but this Permission block carries only
                // ScreenID, UserID and CpnyID.
                if (XmlParams.Replace(" ", "").ToUpper() == "<NEWDATASET/>")
                    XmlParams = string.Format("<NewDataSet><Permission><ScreenID>{0}</ScreenID><UserID>{1}</UserID><CpnyID>{2}</CpnyID></Permission></NewDataSet>", XmlText(ScreenID), XmlText(_globals.UserID), XmlText(_globals.CompanyID));
                else
                    XmlParams = XmlParams.Replace("</NewDataSet>", string.Format("<Permission><ScreenID>{0}</ScreenID><UserID>{1}</UserID><CpnyID>{2}</CpnyID></Permission></NewDataSet>", XmlText(ScreenID), XmlText(_globals.UserID), XmlText(_globals.CompanyID)));

                CResult _result;
                lock (lockObj)
                {
                    _result = _globals.Remote.Execute("Infinity.Shared.S.Txn",
                        "MobileServer",
                        "ExecuteStoredProcedure", "", 200,
                        new object[] { ProcName, XmlParams, ModuleId }, _globals.ConnectionMode);
                    Thread.Sleep(300);
                }
                return _result;
            }
            return new CResult(101, "Дахин нэвтэрнэ үү.");
        }

        /// <summary>
        /// Catches the query information sent from the applications front end.
        /// </summary>
        /// <param name="token"></param>
        /// <param name="QueryID"></param>
        /// <returns></returns>
        private CResult GetQueryDetail(string token, string QueryID)
        {
            // The QueryID is escaped into the XML; ExecuteQuery then adds the Permission block
            // with an empty ScreenID.
            string XmlParams = "<NewDataSet><QueryDetail><QueryID>" + XmlText(QueryID) + "</QueryID></QueryDetail></NewDataSet>";
            return ExecuteQuery(token, "SS_GET_QueryDetail", "SM", XmlParams);
        }

        private CResult GetSystemConstants(string token, string ConstType)
        {
            if (CheckLogin(token, out CGlobalsERP _globals))
            {
                lock (lockObj)
                {
                    // The null check and the load both happen while lockObj is held, so callers
                    // under this lock do not load the constants at the same time.
                    if (_Constants == null)
                        LoadConstants(_globals);
                    Thread.Sleep(300);
                }
                // Still null after the load attempt means the remote call gave no data.
                if (_Constants == null)
                    return new CResult(int.MaxValue, "Мэдээлэл олдсонгүй.");

                // Single quotes are doubled for the Select expression, so O'Brien becomes
                // 'O''Brien'. A null ConstType filters on an empty string.
                DataRow[] drs = _Constants.Select("ConstType = '" + (ConstType ?? "").Replace("'", "''") + "'");
                // With no match, Clone supplies an empty table with the same schema, so the
                // projection still works. The result is named after ConstType and keeps only the
                // four listed columns, duplicate rows included.
                return new CResult(0, "", (drs.Length > 0 ? drs.CopyToDataTable() : _Constants.Clone()).DefaultView.ToTable(ConstType, false, new string[] { "ConstKey", "ValueNum", "ValueStr1", "ValueStr2" }));
            }
            return new CResult(101, "Дахин нэвтэрнэ үү.");
        }
        #endregion

        #region Function for report generation

        /// <summary>
        /// Writes its outcome straight to the response instead of returning it. It looks up the
        /// report, runs its stored procedure, fetches the layout, renders a PDF and sends back a
        /// cache token.
        /// </summary>
        private void GenerateReport(string token, string ReportID, string Suffix, string XmlParam)
        {
            if (CheckLogin(token, out CGlobalsERP _globals))
            {

                // The first row of the result must supply ReportName, ObjName (the stored
                // procedure) and ModuleName.
                CResult _result = ExecuteQuery(token, "SS_RPT_GetReport", "SM", "<NewDataSet><BusinessObject><ReportID>" + XmlText(ReportID) + "</ReportID></BusinessObject></NewDataSet>");
                if (_result.retType != ResultType.Success)
                {
                    SendResult(_result);
                    return;
                }

                DataSet dsReport = _result.retData as DataSet;
                if (dsReport == null || dsReport.Tables.Count == 0)
                {
                    SendError(int.MaxValue, "Тайлангийн мэдээллийг авахад алдаа гарлаа.");
                    return;
                }

                if (dsReport.Tables[0].Rows.Count == 0)
                {
                    SendError(int.MaxValue, "< " + ReportID + " > кодтой тайлангийн мэдээлэл олдсонгүй.");
                    return;
                }

                // Suffix is appended to the name, so "Sales" with "_A" gives "Sales_A"; a database
                // null gives an empty name before the suffix.
                string report_name = dsReport.Tables[0].Rows[0]["ReportName"]?.ToString() + Suffix;
                string stored_proc = dsReport.Tables[0].Rows[0]["ObjName"].ToString();
                string module_id = dsReport.Tables[0].Rows[0]["ModuleName"].ToString();

                // XmlParam is passed as the caller gave it; ExecuteStoredProc appends the
                // Permission block with an empty ScreenID.
                _result = ExecuteStoredProc(token, stored_proc, module_id, XmlParam);
                if (_result.retType != ResultType.Success)
                {
                    SendResult(_result);
                    return;
                }

                // The stored procedure's DataSet becomes the report's data source below.
                dsReport = _result.retData as DataSet;
                lock (lockObj)
                {
                    _result = _globals.Remote.Execute("Infinity.Shared.S.Txn", "MobileServer", "GetReportStream", "", 200, new object[] { ReportID, report_name, "N", "SM" }, _globals.ConnectionMode);
                    Thread.Sleep(300);
                }

                if (_result.retType != ResultType.Success)
                {
                    SendResult(_result);
                    return;
                }

                // retParams[0] must hold the layout as a byte array.
                byte[] layoutBytes = (byte[])((object[])_result.retParams)[0];
                using (MemoryStream memStream = new MemoryStream(layoutBytes))
                {
                    XtraReport rptViewer = new XtraReport();
                    rptViewer.LoadLayout(memStream);
                    // The hidden avatarUrl parameter carries the physical path of the avatars
                    // folder.
                    rptViewer.Parameters.Add(new Parameter() { Name = "avatarUrl", Type = typeof(string), Value = Server.MapPath("~/avatars"), Visible = false });
                    rptViewer.DataSource = dsReport;
                    rptViewer.CreateDocument();
                    using (MemoryStream pdfStream = new MemoryStream())
                    {
                        rptViewer.ExportToPdf(pdfStream);
                        string memToken = GenerateToken();
                        // The PDF stays in the cache for exactly 5 minutes. NotRemovable keeps it
                        // from being evicted under memory pressure before then. The client
                        // receives only the token, not the bytes.
                        Context.Cache.Add(memToken, pdfStream.ToArray(), null, System.DateTime.Now.AddMinutes(5), System.Web.Caching.Cache.NoSlidingExpiration, System.Web.Caching.CacheItemPriority.NotRemovable, null);
                        SendData(memToken);
                    }
                }
            }
            else
                SendError(101, "Дахин нэвтэрнэ үү.");
        }

        private void GenerateFile(string token, string FilePath)
        {
            if (CheckLogin(token, out CGlobalsERP _globals))
            {
                CResult _result;
                lock (lockObj)
                {
                    // This call goes to a different assembly and class than the MobileServer
                    // calls, and it passes no connection mode.
                    _result = _globals.Remote.Execute("Infinity.GL.S.Txn", "ComClass", "FileProc", "Sys_Execution", 40, new object[] { "Download", new object[] { FilePath } });
                    Thread.Sleep(300);
                }
                if (_result.retType != ResultType.Success)
                {
                    SendResult(_result);
                    return;
                }
                string fileToken = GenerateToken();
                // retData must be a byte array or the cast throws; it is cached and returned by
                // token just like the report PDF.
                Context.Cache.Add(fileToken, (byte[])_result.retData, null, System.DateTime.Now.AddMinutes(5), System.Web.Caching.Cache.NoSlidingExpiration, System.Web.Caching.CacheItemPriority.NotRemovable, null);
                SendData(fileToken);
            }
            else
                SendError(101, "Дахин нэвтэрнэ үү.");
        }
        #endregion
        /// <summary>
        /// Checks user permissions.
        /// </summary>
        /// <param name="token">Web token</param>
        /// <returns></returns>
        private CResult CheckPermissions(string token)
        {
            // Only the first "screen" header value is used. Without the header, a default CResult
            // with an empty DataTable array is returned before the token is checked.
            string[] screens = Context.Request.Headers.GetValues("screen");
            if (screens == null || screens.Length < 1)
                return new CResult() { retData = new DataTable[0] };

            if (CheckLogin(token, out CGlobalsERP _globals))
            {
                // Screen nemlteg ogno
                CResult _result = ExecuteStoredProc(token, "uspsm_SEL_smScreenByFormNames", "SM",
                              "<NewDataSet><smScreen><FormNames>" + XmlText(screens[0]) + "</FormNames></smScreen></NewDataSet>");
                if (_result.retType != ResultType.Success)
                    return _result;

                DataSet ds = _result.retData as DataSet;
                if (ds == null || ds.Tables.Count < 1)
                    return new CResult(int.MaxValue, "Эрхийн тохиргоог татахад алдаа гарлаа.");

                CPermissions cPermission = new CPermissions();
                // Adds one request entry for each screen row, with every flag false, for the
                // remote CheckPermissions call to fill in.
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    cPermission.Add(new CPermission()
                    {
                        UserID = _globals.LoggedSysuser.UserID,
                        NameSpace = row["NameSpace"].ToString(),
                        FormName = row["FormName"].ToString(),
                        InsertPermission = false,
                        DeletePermission = false,
                        ReadPermission = false,
                        ExecutePermission = false,
                        ModifyPermission = false,
                        IsObjectValid = false,
                        ObjectName = "",
                        ObjectValue = ""
                    });

                }

                lock (lockObj)
                {
                    _result = _globals.Remote.Execute("Infinity.Shared.S.Security", "CUserPermission", "CheckPermissions", "", 1, new object[] { cPermission }, _globals.ConnectionMode);
                    Thread.Sleep(300);
                }

                if (_result.retType != ResultType.Success)
                    return _result;

                // The returned collection replaces the request collection, and its flags are the
                // user's actual rights.
                cPermission = (CPermissions)_result.retData;
                // Builds one table per returned permission, named after its FormName, with a
                // single row of five bools. Two forms give two one-row tables.
                DataTable[] dts = new DataTable[cPermission.Count];
                for (int i = 0; i < cPermission.Count; i++)
                {
                    dts[i] = new DataTable(cPermission[i].FormName);
                    dts[i].Columns.AddRange(new DataColumn[]{ new DataColumn("ReadPermission", typeof(bool)),
                                                                                          new DataColumn("InsertPermission",typeof(bool)),
                                                                                          new DataColumn("ModifyPermission",typeof(bool)),
                                                                                          new DataColumn("DeletePermission",typeof(bool)),
                                                                                          new DataColumn("ExecutePermission",typeof(bool))});
                    dts[i].Rows.Add(new object[] { cPermission[i].ReadPermission, cPermission[i].InsertPermission, cPermission[i].ModifyPermission, cPermission[i].DeletePermission, cPermission[i].ExecutePermission });
                }
                // Only retData is replaced; the remote result's other fields are returned
                // unchanged.
                _result.retData = dts;
                return _result;
            }
            return new CResult(101, "Дахин нэвтэрнэ үү.");
        }
        #region Static functions

        /// <summary>
        /// Converts the resulting CResult structure into a JSON string and sends it back to the corresponding string.
        /// </summary>
        /// <param name="result">CResult object</param>
        private void SendResult(CResult result)
        {
            string jsonString = JsonConvert.SerializeObject(result);
            // Clear discards output already buffered, so the JSON written here is all that is left
            // in the buffered response.
            Context.Response.Clear();
            Context.Response.ContentType = "application/json";
            Context.Response.Write(jsonString);
        }

        /// <summary>
        /// Send an error message to the requested JSON string.
        /// </summary>
        /// <param name="errorno">Error code</param>
        /// <param name="desc">Summary of the error</param>
        private void SendError(int errorno, string desc)
        {
            SendResult(new CResult(errorno, desc));
        }
        /// <summary>
        /// Sends requested information in JSON string format to the front end of the application.
        /// </summary>
        /// <param name="data"></param>
        private void SendData(object data)
        {
            SendResult(new CResult(0, "", data));
        }

        /// <summary>
        /// Builds a per-row template of "Caption" : "Caption{i}¾" pairs and replaces each
        /// placeholder with the row's value. With columns Name and Age, the row ("Bo", 5) gives
        /// {"Name" : "Bo","Age" : "5"}. Every value is emitted as a string, with single quotes
        /// removed.
        /// </summary>
        public string GetJSONString(DataTable table)
        {
            try
            {
                DataTable dt = table;
                StringBuilder sb = new StringBuilder(dt.Columns.Count * 5);
                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    sb.AppendFormat("\"{0}\" : \"{0}{1}¾\",", dt.Columns[i].Caption, i);
                }
                // Drops the trailing comma. With zero columns the buffer is empty, Remove throws,
                // and the catch block answers instead.
                sb.Remove(sb.Length - 1, 1);
                StringBuilder sbL = new StringBuilder(dt.Rows.Count * 5);
                sbL.Append("{\"");
                sbL.Append(dt.TableName);
                sbL.Append("\" : [");
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    string tmp = sb.ToString();
                    sbL.Append("{");
                    for (int j = 0; j < dt.Columns.Count; j++)
                    {
                        tmp = tmp.Replace(dt.Columns[j] + j.ToString() + "¾", HttpUtility.JavaScriptStringEncode(dt.Rows[i][j].ToString().Replace("'", "")));
                    }
                    sbL.Append(tmp + "},");
                }
                // The trailing comma is removed only when rows were written, so a table with no
                // rows gives {"Name" : []}.
                if (dt.Rows.Count > 0)
                    sbL.Remove(sbL.Length - 1, 1);
                sbL.Append("]}");
                return sbL.ToString();
            }
            catch (Exception ex)
            {
                // Errors are wrapped as {"Message":{"retType":"103","retDesc":…}}.
                var m = new { retType = "103", retDesc = ex.ToString() };
                return resultJson.Serialize(new { Message = m });
            }

        }

        /// <summary>
        /// Emits an array with one object per row, keyed by ColumnName. Unlike GetJSONString, each
        /// value keeps its own type when JavaScriptSerializer writes it.
        /// </summary>
        public string ConvertDataTabletoString(DataTable dt)
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            Dictionary<string, object> row;
            foreach (DataRow dr in dt.Rows)
            {
                row = new Dictionary<string, object>();
                foreach (DataColumn col in dt.Columns)
                {
                    row.Add(col.ColumnName, dr[col]);
                }
                rows.Add(row);
            }
            return serializer.Serialize(rows);
        }


        #endregion
        #region Web API


        public bool isConnected = false;
        /// <summary>
        /// Static, and copied into VersionID by InitGlobals.
        /// </summary>
        public static string mVersion = "3.3.0.2";
        /// <summary>
        /// One lock object shared by every instance in the application domain, used around each
        /// remote call.
        /// </summary>
        private static readonly object lockObj = new object();

        #endregion
    }
}
