/*
 * Implements JSON-over-GET web service endpoints for contract sheets, case pictures, and employee
 * data. None of them returns a value; each writes its reply through SendData, SendResult or
 * SendError. Most endpoints check the token first, either with CheckLogin or CheckPermissions.
 * They then convert the JSON argument to XML with JsonConvert.DeserializeXNode and pass XML
 * strings to ExecuteQuery, ExecuteStoredProc or GetSystemConstants. The three picture endpoints
 * all go through CasePicsAction. It resolves the configured base folder, connects to the shared
 * folder, makes sure the case subfolder exists, runs the caller's callback, and then disconnects.
 * IsInsideFolder keeps file and case names from resolving outside those folders.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Xml.Linq;
using Newtonsoft.Json;
using App.Client;
using Infinity.SM.Entity;
using Infinity.Shared.C.Globals;
using Shared.Entity;
using Shared.Library;
using System.IO;

namespace inPICountService
{
    public partial class get_inPICount : System.Web.Services.WebService
    {
        /// <summary>
        /// Saves one contract together with its single contract item. After validation, a blank
        /// ContractItemNo marks both rows for insert ("I"); otherwise both are marked for update
        /// ("U"). The current user is stamped on both rows, elements with no content are stripped,
        /// and query IS_025 runs. The first returned table is sent back renamed to isContract. A
        /// required element missing from the JSON makes .Value throw a NullReferenceException,
        /// which the outer catch turns into an error reply.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [System.Web.Script.Services.ScriptMethod(ResponseFormat = System.Web.Script.Services.ResponseFormat.Json, UseHttpGet = true)]
        public void Sheet_ModifyContract(string token, string json)
        {
            try
            {
                CGlobalsERP _globals;
                if (CheckLogin(token, out _globals))
                {
                    // DeserializeXNode wraps the JSON object under a root named NewDataSet, so the
                    // top-level keys isContract and isContractItem become child elements. If a key
                    // holds an array, Element picks only the first of the resulting elements.
                    XDocument xDoc = JsonConvert.DeserializeXNode(json, "NewDataSet");
                    XElement xContract = xDoc.Root.Element("isContract");
                    XElement xContractItem = xDoc.Root.Element("isContractItem");

                    // Sheet_Validate sends its own error message before returning false, so this
                    // method only has to stop. On success it has also filled in xContract's
                    // Duration element.
                    if (!Sheet_Validate(token, xContract, xContractItem)) return;

                    if (xContractItem.Element("ContractItemNo").Value == "")
                    {
                        xContract.Element("RowStatus").Value = "I";
                        // PerPost comes from ContractDate with its dots removed, then cut to the
                        // first six characters. A value shaped like yyyy.MM.dd becomes yyyyMMdd
                        // and then yyyyMM. A shorter value keeps whatever characters it has.
                        xContract.Element("PerPost").Value = string.Concat(xContract.Element("ContractDate").Value.Replace(".", "").Take(6));

                        xContractItem.Element("RowStatus").Value = "I";
                    }
                    else
                    {
                        xContract.Element("RowStatus").Value = "U";
                        xContractItem.Element("RowStatus").Value = "U";
                    }
                    // The user name comes from the logged-in session resolved by CheckLogin, not
                    // from the request. The IP and MAC fields are overwritten with blank values on
                    // both rows.
                    xContract.Element("LastUserName").Value = _globals.LoggedSysuser.UserName;
                    xContract.Element("IPAddress").Value = "";
                    xContract.Element("MACAddress").Value = "";

                    xContractItem.Element("LastUserName").Value = _globals.LoggedSysuser.UserName;
                    xContractItem.Element("IPAddress").Value = "";
                    xContractItem.Element("MACAddress").Value = "";

                    // Removes every element that has no content at all, so those fields are absent
                    // from the XML given to the query rather than present as empty values.
                    xDoc.Descendants().Where(e => e.IsEmpty).Remove();
                    CResult result = ExecuteQuery(token, "IS_025", "SM", xDoc.ToString(), "");
                    if (result.retType != ResultType.Success)
                    {
                        SendResult(result);
                        return;
                    }
                    // ToTable copies the result table under the name isContract, which becomes the
                    // name the client sees.
                    SendData((result.retData as DataSet).Tables[0].DefaultView.ToTable("isContract"));
                }
                else
                {
                    // Code 101 is reserved for a failed login check; every other failure in this
                    // file uses int.MaxValue.
                    SendError(101, "Дахин нэвтэрнэ үү.");
                }
            }
            catch (Exception ex)
            {
                // Every exception, including ones from malformed JSON or missing elements, is
                // reported as int.MaxValue plus the exception message.
                SendError(int.MaxValue, ex.Message);
            }
        }

        /// <summary>
        /// Passes the whole JSON, converted to XML and with content-less elements stripped, to
        /// query IS_045. The query's result is forwarded unchanged. The token is used only by
        /// ExecuteQuery here.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [System.Web.Script.Services.ScriptMethod(ResponseFormat = System.Web.Script.Services.ResponseFormat.Json, UseHttpGet = true)]
        public void Sheet_DeleteContract(string token, string json)
        {
            try
            {
                XDocument xDoc = JsonConvert.DeserializeXNode(json, "NewDataSet");
                xDoc.Descendants().Where(e => e.IsEmpty).Remove();
                CResult result = ExecuteQuery(token, "IS_045", "SM", xDoc.ToString(), "");
                SendResult(result);
            }
            catch (Exception ex) { SendError(int.MaxValue, ex.Message); }
        }
        /// <summary>
        /// Chooses a report ID and an optional product category from the session's CompanyID, the
        /// product, and the insurance type. It also builds the parameter XML for that report, then
        /// calls GenerateReport. The JSON is read as flat fields under a root named BusinessObject.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [System.Web.Script.Services.ScriptMethod(ResponseFormat = System.Web.Script.Services.ResponseFormat.Json, UseHttpGet = true)]
        public void Sheet_GenerateReport(string token, string json)
        {
            try
            {
                CGlobalsERP _globals;
                if (CheckLogin(token, out _globals))
                {
                    CResult _result = null;
                    XDocument xDoc = JsonConvert.DeserializeXNode(json, "BusinessObject");
                    string _ProductID = xDoc.Root.Element("ProductID").Value;
                    string _InsType = xDoc.Root.Element("InsType").Value;
                    string _ContractNo = xDoc.Root.Element("ContractNo").Value;
                    string _SheetNo = xDoc.Root.Element("SheetNo").Value;

                    string _ReportID = "";
                    string _DataSetXML = "";
                    string _ProductCategoryID = "";
                    // Only the companies PRACTICAL and BODI set a report ID. The two cases also
                    // build their parameter XML differently: one uses the SheetNo element, the
                    // other a FieldName/Value pair.
                    switch (_globals.CompanyID)
                    {
                        case "PRACTICAL":
                            // SecurityElement.Escape replaces &, <, >, quotes and apostrophes with
                            // entities, so the value stays text inside its element.
                            _DataSetXML = "<NewDataSet><BusinessObject>" +
                                "<SheetNo>" + System.Security.SecurityElement.Escape(_SheetNo) + "</SheetNo>" +
                                "</BusinessObject></NewDataSet>";
                            // Product 10115 gets its report directly. Every other product needs a
                            // stored-procedure lookup of the contract's product category.
                            if (_ProductID == "10115")
                            {
                                _ReportID = "IS00157";
                            }
                            else
                            {
                                _result = ExecuteStoredProc(token, "uspis_SEL_ProductsByContractNo", "SM",
                                       "<NewDataSet><BusinessObject>" +
                                       "<FieldName>ContractNo</FieldName><Value>" + System.Security.SecurityElement.Escape(_ContractNo) + "</Value>" +
                                       "</BusinessObject></NewDataSet>", "");
                                if (_result.retType == ResultType.Success)
                                {
                                    // Rows[0] throws when the lookup returns no rows, and that
                                    // exception reaches the outer catch. Every category maps to
                                    // IS00122. Only 01, 02, 03 and 10 are passed on as the
                                    // category; for example, category 05 gives IS00122 with an
                                    // empty category.
                                    switch ((_result.retData as DataSet).Tables[0].Rows[0]["ProductCategoryID"].ToString())
                                    {
                                        case "01": _ReportID = "IS00122"; _ProductCategoryID = "01"; break;
                                        case "02": _ReportID = "IS00122"; _ProductCategoryID = "02"; break;
                                        case "03": _ReportID = "IS00122"; _ProductCategoryID = "03"; break;
                                        case "10": _ReportID = "IS00122"; _ProductCategoryID = "10"; break;
                                        default: _ReportID = "IS00122"; break;
                                    }
                                }
                                else
                                {
                                    SendResult(_result);
                                    return;
                                }
                            }
                            break;
                        case "BODI":
                            _DataSetXML = "<NewDataSet><BusinessObject>" +
                                "<FieldName>ContractNo</FieldName><Value>" + System.Security.SecurityElement.Escape(_ContractNo) + "</Value>" +
                                "</BusinessObject></NewDataSet>";

                            switch (_ProductID)
                            {
                                case "0105":
                                    // An InsType other than INS1 or INS2 leaves _ReportID empty,
                                    // so nothing is generated and no reply is sent.
                                    switch (_InsType)
                                    {
                                        case "INS1": _ReportID = "IS00158"; break;
                                        case "INS2": _ReportID = "IS00134"; break;
                                    }
                                    break;
                                case "0106": _ReportID = "IS00132"; break;
                                case "0307": _ReportID = "IS00122"; break;
                                case "0113": _ReportID = "IS00155"; break;
                                case "0308": _ReportID = "IS00156"; break;
                                // For any unlisted product the report is IS00160, and the product
                                // ID itself is passed as the category.
                                default: _ReportID = "IS00160"; _ProductCategoryID = _ProductID; break;
                            }
                            break;
                    }
                    // For a company not handled above, _ReportID stays empty. Nothing is sent in
                    // that case.
                    if (_ReportID != "") GenerateReport(token, _ReportID, _ProductCategoryID, _DataSetXML);
                }
                else
                {
                    SendError(101, "Дахин нэвтэрнэ үү.");
                }
            }
            catch (Exception ex) { SendError(int.MaxValue, ex.Message); }
        }
        /// <summary>
        /// Builds the data a sheet list screen needs in one DataSet: the column definitions of
        /// query IS_043, the product list, and the sheet statuses. The first failed call sends its
        /// result and stops, so a partial DataSet is never sent.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [System.Web.Script.Services.ScriptMethod(ResponseFormat = System.Web.Script.Services.ResponseFormat.Json, UseHttpGet = true)]
        public void SheetList_Initialize(string token)
        {
            try
            {
                DataSet ds = new DataSet();
                DataTable dt;
                CResult result = GetQueryDetail(token, "IS_043");
                if (result.retType != ResultType.Success) { SendResult(result); return; }
                // The sort set on DefaultView takes effect through ToTable, which copies the rows
                // in VisibleIndex order into the new table.
                dt = (result.retData as DataSet).Tables[0]; dt.DefaultView.Sort = "VisibleIndex ASC";
                ds.Tables.Add(dt.DefaultView.ToTable("smQueryDetail"));

                result = ExecuteQuery(token, "IS_020", "SM", "<NewDataSet/>", "");
                if (result.retType != ResultType.Success) { SendResult(result); return; }
                // ToTable with distinct set to false and two column names keeps every row but only
                // the ProductID and ProductName columns.
                dt = (result.retData as DataSet).Tables[0].DefaultView.ToTable("Product", false, "ProductID", "ProductName");
                ds.Tables.Add(dt);

                result = GetSystemConstants(token, "isContract_Status");
                if (result.retType != ResultType.Success) { SendResult(result); return; }
                // Keeps only the constants with keys H, C and V. CopyToDataTable throws
                // InvalidOperationException when none match, which the catch reports as an error.
                dt = (result.retData as DataTable).Select("ConstKey IN ('H','C','V')").CopyToDataTable().DefaultView.ToTable("isContractSheet_Status", false, "ConstKey", "ValueStr1");
                ds.Tables.Add(dt);
                SendData(ds);
            }
            catch (Exception ex) { SendError(int.MaxValue, ex.Message); }
        }
        /// <summary>
        /// Runs list query IS_043 over filter criteria sent as an array of BusinessObject entries,
        /// each holding a FieldName and a Value. Entries named BeginDate and EndDate must both be
        /// present and non-empty, and their span is limited to three calendar months.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [System.Web.Script.Services.ScriptMethod(ResponseFormat = System.Web.Script.Services.ResponseFormat.Json, UseHttpGet = true)]
        public void SheetList_Search(string token, string json)
        {
            try
            {
                XDocument xDoc = JsonConvert.DeserializeXNode(json, "NewDataSet");
                var businessObject = xDoc.Root.Elements("BusinessObject");
                // An entry without a FieldName element makes .Value throw; the catch reports it.
                XElement item = businessObject.FirstOrDefault(el => el.Element("FieldName").Value == "BeginDate");
                if (item == null || item.Element("Value").Value == "")
                {
                    SendError(int.MaxValue, "Эхлэх огноо оруулаагүй байна.");
                    return;
                }
                // DateTime.Parse uses the server's current culture. An unparseable value throws a
                // FormatException, which ends up as an error reply.
                DateTime beginDate = DateTime.Parse(item.Element("Value").Value);
                item = businessObject.FirstOrDefault(el => el.Element("FieldName").Value == "EndDate");
                if (item == null || item.Element("Value").Value == "")
                {
                    SendError(int.MaxValue, "Дуусах огноо оруулаагүй байна.");
                    return;
                }
                DateTime endDate = DateTime.Parse(item.Element("Value").Value);
                // Counts calendar months only, ignoring days and the order of the two dates. Month
                // 1 to month 4 of one year gives 3 and passes whatever the days are. Month 11 to
                // month 3 of the next year gives 12 times minus 1, plus 11, minus 3, which is
                // minus 4, so 4, and is rejected.
                if (Math.Abs((12 * (beginDate.Year - endDate.Year)) + beginDate.Month - endDate.Month) > 3)
                {
                    SendError(int.MaxValue, "3 сараас урт хугацаагаар харах боломжгүй.");
                    return;
                }
                xDoc.Descendants().Where(e => e.IsEmpty).Remove();
                // The stripped XML goes to query IS_043, the same query whose column definitions
                // SheetList_Initialize loads, with IS00027 as the last argument.
                CResult result = ExecuteQuery(token, "IS_043", "SM", xDoc.ToString(), "IS00027");
                if (result.retType != ResultType.Success) { SendResult(result); return; }
                SendData((result.retData as DataSet).Tables[0].DefaultView.ToTable("isContract"));
            }
            catch (Exception ex) { SendError(int.MaxValue, ex.Message); }
        }

        /// <summary>
        /// Checks a contract and its item in a fixed order. At the first failure it sends that
        /// field's message and returns false, so the caller just stops. Blank required fields and
        /// non-positive amounts are rejected. Begin must not be after end, and the premium must
        /// stay below the valued amount. The customer, agent and sheet number are then checked
        /// through helper calls, which return false without a message being sent here. As a side
        /// effect, xContract's Duration element is overwritten.
        /// </summary>
        private bool Sheet_Validate(string token, XElement xContract, XElement xContractItem)
        {
            try
            {
                CResult result = null;
                DataTable dt = null;
                if (xContract.Element("AgentID").Value == "")
                {
                    SendError(int.MaxValue, "Төлөөлөгчийн мэдээллийг оруулаагүй байна.");
                    return false;
                }

                if (xContract.Element("ContractDate").Value == "")
                {
                    SendError(int.MaxValue, "Баталгааны огноо мэдээллийг оруулаагүй байна.");
                    return false;
                }

                if (xContractItem.Element("ProductID").Value == "")
                {
                    SendError(int.MaxValue, "Бүтээгдэхүүн мэдээллийг оруулаагүй байна.");
                    return false;
                }

                if (xContract.Element("CustID").Value == "")
                {
                    SendError(int.MaxValue, "Даатгуулагч мэдээллийг оруулаагүй байна.");
                    return false;
                }
                // When the customer check fails, no message is sent from this method.
                if (!CheckCustExists(token, xContract.Element("CustID").Value))
                {
                    return false;
                }

                if (xContract.Element("BeginDate").Value == "")
                {
                    SendError(int.MaxValue, "Эхлэх огноо мэдээллийг оруулаагүй байна.");
                    return false;
                }

                if (xContract.Element("EndDate").Value == "")
                {
                    SendError(int.MaxValue, "Дуусах огноо мэдээллийг оруулаагүй байна.");
                    return false;
                }

                if (xContract.Element("Status").Value == "")
                {
                    SendError(int.MaxValue, "Төлөв мэдээллийг оруулаагүй байна.");
                    return false;
                }

                if (xContract.Element("Type").Value == "")
                {
                    SendError(int.MaxValue, "Төрөл мэдээллийг оруулаагүй байна.");
                    return false;
                }

                // The amounts are converted with CShared.ToDecimal; any result of zero or less is
                // rejected.
                if (CShared.ToDecimal(xContractItem.Element("ActualAmt").Value) <= 0)
                {
                    SendError(int.MaxValue, "Үнэлгээ мэдээлэл буруу байна.");
                    return false;
                }

                if (CShared.ToDecimal(xContractItem.Element("BasePremiumAmt").Value) <= 0)
                {
                    SendError(int.MaxValue, "Төлөх эцсийн хураамж буруу байна.");
                    return false;
                }

                if (CShared.ToDecimal(xContractItem.Element("PremiumAmt").Value) <= 0)
                {
                    SendError(int.MaxValue, "Төлөх эцсийн хураамж буруу байна.");
                    return false;
                }

                DateTime beginDate = CShared.ToDate(xContract.Element("BeginDate").Value);
                DateTime endDate = CShared.ToDate(xContract.Element("EndDate").Value);

                if (beginDate > endDate)
                {
                    SendError(int.MaxValue, "Эхлэх огноо дуусах огнооноос их байж болохгүй.");
                    return false;
                }

                // Duration is the absolute month difference with days ignored. A begin in month 3
                // and an end in month 9 of the same year give 6.
                xContract.Element("Duration").Value = Math.Abs((12 * (beginDate.Year - endDate.Year)) + beginDate.Month - endDate.Month).ToString();

                // The premium must be strictly less than the valued amount; for example, ActualAmt
                // 1000 with PremiumAmt 1000 is rejected.
                if (CShared.ToDecimal(xContractItem.Element("PremiumAmt").Value) >= CShared.ToDecimal(xContractItem.Element("ActualAmt").Value))
                {
                    SendError(int.MaxValue, "Нийт хураамж үнэлгээтэй тэнцүү эсвэл их байж болохгүй.");
                    return false;
                }

                if (!CheckAgentExists(token, xContract.Element("AgentID").Value))
                {
                    return false;
                }

                // CheckAutoSheetNo takes an array; here it is given just the one item.
                if (!CheckAutoSheetNo(token, new XElement[] { xContractItem }))
                {
                    return false;
                }

                result = ExecuteQuery(token, "uspis_SEL_isGZDType", "SM", "<NewDataSet/>", "");
                if (result.retType != ResultType.Success) { SendResult(result); return false; }
                // Reads the GZInsurance column from the second table (index 1) of the
                // uspis_SEL_isGZDType result.
                dt = (result.retData as DataSet).Tables[1].DefaultView.ToTable("isSetup", false, "GZInsurance");
                // When the item's product equals the first row's GZInsurance value, five more
                // fields become mandatory. With no setup row, these checks are skipped.
                if (dt.Rows.Count > 0 && xContractItem.Element("ProductID").Value == dt.Rows[0]["GZInsurance"].ToString())
                {
                    if (xContractItem.Element("CountryType").Value == "")
                    {
                        SendError(int.MaxValue, "Улс бүсийн мэдээллийг сонгоно уу.");
                        return false;
                    }
                    if (xContractItem.Element("InsType").Value == "")
                    {
                        SendError(int.MaxValue, "Даатгалын төрөл мэдээллийг сонгоно уу.");
                        return false;
                    }
                    if (xContractItem.Element("PackageType").Value == "")
                    {
                        SendError(int.MaxValue, "Даатгуулах бүлэг мэдээллийг сонгоно уу.");
                        return false;
                    }
                    if (CShared.ToDecimal(xContractItem.Element("Limit").Value) <= 0)
                    {
                        SendError(int.MaxValue, "Сонгосон дүн (Limit) мэдээллийг оруулана уу.");
                        return false;
                    }
                    if (CShared.ToDecimal(xContractItem.Element("Rate").Value) <= 0)
                    {
                        SendError(int.MaxValue, "Ханш мэдээллийг оруулана уу.");
                        return false;
                    }
                }
                return true;
            }
            catch (Exception ex) { SendError(int.MaxValue, ex.Message); }
            // Reached only after an exception, which has already been reported.
            return false;
        }

        /// <summary>
        /// Saves uploaded pictures into the folder for one case. The JSON holds a CaseNo and a list
        /// of isCasePics entries, each with a name and a data URL. All names are checked before any
        /// file is written, so a rejected name or duplicate leaves the folder unchanged.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [System.Web.Script.Services.ScriptMethod(ResponseFormat = System.Web.Script.Services.ResponseFormat.Json, UseHttpGet = true)]
        public void CasePics_Add(string token, string json)
        {
            try
            {
                CGlobalsERP _globals;
                if (CheckLogin(token, out _globals))
                {
                    XDocument xDoc = JsonConvert.DeserializeXNode(json, "NewDataSet");
                    
                    XElement xCaseNo = xDoc.Root.Element("CaseNo");
                    var xCasePics = xDoc.Root.Elements("isCasePics");

                    // Element returns null when CaseNo is absent. A missing picture list shows up
                    // as an empty sequence, which the Any check below catches.
                    if (xCaseNo == null || xCasePics == null)
                    {
                        SendError(int.MaxValue, "Хүсэлт алдаатай байна.");
                        return;
                    }
                    if (xCaseNo.Value == "" || !xCasePics.Any())
                    {
                        SendError(int.MaxValue, "Хадгалах мэдээлэл байхгүй байна.");
                        return;
                    }

                    CasePicsAction(token, xCaseNo.Value, (string CasePicsPath) =>
                    {
                        var pictures = xCasePics.ToList();
                        // A case folder may hold at most 10 files in total. For example, 7
                        // existing plus 3 new are allowed, but 7 plus 4 are rejected.
                        if (Directory.GetFiles(CasePicsPath).Length + pictures.Count > 10)
                        {
                            SendError(int.MaxValue, "10-аас олон файл хадгалах боломжгүй.");
                            return;
                        }
                        //Файл давхардаж байгаа эсэх шалгах
                        foreach (XElement picture in pictures)
                        {
                            string fileName = picture.Element("name").Value;
                            // A name such as one containing ".." path segments or a rooted path
                            // resolves outside the case folder, and is rejected.
                            if (!IsInsideFolder(CasePicsPath, Path.Combine(CasePicsPath, fileName)))
                            {
                                SendError(int.MaxValue, "< " + fileName + " > файлын нэр буруу байна.");
                                // This return ends only the callback. CasePicsAction still
                                // disconnects the share in its finally block.
                                return;
                            }
                            if (File.Exists(Path.Combine(CasePicsPath, fileName)))
                            {
                                SendError(int.MaxValue, "< " + fileName + " > нэртэй файл давхардаж байна.");
                                return;
                            }
                        }
                        //Хадгалах
                        foreach (XElement picture in pictures)
                        {
                            string fileName = picture.Element("name").Value;
                            string filepath = Path.Combine(CasePicsPath, fileName);

                            // The url is expected as "data:<type>;base64,<payload>" and is split
                            // at its first comma into two parts. A value with no comma leaves
                            // content with one element, so content[1] throws and the catch reports
                            // it.
                            string[] content = picture.Element("url").Value.Split(new char[] { ',' }, 2);
                            File.WriteAllBytes(filepath, Convert.FromBase64String(content[1]));
                        }
                        // SendData(null) is the success reply when there is no data to return.
                        SendData(null);
                    });
                }
                else
                {
                    SendError(101, "Дахин нэвтэрнэ үү.");
                }
            }
            catch (Exception ex) { SendError(int.MaxValue, ex.Message); }
        }

        /// <summary>
        /// Returns every file in the case folder as a row of name, index and data URL. Each file is
        /// read whole and base64-encoded, and every one is labelled image/jpeg whatever its actual
        /// format.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [System.Web.Script.Services.ScriptMethod(ResponseFormat = System.Web.Script.Services.ResponseFormat.Json, UseHttpGet = true)]
        public void CasePics_List(string token, string CaseNo)
        {
            try
            {
                CGlobalsERP _globals;
                if (CheckLogin(token, out _globals))
                {
                    if (string.IsNullOrEmpty(CaseNo))
                    {
                        SendError(int.MaxValue, "Дуудлагын дугаар хоосон байна.");
                        return;
                    }

                    // CasePicsAction creates a missing case folder, so a case with no pictures
                    // yields an empty fileList table rather than an error.
                    CasePicsAction(token, CaseNo, (string CasePicsPath) =>
                    {
                        DataTable dt = new DataTable("fileList");
                        dt.Columns.Add("name");
                        dt.Columns.Add("uid");
                        dt.Columns.Add("url");
                        string[] files = Directory.GetFiles(CasePicsPath);
                        for (int i = 0; i < files.Length; i++)
                        {
                            dt.Rows.Add(new object[] { Path.GetFileName(files[i]), i, "data:image/jpeg;base64," + Convert.ToBase64String(File.ReadAllBytes(files[i])) });
                        }

                        DataSet ds = new DataSet();
                        ds.Tables.Add(dt);
                        SendData(ds);
                    });
                }
                else
                {
                    SendError(101, "Дахин нэвтэрнэ үү.");
                }
            }
            catch (Exception ex) { SendError(int.MaxValue, ex.Message); }
        }

        /// <summary>
        /// Deletes one named file from a case folder. A file that does not exist still gets a
        /// success reply.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [System.Web.Script.Services.ScriptMethod(ResponseFormat = System.Web.Script.Services.ResponseFormat.Json, UseHttpGet = true)]
        public void CasePics_Delete(string token, string CaseNo, string file)
        {
            try
            {
                CGlobalsERP _globals;
                if (CheckLogin(token, out _globals))
                {
                    if (string.IsNullOrEmpty(CaseNo))
                    {
                        SendError(int.MaxValue, "Дугаар хоосон байна.");
                        return;
                    }
                    if (string.IsNullOrEmpty(file))
                    {
                        SendError(int.MaxValue, "Файлын нэр хоосон байна.");
                        return;
                    }

                    CasePicsAction(token, CaseNo, (string CasePicsPath) =>
                    {
                        string filepath = Path.Combine(CasePicsPath, file);
                        if (!IsInsideFolder(CasePicsPath, filepath))
                        {
                            SendError(int.MaxValue, "Файлын нэр буруу байна.");
                            return;
                        }
                        if (File.Exists(filepath))
                        {
                            File.Delete(filepath);
                        }
                        SendData(null);
                    });
                }
                else
                {
                    SendError(101, "Дахин нэвтэрнэ үү.");
                }
            }
            catch (Exception ex) { SendError(int.MaxValue, ex.Message); }
        }

        /// <summary>
        /// Resolves the configured base folder, connects to its share root, and creates the base
        /// folder if missing. It then reconnects at the base folder itself, creates the case
        /// subfolder, and runs action with that subfolder's path while connected. Every failure
        /// sends its own error, so callers only supply the action, and the action must send the
        /// success reply itself.
        /// </summary>
        private void CasePicsAction(string token, string CaseNo, Action<string> action)
        {
            //Дуудлагын зураг хадгалах үндсэн зам авах
            string path = GetCasePicsPath(token);
            // GetCasePicsPath has already sent an error when it returns "".
            if (path == "") return;

            // Файл хадгалах үндсэн замын руу холбогдох
            string CasePicsRoot = Path.GetPathRoot(path);
            // For a UNC path, GetPathRoot returns its server-and-share part, so the base folder
            // can be created even when it does not exist yet. The connection is dropped again in
            // finally.
            if (ConnectSharedFolder(CasePicsRoot))
            {
                try
                {
                    //Зураг хадгалах үндсэн зам байхгүй бол үүсгэнэ.
                    if (!Directory.Exists(path))
                    {
                        // CreateDirectory also creates any missing parent folders.
                        Directory.CreateDirectory(path);
                    }
                }
                finally
                {
                    //Директорийн замын холболтыг салгах
                    DisconnectSharedFolder(CasePicsRoot);
                }
            }
            else
            {
                SendError(int.MaxValue, "Файл хадгалах серверт хандаж чадсангүй.");
                return;
            }

            // basePath keeps the base folder because path is reassigned to the case subfolder
            // below.
            string basePath = path;
            if (ConnectSharedFolder(basePath))
            {
                try
                {
                    path = Path.Combine(path, CaseNo);
                    // Path.Combine returns CaseNo alone when CaseNo is rooted, and ".." segments
                    // climb out of the base folder. Both cases fail this check.
                    if (!IsInsideFolder(basePath, path))
                    {
                        SendError(int.MaxValue, "Дуудлагын дугаар буруу байна.");
                        // This return still runs the finally block, which disconnects the share.
                        return;
                    }
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }
                    // The callback runs synchronously, so its file operations happen while the
                    // share is still connected.
                    action.Invoke(path);
                }
                finally
                {
                    // path now holds the case subfolder; the connection is that of the base folder.
                    DisconnectSharedFolder(basePath);
                }
            }
            else
            {
                SendError(int.MaxValue, "Файл хадгалах зам руу хандаж чадсангүй.");
                return;
            }
        }

        /// <summary>
        /// Both paths are made absolute and compared case-insensitively. Exactly one separator is
        /// appended to the folder first. Without it, a folder ending in "pics" would also match a
        /// sibling ending in "pics2". It also means the folder itself does not count as inside.
        /// </summary>
        private static bool IsInsideFolder(string folder, string path)
        {
            string root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Reads the configured picture folder from the first row's CasePicsPath column of query
        /// IS_135. An empty string is the failure signal, returned only after an error has been
        /// sent.
        /// </summary>
        private string GetCasePicsPath(string token)
        {
            CResult result = ExecuteQuery(token, "IS_135", "IN", "<NewDataSet/>", "");
            if (result.retType != ResultType.Success)
            {
                SendResult(result);
                return "";
            }

            DataSet ds = result.retData as DataSet;
            if (ds == null || ds.Tables.Count == 0)
            {
                SendError(int.MaxValue, "Тохиргооны мэдээлэл олдсонгүй.");
                return "";
            }

            // "as string" yields null for a DBNull column, so a null or empty configured value
            // falls into the same error below.
            string path = (ds.Tables[0].Rows.Count >= 1 ? ds.Tables[0].Rows[0]["CasePicsPath"] as string : "");
            if (path == null || path == "")
            {
                SendError(int.MaxValue, "Тохиргоо хийгдээгүй байна.");
                return "";
            }

            return path;
        }

        /// <summary>
        /// Returns true only when connectToRemote returns null. Pinging happens only when the URI
        /// host is a literal IP address, and a failed ping returns false; host names skip the ping.
        /// Any existing connection to the path is dropped first, and every exception, including a
        /// path that new Uri rejects, becomes false.
        /// </summary>
        private bool ConnectSharedFolder(string path)
        {
            try
            {
                using (System.Net.NetworkInformation.Ping ping = new System.Net.NetworkInformation.Ping())
                {
                    // new Uri throws on a value that is not an absolute URI. That exception is
                    // swallowed below and the method returns false. Mono's Uri refuses the bare
                    // root "/" of a local path, so that one is given as the file URI it stands for.
                    Uri uri = new Uri(path == "/" ? "file:///" : path);
                    System.Net.IPAddress ipAddress;
                    // IP хаягаар шалгах үед серверээс хариу ирээгүй бол ямар ч холбогдолт хийхгүй.
                    if (System.Net.IPAddress.TryParse(uri.Host, out ipAddress) && ping.Send(ipAddress).Status != System.Net.NetworkInformation.IPStatus.Success)
                    {
                        return false;
                    }
                }
                
                // Сүлжээний зам руу холбогдоогүй байх үед алдаа гарсан.
                PinvokeWindowsNetworking.disconnectRemote(path);

                // Холболт хийж хандаж чадвал үр дүн хоосон буюу амжилттай болно.
                if (PinvokeWindowsNetworking.connectToRemote(path) == null)
                {
                    return true;
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Only drops the connection; no result is checked.
        /// </summary>
        private void DisconnectSharedFolder(string path)
        {
            PinvokeWindowsNetworking.disconnectRemote(path);
        }

        /// <summary>
        /// Sends permission tables first, then departments, position types and employee statuses.
        /// Each of the last three queries must succeed, or its result is sent instead and nothing
        /// else.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [System.Web.Script.Services.ScriptMethod(ResponseFormat = System.Web.Script.Services.ResponseFormat.Json, UseHttpGet = true)]
        public void Employees_Initialize(string token)
        {
            try
            {
                DataSet ds = new DataSet();
                DataTable dt;
                CResult result = CheckPermissions(token);
                if (result.retType != ResultType.Success) { SendResult(result); return; }
                // CheckPermissions returns an array of DataTables, all of which are added as they
                // are.
                ds.Tables.AddRange(result.retData as DataTable[]);

                result = ExecuteQuery(token, "HR_027", "SM", "<NewDataSet/>", "WEB");
                if (result.retType != ResultType.Success) { SendResult(result); return; }
                // Only the ID and Descr columns are kept, under the names the client uses.
                dt = (result.retData as DataSet).Tables[0].DefaultView.ToTable("Department", false, "DepartmentID", "Descr");
                ds.Tables.Add(dt);

                result = ExecuteQuery(token, "HR_002", "SM", "<NewDataSet/>", "WEB");
                if (result.retType != ResultType.Success) { SendResult(result); return; }
                dt = (result.retData as DataSet).Tables[0].DefaultView.ToTable("PosType", false, "PosTypeID", "Descr");
                ds.Tables.Add(dt);

                result = GetSystemConstants(token, "hrEmp_Status");
                if (result.retType != ResultType.Success) { SendResult(result); return; }
                // The status constants table is added without renaming or column filtering.
                ds.Tables.Add(result.retData as DataTable);
                SendData(ds);
            }
            catch (Exception ex) { SendError(int.MaxValue, ex.Message); }
        }

        /// <summary>
        /// Returns permission tables plus an employee's profile from Web_EmpProfile. The first six
        /// result tables are renamed by position: employee detail, family members, education,
        /// experience history, language skills and other skills. Any further tables are ignored.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [System.Web.Script.Services.ScriptMethod(ResponseFormat = System.Web.Script.Services.ResponseFormat.Json, UseHttpGet = true)]
        public void Profile_Get(string token, string EmpCode)
        {
            try
            {
                DataSet ds = new DataSet();
                CResult result = CheckPermissions(token);
                if (result.retType != ResultType.Success) { SendResult(result); return; }
                ds.Tables.AddRange(result.retData as DataTable[]);

                result = ExecuteQuery(token, "Web_EmpProfile", "SM",
                    "<NewDataSet><BusinessObject>" +
                    "<EmpCode>" + System.Security.SecurityElement.Escape(EmpCode) + "</EmpCode>" +
                    "</BusinessObject></NewDataSet>", "");
                if (result.retType != ResultType.Success) { SendResult(result); return; }

                DataSet profile = result.retData as DataSet;
                // Fewer than six tables would make the positional renaming below fail, so that
                // case is reported before any table is copied.
                if (profile == null || profile.Tables.Count < 6)
                {
                    SendError(int.MaxValue, "Мэдээллийг татахад алдаа гарлаа.");
                    return;
                }

                ds.Tables.Add(profile.Tables[0].DefaultView.ToTable("EmpDtl"));
                ds.Tables.Add(profile.Tables[1].DefaultView.ToTable("FamilyMember"));
                ds.Tables.Add(profile.Tables[2].DefaultView.ToTable("Education"));
                ds.Tables.Add(profile.Tables[3].DefaultView.ToTable("ExperienceHistory"));
                ds.Tables.Add(profile.Tables[4].DefaultView.ToTable("LanguageSkill"));
                ds.Tables.Add(profile.Tables[5].DefaultView.ToTable("Skill"));

                SendData(ds);
            }
            catch (Exception ex) { SendError(int.MaxValue, ex.Message); }
        }
    }
}
