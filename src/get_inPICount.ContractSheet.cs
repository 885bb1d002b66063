/*
 * Builds the data for a contract screen and a sheet screen, and saves contracts, through JSON web
 * methods that each share one helper path. Every method calls ExecuteQuery, ExecuteStoredProc or
 * GetSystemConstants with a query name and an XML request, and checks the returned CResult. On any
 * failure it passes that result to SendResult or calls SendError, then returns at once. On success
 * it collects named DataTables into a DataSet for SendData. Saving runs in a fixed order: login
 * check, Contract_Validate, a header query that returns the contract number, then a second query
 * that stores the items carrying that number.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security;
using System.Web;
using System.Web.Services;
using System.Web.Script.Serialization;
using System.Xml.Linq;
using Newtonsoft.Json;
using DevExpress.Utils.Extensions;
using Infinity.Shared.C.Globals;
using Shared.Entity;
using Shared.Library;

namespace inPICountService
{
    public partial class get_inPICount : WebService
    {
        /// <summary>
        /// Loads every lookup table that both screens need, in one response, after a valid login.
        /// Each query's first table is cut to the listed columns under a fixed table name. ScreenID
        /// goes only to the HR_001 and IS_009 queries. The contract status list is narrowed to the
        /// keys whose flags are set for the logged-in employee. The first failing query ends the
        /// method with that query's result, and nothing partial is sent.
        /// </summary>
        void ContractSheet_Initialize(string token, string ScreenID)
        {
            try
            {
                CGlobalsERP _globals;

                // CheckLogin also fills _globals, which is used later for the logged-in EmpCode; a
                // failed check skips to the error code 101 branch.
                if (CheckLogin(token, out _globals))
                {
                    // Collects every table for the single SendData call at the end, so table names
                    // must stay unique across the whole set.
                    DataSet dsData = new DataSet();

                    CResult _result;
                    DataTable dt;

                    // Each lookup below follows the same three steps: run the query, return early
                    // on a non-success retType, then copy the needed columns out of table 0.
                    _result = ExecuteQuery(token, "CM_002", "SM", "<NewDataSet/>");
                    if (_result.retType != ResultType.Success)
                    {
                        SendResult(_result);
                        return;
                    }
                    // DefaultView.ToTable makes a new table with its own name that belongs to no
                    // DataSet. A table still owned by the query's DataSet could not be added to
                    // dsData, and the new name lets the receiver find it.
                    dt = (_result.retData as DataSet).Tables[0].DefaultView.ToTable("Currency", false, "CurrencyID");
                    dsData.Tables.Add(dt);

                    _result = ExecuteQuery(token, "SM_049", "SM", "<NewDataSet/>");
                    if (_result.retType != ResultType.Success)
                    {
                        SendResult(_result);
                        return;
                    }
                    dt = (_result.retData as DataSet).Tables[0].DefaultView.ToTable("Site", false, "SiteID", "Name");
                    dsData.Tables.Add(dt);

                    _result = ExecuteQuery(token, "IS_020", "SM", "<NewDataSet/>");
                    if (_result.retType != ResultType.Success)
                    {
                        SendResult(_result);
                        return;
                    }
                    dt = (_result.retData as DataSet).Tables[0].DefaultView.ToTable("Product", false, "ProductID", "ProductName", "NumberingType");
                    dsData.Tables.Add(dt);

                    // The screen ID passed in by Contract_Initialize or Sheet_Initialize goes to
                    // this query and to IS_009 as an extra argument.
                    _result = ExecuteQuery(token, "HR_001", "SM", "<NewDataSet/>", ScreenID);
                    if (_result.retType != ResultType.Success)
                    {
                        SendResult(_result);
                        return;
                    }
                    dt = (_result.retData as DataSet).Tables[0].DefaultView.ToTable("Emp", false, "EmpCode", "EmpName");
                    dsData.Tables.Add(dt);

                    _result = ExecuteQuery(token, "IS_009", "SM", "<NewDataSet/>", ScreenID);
                    if (_result.retType != ResultType.Success)
                    {
                        SendResult(_result);
                        return;
                    }
                    dt = (_result.retData as DataSet).Tables[0].DefaultView.ToTable("Agent", false, "AgentID", "AgentFName");
                    dsData.Tables.Add(dt);

                    _result = ExecuteQuery(token, "uspis_SEL_isGZDType", "SM", "<NewDataSet/>");
                    if (_result.retType != ResultType.Success)
                    {
                        SendResult(_result);
                        return;
                    }
                    // This one query result holds two tables: table 0 becomes isGZDType and table
                    // 1 becomes isSetup, which keeps only its GZInsurance column.
                    dt = (_result.retData as DataSet).Tables[0].DefaultView.ToTable("isGZDType", false, "CountryType", "Period", "Individual1", "Family1", "Individual2", "Family2", "Student", "Limit");
                    dsData.Tables.Add(dt);
                    dt = (_result.retData as DataSet).Tables[1].DefaultView.ToTable("isSetup", false, "GZInsurance");
                    dsData.Tables.Add(dt);

                    #region ContractSite
                    // The logged-in employee's code is sent here and to HR_103, so ContractSite
                    // and EmpCodeDtl describe only that employee.
                    _result = ExecuteQuery(token, "IS_173", "SM",
                        "<NewDataSet><BusinessObject><EmpCode>" + _globals.LoggedSysuser.EmpCode + "</EmpCode></BusinessObject></NewDataSet>");
                    if (_result.retType != ResultType.Success)
                    {
                        SendResult(_result);
                        return;
                    }
                    dt = (_result.retData as DataSet).Tables[0].DefaultView.ToTable("ContractSite", false, "SiteID", "SiteName");
                    dsData.Tables.Add(dt);

                    _result = ExecuteQuery(token, "HR_103", "SM",
                        "<NewDataSet><BusinessObject><EmpCode>" + _globals.LoggedSysuser.EmpCode + "</EmpCode></BusinessObject></NewDataSet>");
                    if (_result.retType != ResultType.Success)
                    {
                        SendResult(_result);
                        return;
                    }
                    dt = (_result.retData as DataSet).Tables[0].DefaultView.ToTable("EmpCodeDtl", false, "RegistryNumber");
                    dsData.Tables.Add(dt);

                    _result = ExecuteQuery(token, "IS_149", "SM", "<NewDataSet/>");
                    if (_result.retType != ResultType.Success)
                    {
                        SendResult(_result);
                        return;
                    }
                    // The filter starts with an empty-string key so it is valid even when no flag
                    // is set. With no rows, or with no flags set, it stays ConstKey IN (''), which
                    // matches only an empty ConstKey.
                    string filter = "ConstKey IN (''";
                    // Only the first row for the logged-in EmpCode is read. If several rows match,
                    // the others are ignored.
                    DataRow[] rows = (_result.retData as DataSet).Tables[0].Select("EmpCode = '" + _globals.LoggedSysuser.EmpCode + "'");
                    if (rows.Length > 0)
                    {
                        // Each column holding "S" adds its key. For example, with only IsH and IsC
                        // set to "S", the filter becomes ConstKey IN ('','H','C'). The columns are
                        // checked in the order written, so the key order follows this list.
                        if (rows[0]["IsH"].ToString() == "S") { filter += ",'H'"; }
                        if (rows[0]["IsR"].ToString() == "S") { filter += ",'R'"; }
                        if (rows[0]["IsA"].ToString() == "S") { filter += ",'A'"; }
                        if (rows[0]["IsB"].ToString() == "S") { filter += ",'B'"; }
                        if (rows[0]["IsK"].ToString() == "S") { filter += ",'K'"; }
                        if (rows[0]["IsL"].ToString() == "S") { filter += ",'L'"; }
                        if (rows[0]["IsF"].ToString() == "S") { filter += ",'F'"; }
                        if (rows[0]["IsE"].ToString() == "S") { filter += ",'E'"; }
                        if (rows[0]["IsM"].ToString() == "S") { filter += ",'M'"; }
                        if (rows[0]["IsN"].ToString() == "S") { filter += ",'N'"; }
                        if (rows[0]["IsJ"].ToString() == "S") { filter += ",'J'"; }
                        if (rows[0]["IsO"].ToString() == "S") { filter += ",'O'"; }
                        if (rows[0]["IsP"].ToString() == "S") { filter += ",'P'"; }
                        if (rows[0]["IsQ"].ToString() == "S") { filter += ",'Q'"; }
                        if (rows[0]["IsW"].ToString() == "S") { filter += ",'W'"; }
                        if (rows[0]["IsT"].ToString() == "S") { filter += ",'T'"; }
                        if (rows[0]["IsV"].ToString() == "S") { filter += ",'V'"; }
                        if (rows[0]["IsD"].ToString() == "S") { filter += ",'D'"; }
                        if (rows[0]["IsC"].ToString() == "S") { filter += ",'C'"; }
                        if (rows[0]["IsG"].ToString() == "S") { filter += ",'G'"; }
                        if (rows[0]["IsS"].ToString() == "S") { filter += ",'S'"; }
                        if (rows[0]["IsX"].ToString() == "S") { filter += ",'X'"; }
                        if (rows[0]["IsY"].ToString() == "S") { filter += ",'Y'"; }
                        if (rows[0]["IsZ"].ToString() == "S") { filter += ",'Z'"; }
                        if (rows[0]["IsF1"].ToString() == "S") { filter += ",'F1'"; }
                        if (rows[0]["IsF2"].ToString() == "S") { filter += ",'F2'"; }
                        if (rows[0]["IsI"].ToString() == "S") { filter += ",'I'"; }
                    }
                    // Closes the IN list before the filter is used against the status constants.
                    filter += ")";

                    _result = GetSystemConstants(token, "isContract_Status");
                    if (_result.retType != ResultType.Success) { SendResult(_result); return; }
                    DataTable dtContractStatus = _result.retData as DataTable;
                    // Clone copies the columns and the table name but no rows. Only the permitted
                    // statuses are then copied in, and the copy runs only when the Select found
                    // rows.
                    dt = dtContractStatus.Clone();
                    rows = dtContractStatus.Select(filter);
                    if (rows.Length > 0) { rows.CopyToDataTable(dt, LoadOption.OverwriteChanges); }
                    dsData.Tables.Add(dt);

                    // A second clone would keep the same name as the first one, and a DataSet
                    // cannot hold two tables of the same name. It is therefore renamed before
                    // being added, and filled with the fixed keys H, C and V whatever the
                    // employee's flags are.
                    dt = dtContractStatus.Clone();
                    dt.TableName = "isContractSheet_Status";
                    rows = dtContractStatus.Select("ConstKey IN ('H','C','V')");
                    if (rows.Length > 0) { rows.CopyToDataTable(dt, LoadOption.OverwriteChanges); }
                    dsData.Tables.Add(dt);

                    _result = GetSystemConstants(token, "isContract_Type");
                    if (_result.retType != ResultType.Success)
                    {
                        SendResult(_result);
                        return;
                    }
                    // Constant tables from GetSystemConstants are added as returned, under
                    // whatever name that call gives them.
                    dsData.Tables.Add(_result.retData as DataTable);

                    _result = GetSystemConstants(token, "isContract_PaymentType");
                    if (_result.retType != ResultType.Success)
                    {
                        SendResult(_result);
                        return;
                    }
                    dsData.Tables.Add(_result.retData as DataTable);

                    _result = GetSystemConstants(token, "isContract_InsType");
                    if (_result.retType != ResultType.Success)
                    {
                        SendResult(_result);
                        return;
                    }
                    dsData.Tables.Add(_result.retData as DataTable);

                    _result = GetSystemConstants(token, "isGZDType_CountryType");
                    if (_result.retType != ResultType.Success)
                    {
                        SendResult(_result);
                        return;
                    }
                    dsData.Tables.Add(_result.retData as DataTable);

                    _result = GetSystemConstants(token, "arCustomer_AgentType");
                    if (_result.retType != ResultType.Success)
                    {
                        SendResult(_result);
                        return;
                    }
                    dsData.Tables.Add(_result.retData as DataTable);

                    _result = GetSystemConstants(token, "isCustomer_CountryType");
                    if (_result.retType != ResultType.Success)
                    {
                        SendResult(_result);
                        return;
                    }
                    dsData.Tables.Add(_result.retData as DataTable);

                    _result = GetSystemConstants(token, "hrEmp_Gender");
                    if (_result.retType != ResultType.Success)
                    {
                        SendResult(_result);
                        return;
                    }
                    dsData.Tables.Add(_result.retData as DataTable);
                    #endregion

                    // Reached only when every query succeeded, so the response holds the full set
                    // of tables.
                    SendData(dsData);
                }
                else
                {
                    // Code 101 marks a failed login, unlike the int.MaxValue code used for other
                    // errors in this file.
                    SendError(101, "Дахин нэвтэрнэ үү.");
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as a missing column in a query result, is reported with its
                // message under the int.MaxValue code.
                SendError(int.MaxValue, ex.Message);
            }
        }

        /// <summary>
        /// Fetches the property definitions for one product. ShowType is "C" for contracts and "S"
        /// for sheets. On failure the result has already been sent and null is returned, so every
        /// caller must return at once without sending anything more. The ProductID is turned into a
        /// string and escaped before it goes into the XML.
        /// </summary>
        DataTable GetProductProperty(string token, object ProductID, string ShowType)
        {
            CResult _result = ExecuteQuery(token, "IS_021", "SM",
                    "<NewDataSet><Product><ProductID>" + SecurityElement.Escape(Convert.ToString(ProductID)) + "</ProductID><ShowType>" + ShowType + "</ShowType></Product></NewDataSet>");
            if (_result.retType != ResultType.Success)
            {
                SendResult(_result);
                return null;
            }
            return (_result.retData as DataSet).Tables[0].DefaultView.ToTable("ProductProperty");
        }

        /// <summary>
        /// Looks up the agent ID through IS_009 as a FieldName/Value pair. It returns false after
        /// sending either the failed query result or an error when no row comes back, so the caller
        /// only needs to stop.
        /// </summary>
        bool CheckAgentExists(string token, string AgentID)
        {
            CResult _result = ExecuteQuery(token, "IS_009", "SM",
              "<NewDataSet><BusinessObject><FieldName>AgentID</FieldName><Value>" + SecurityElement.Escape(AgentID) + "</Value></BusinessObject></NewDataSet>");
            if (_result.retType != ResultType.Success)
            {
                SendResult(_result);
                return false;
            }
            DataTable dt = (_result.retData as DataSet).Tables[0];
            if (dt == null || dt.Rows.Count == 0)
            {
                SendError(int.MaxValue, "Төлөөлөгч / зуучлагч бүртгэлгүй байна!");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Works like CheckAgentExists but for the customer. The error message includes the
        /// customer ID as given.
        /// </summary>
        bool CheckCustExists(string token, string CustID)
        {
            CResult _result = ExecuteQuery(token, "uspar_GET_ContractCustomer", "SM",
              "<NewDataSet><BusinessObject><FieldName>CustID</FieldName><Value>" + SecurityElement.Escape(CustID) + "</Value></BusinessObject></NewDataSet>");
            if (_result.retType != ResultType.Success)
            {
                SendResult(_result);
                return false;
            }
            DataTable dt = (_result.retData as DataSet).Tables[0];
            if (dt == null || dt.Rows.Count == 0)
            {
                SendError(int.MaxValue, "< " + CustID + " > дугаартай харилцагч бүртгэлгүй байна");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Requires a SheetNo on every passed item unless the product's NumberingType is "1". Only
        /// the first item's ProductID is looked up, and the result applies to all items. An empty
        /// sequence, or a product with no numbering row, passes.
        /// </summary>
        bool CheckAutoSheetNo(string token, IEnumerable<XElement> items)
        {
            XElement item = items.FirstOrDefault();

            if (item != null)
            {
                CResult _result = ExecuteStoredProc(token, "uspis_BRWS_isProductNumberingType1", "SM",
                    "<NewDataSet><BusinessObject><ProductID>" + SecurityElement.Escape(item.Element("ProductID").Value) + "</ProductID></BusinessObject></NewDataSet>");
                if (_result.retType != ResultType.Success)
                {
                    SendResult(_result);
                    return false;
                }
                DataTable dt = (_result.retData as DataSet).Tables[0];
                if (dt.Rows.Count > 0)
                {
                    // The stored value is compared as an object with the string "1". Any other
                    // value, or a value of another type, falls into the check that requires
                    // SheetNo.
                    if (!dt.Rows[0]["NumberingType"].Equals("1"))
                    {
                        // An item whose SheetNo element is missing makes .Value throw. The
                        // caller's catch then reports it.
                        int count = items.Count(e => e.Element("SheetNo").Value == "");
                        if (count > 0)
                        {
                            SendError(int.MaxValue, "Баталгааны дугаар оруулаагүй байна.");
                            return false;
                        }
                    }
                }
            }
            // Reached when there are no items, no numbering row, the "1" type, or no empty
            // SheetNo.
            return true;
        }
        #region Contract
        /// <summary>
        /// The contract screen uses the shared initialization with screen ID IS00013.
        /// Sheet_Initialize passes IS00015.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [System.Web.Script.Services.ScriptMethod(ResponseFormat = System.Web.Script.Services.ResponseFormat.Json, UseHttpGet = true)]
        public void Contract_Initialize(string token)
        {
            ContractSheet_Initialize(token, "IS00013");
        }

        [WebMethod(EnableSession = true)]
        [System.Web.Script.Services.ScriptMethod(ResponseFormat = System.Web.Script.Services.ResponseFormat.Json, UseHttpGet = true)]
        public void Contract_GetProductProperty(string token, string ProductID)
        {
            try
            {
                DataSet dsData = new DataSet();

                // A null ProductID throws on Trim and is reported by the catch. An empty or blank
                // one is refused before any query runs.
                if (ProductID.Trim() == "") { SendError(int.MaxValue, "Бүтээгдэхүүн оруулна уу."); return; }
                DataTable dtProductProperty = GetProductProperty(token, ProductID, "C");
                if (dtProductProperty == null) { return; }
                dsData.Tables.Add(dtProductProperty);

                SendData(dsData);
            }
            catch (Exception ex)
            {
                SendError(int.MaxValue, ex.Message);
            }
        }

        /// <summary>
        /// Returns a contract header, its co-managers, items and product properties for editing. An
        /// empty ContractNo means add mode. In that mode the lookups run with a fixed marker
        /// number, the not-found and type checks are skipped, and each returned table gets one
        /// blank row.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [System.Web.Script.Services.ScriptMethod(ResponseFormat = System.Web.Script.Services.ResponseFormat.Json, UseHttpGet = true)]
        public void Contract_GetContract(string token, string ContractNo)
        {
            try
            {
                DataSet dsData = new DataSet();

                // In add mode the fixed marker replaces the empty number, so the queries below
                // always receive a non-empty ContractNo.
                bool isAdd = string.IsNullOrEmpty(ContractNo);
                if (isAdd) { ContractNo = "^_^"; }

                CResult _result;
                DataTable dtHeader;

                _result = ExecuteQuery(token, "IS_019", "SM",
                    "<NewDataSet><isContract><ContractNo>" + SecurityElement.Escape(ContractNo) + "</ContractNo></isContract></NewDataSet>");
                if (_result.retType != ResultType.Success)
                {
                    SendResult(_result);
                    return;
                }
                dtHeader = (_result.retData as DataSet).Tables[0].DefaultView.ToTable("isContract");
                // Only records whose isContract flag is "Y" can be edited here. Sheet_GetContract
                // applies the opposite test to the same flag.
                if (!isAdd)
                {
                    if (dtHeader.Rows.Count == 0)
                    {
                        SendError(int.MaxValue, "< " + ContractNo + " > дугаартай гэрээ олдсонгүй.");
                        return;
                    }
                    else if (!dtHeader.Rows[0]["isContract"].Equals("Y"))
                    {
                        SendError(int.MaxValue, "Баталгаа тул засах боломжгүй.");
                        return;
                    }
                }
                dsData.Tables.Add(dtHeader);

                // The co-manager table comes from table 5 of the same IS_019 result. It is copied
                // out before _result is replaced by the next query.
                dtHeader = (_result.retData as DataSet).Tables[5].DefaultView.ToTable("isContractCoManager");
                dsData.Tables.Add(dtHeader);

                // In add mode an empty ProductID is sent, so the isContract row is never read.
                // When editing, the header row is known to exist because of the check above.
                _result = ExecuteQuery(token, "IS_024", "SM",
                    "<NewDataSet><isContract><ContractNo>" + SecurityElement.Escape(ContractNo) + "</ContractNo>" +
                    "<ProductID>" + (isAdd ? "" : dsData.Tables["isContract"].Rows[0]["ProductID"]) + "</ProductID></isContract></NewDataSet>");
                if (_result.retType != ResultType.Success)
                {
                    SendResult(_result);
                    return;
                }
                dtHeader = (_result.retData as DataSet).Tables[0].DefaultView.ToTable("isContractItem");
                dsData.Tables.Add(dtHeader);

                // Product properties are fetched only when items exist, and only for the first
                // item's product.
                if (dtHeader.Rows.Count > 0)
                {
                    dtHeader = GetProductProperty(token, dtHeader.Rows[0]["ProductID"], "C");
                    if (dtHeader == null) { return; }
                    dsData.Tables.Add(dtHeader);
                }

                // Adds one empty row to every table in dsData, the product property table included
                // when it is present. This gives add mode a blank record to fill.
                if (isAdd) { foreach (DataTable dt in dsData.Tables) { dt.Rows.Add(); } }
                SendData(dsData);
            }
            catch (Exception ex)
            {
                SendError(int.MaxValue, ex.Message);
            }
        }

        [WebMethod(EnableSession = true)]
        [System.Web.Script.Services.ScriptMethod(ResponseFormat = System.Web.Script.Services.ResponseFormat.Json, UseHttpGet = true)]
        public void Contract_ModifyContract(string token, string json)
        {
            try
            {
                // The JSON is turned into XML under a NewDataSet root. Its isContract,
                // isContractItem and isContractCoManager children are the inputs for both
                // validation and saving. The two Elements sequences are lazy, so they always
                // reflect the document as it is at that moment.
                XDocument doc = JsonConvert.DeserializeXNode(json, "NewDataSet");
                XElement xContract = doc.Root.Element("isContract");
                IEnumerable<XElement> xContractItems = doc.Root.Elements("isContractItem");
                IEnumerable<XElement> xContractCoManager = doc.Root.Elements("isContractCoManager");

                CGlobalsERP _globals;
                // Validation needs _globals for the company ID, so the login check must come
                // first.
                if (CheckLogin(token, out _globals))
                {
                    // Contract_Validate sends its own error before returning false, so this method
                    // only returns.
                    if (!Contract_Validate(_globals, token, xContract, xContractItems, xContractCoManager)) { return; }

                    // The header must already contain LastUserName, IPAddress and MACAddress
                    // elements. If one is missing, the assignment throws and the catch reports it.
                    xContract.Element("LastUserName").Value = _globals.LoggedSysuser.UserName;
                    xContract.Element("IPAddress").Value = "";
                    xContract.Element("MACAddress").Value = "";
                    // Removes every element without content anywhere in the document before the
                    // first save, so empty fields are left out of the request.
                    doc.Descendants().Where(e => e.IsEmpty).Remove();

                    CResult _result = ExecuteQuery(token, "IS_023", "SM", doc.ToString());
                    if (_result.retType != ResultType.Success)
                    {
                        SendResult(_result);
                        return;
                    }
                    CResult result = _result;
                    // The first cell of IS_023's first table is taken as the contract number, new
                    // or existing, and is stamped onto every item below.
                    string ContractNo = (result.retData as DataSet).Tables[0].Rows[0][0].ToString();

                    // The user block is appended after the header save, so only the item save
                    // request carries it.
                    doc.Root.Add(XElement.Parse("<BusinessObject><UserName>" + _globals.LoggedSysuser.UserName + "</UserName>" + "<IPAddress /><MacAddress /></BusinessObject>"));

                    // Items are stamped with the returned number before saving, which lets new
                    // items from an add request join a contract that had no number until now. An
                    // item whose empty number was removed above gets the element back.
                    xContractItems.ForEach(item =>
                    {
                        item.SetElementValue("ContractNo", ContractNo);
                    });

                    // The item save runs only after the header save succeeded. If this save fails,
                    // the header change from IS_023 has already been made.
                    _result = ExecuteQuery(token, "IS_022", "SM", doc.ToString());
                    if (_result.retType != ResultType.Success)
                    {
                        SendResult(_result);
                        return;
                    }

                    // The client gets the IS_023 table holding the contract number, not the IS_022
                    // result.
                    SendData((result.retData as DataSet).Tables[0]);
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
        /// Checks a contract save request in order and stops at the first failure, after sending
        /// its message. The checks cover customer, agent, co-manager percentages, at least one kept
        /// item on insert, and then field rules for inserted or updated items. It also fills
        /// PerPost from company settings. Any exception is sent as an error, and the method returns
        /// false.
        /// </summary>
        bool Contract_Validate(CGlobalsERP _globals, string token, XElement xContract, IEnumerable<XElement> xContractItems, IEnumerable<XElement> xContractCoManager)
        {
            try
            {
                DataTable dtProductProperty = null;
                if (!CheckCustExists(token, xContract.Element("CustID").Value)) { return false; }
                if (!CheckAgentExists(token, xContract.Element("AgentID").Value)) { return false; }
                // Rows marked "D" count as zero, and the rest must total exactly 100. For example,
                // 60 + 40 plus a deleted 30 passes, and 60 + 30 fails. An empty co-manager list
                // sums to 0 and is refused.
                if (xContractCoManager.Sum(e => e.Element("RowStatus").Value == "D" ? 0 : e.Element("Percentage").Value.ToDecimal()) != 100)
                {
                    SendError(int.MaxValue, "Хамтран даатгагчийн нийт хувь нь 100% байх ёстой.");
                    return false;
                }
                // Only a header marked "I" needs at least one item that is not marked "D". Updates
                // may end with every item deleted.
                if (xContract.Element("RowStatus").Value == "I")
                {
                    if (xContractItems.Count(e => e.Element("RowStatus").Value != "D") == 0)
                    {
                        SendError(int.MaxValue, "Зүйлийн мэдээлэл оруулаагүй байна .");
                        return false;
                    }
                }

                #region Fill default values
                // When GL_026 fails or returns no rows, PerPost is left as sent and validation
                // goes on. This step never rejects the request.
                string companyXml = "<NewDataSet><BusinessObject><FieldName>CpnyID</FieldName><Value><![CDATA[" + _globals.CompanyID + "]]></Value></BusinessObject></NewDataSet>";
                CResult result = ExecuteQuery(token, "GL_026", "GL", companyXml);
                if (result.retType == ResultType.Success)
                {
                    DataSet dsResult = result.retData as DataSet;
                    if (dsResult != null && dsResult.Tables.Count > 0 && dsResult.Tables[0].Rows.Count > 0)
                    {
                        xContract.Element("PerPost").Value = dsResult.Tables[0].Rows[0]["PerPost"].ToStr();
                    }
                }
                #endregion

                // Only items marked "I" or "U" get the field checks below. Deleted and unchanged
                // items are not checked.
                IEnumerable<XElement> changedItems = xContractItems.Where(e => new[] { "I", "U" }.Contains(e.Element("RowStatus").Value));
                if (changedItems.Any())
                {
                    if (changedItems.Count(e => e.Element("ProductID").Value == "") > 0)
                    {
                        SendError(int.MaxValue, "Бүтээгдэхүүн оруулаагүй байна .");
                        return false;
                    }
                    if (changedItems.Count(e => e.Element("BeginDate").Value == "" || e.Element("EndDate").Value == "") > 0)
                    {
                        SendError(int.MaxValue, "Гэрээний эхлэх, дуусах огноо бүртгэлгүй байна!");
                        return false;
                    }
                    // Dates are parsed only after the empty check above. A text that cannot be
                    // parsed throws and is reported by the catch. Equal begin and end dates pass.
                    if (changedItems.Count(e => DateTime.Parse(e.Element("BeginDate").Value) > DateTime.Parse(e.Element("EndDate").Value)) > 0)
                    {
                        SendError(int.MaxValue, "Гэрээний эхлэх огноо нь дуусах огнооноос их байж болохгүй.");
                        return false;
                    }
                    if (changedItems.Count(e => e.Element("SheetDate").Value == "") > 0)
                    {
                        SendError(int.MaxValue, "Баталгааны огноо бүртгэлгүй байна!");
                        return false;
                    }
                    // Runs after the date checks. It reports its own error or failed query result.
                    if (!CheckAutoSheetNo(token, changedItems)) { return false; }
                    if (changedItems.Count(e => e.Element("PremiumAmt").Value == "") > 0)
                    {
                        SendError(int.MaxValue, "Зүйлийн нийт хураамж оруулах шаардлагатай.");
                        return false;
                    }
                    if (changedItems.Count(e => e.Element("ActualAmt").Value == "") > 0)
                    {
                        SendError(int.MaxValue, "Зүйлийн үнэлгээг оруулах шаардлагатай.");
                        return false;
                    }
                    // Refuses an item whose premium is equal to or above its actual amount. For
                    // example, premium 500 with actual 500 is refused, and 400 with 500 passes. A
                    // value that is not a number throws and is reported by the catch.
                    if (changedItems.Count(e => decimal.Parse(e.Element("PremiumAmt").Value) >= decimal.Parse(e.Element("ActualAmt").Value)) > 0)
                    {
                        SendError(int.MaxValue, "Зүйлийн нийт хураамж нь үнэлгээнээс их байж болохгүй.");
                        return false;
                    }
                    // The required property list comes from the first changed item's product, and
                    // every changed item is checked against it.
                    dtProductProperty = GetProductProperty(token, changedItems.First().Element("ProductID").Value, "C");
                    if (dtProductProperty == null) { return false; }
                    DataRow[] required = dtProductProperty.Select("isRequired = 'Y'");
                    for (int i = 0; i < required.Length; i++)
                    {
                        DataRow dr = required[i];
                        // Each property value is carried in an element named "n" plus the
                        // PropertyID, so PropertyID 12 is read from n12. If the element is
                        // missing, .Value throws, and the catch sends that message instead of the
                        // column caption.
                        if (changedItems.Count(e => e.Element("n" + dr["PropertyID"]).Value == "") > 0)
                        {
                            SendError(int.MaxValue, dr["ColumnCaption"] + " баганад мэдээлэл оруулна уу!");
                            return false;
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                // The error is sent here, and the method falls through to return false, so callers
                // stop as they do for other failures.
                SendError(int.MaxValue, ex.Message);
            }
            return false;
        }
        #endregion

        #region Sheet
        /// <summary>
        /// The sheet screen uses the shared initialization with screen ID IS00015.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [System.Web.Script.Services.ScriptMethod(ResponseFormat = System.Web.Script.Services.ResponseFormat.Json, UseHttpGet = true)]
        public void Sheet_Initialize(string token)
        {
            ContractSheet_Initialize(token, "IS00015");
        }

        [WebMethod(EnableSession = true)]
        [System.Web.Script.Services.ScriptMethod(ResponseFormat = System.Web.Script.Services.ResponseFormat.Json, UseHttpGet = true)]
        public void Sheet_GetProductProperty(string token, string ProductID)
        {
            try
            {
                DataSet dsData = new DataSet();

                if (ProductID.Trim() == "") { SendError(int.MaxValue, "Бүтээгдэхүүн оруулна уу."); return; }
                // The "S" show type returns the property set for sheets, where the contract
                // methods pass "C".
                DataTable dtProductProperty = GetProductProperty(token, ProductID, "S");
                if (dtProductProperty == null) { return; }
                dsData.Tables.Add(dtProductProperty);

                SendData(dsData);
            }
            catch (Exception ex)
            {
                SendError(int.MaxValue, ex.Message);
            }
        }

        /// <summary>
        /// The sheet version of Contract_GetContract. It runs IS_026 with screen ID IS00015,
        /// refuses records whose isContract flag is "Y", and takes items from table 1. It returns
        /// no co-manager table, and add mode works the same way as for contracts.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [System.Web.Script.Services.ScriptMethod(ResponseFormat = System.Web.Script.Services.ResponseFormat.Json, UseHttpGet = true)]
        public void Sheet_GetContract(string token, string ContractNo)
        {
            try
            {
                DataSet dsData = new DataSet();

                bool isAdd = string.IsNullOrEmpty(ContractNo);
                if (isAdd) { ContractNo = "^_^"; }

                CResult _result;
                DataTable dtHeader;

                // Unlike IS_019, this query also receives the screen ID as an extra argument.
                _result = ExecuteQuery(token, "IS_026", "SM",
                    "<NewDataSet><isContract><ContractNo>" + SecurityElement.Escape(ContractNo) + "</ContractNo></isContract></NewDataSet>", "IS00015");
                if (_result.retType != ResultType.Success)
                {
                    SendResult(_result);
                    return;
                }
                dtHeader = (_result.retData as DataSet).Tables[0].DefaultView.ToTable("isContract");
                if (!isAdd)
                {
                    if (dtHeader.Rows.Count == 0)
                    {
                        SendError(int.MaxValue, "< " + ContractNo + " > дугаартай гэрээ олдсонгүй.");
                        return;
                    }
                    else if (dtHeader.Rows[0]["isContract"].Equals("Y"))
                    {
                        SendError(int.MaxValue, "Гэрээ тул засах боломжгүй.");
                        return;
                    }
                }
                dsData.Tables.Add(dtHeader);

                // Items come from table 1 of the same IS_026 result, so no second item query is
                // needed here.
                dtHeader = (_result.retData as DataSet).Tables[1].DefaultView.ToTable("isContractItem");
                dsData.Tables.Add(dtHeader);

                if (dtHeader.Rows.Count > 0)
                {
                    dtHeader = GetProductProperty(token, dtHeader.Rows[0]["ProductID"], "S");
                    if (dtHeader == null) { return; }
                    dsData.Tables.Add(dtHeader);
                }

                // As with contracts, add mode returns one blank row in each table, including
                // product properties when any were found.
                if (isAdd) { foreach (DataTable dt in dsData.Tables) { dt.Rows.Add(); } }
                SendData(dsData);
            }
            catch (Exception ex)
            {
                SendError(int.MaxValue, ex.Message);
            }
        }
        #endregion
    }
}
