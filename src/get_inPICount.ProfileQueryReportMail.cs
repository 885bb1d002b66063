/*
 * Backs a set of JSON-over-GET web methods for employee profile edits, generic queries, reports,
 * constants, documents, password changes and e-mail. Most methods turn the JSON argument into an
 * XML document rooted at NewDataSet and check the fields they require. They then hand that XML to
 * the ExecuteQuery, GenerateReport or GenerateFile helpers and stream the outcome back through
 * SendData, SendResult or SendError rather than returning it. Errors mostly use code int.MaxValue,
 * a failed login uses 101, and Send_Email signals success with code 0. The bool-returning
 * sendEmail and checkLogin share the instance fields connection, command and isConnected, so they
 * open, use and close that connection within a single call.
 */
using System;
using System.Web;
using System.Web.Services;
using System.Web.Script.Services;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Linq;
using Infinity.SM.S.Admin;
using Shared.Library;
using Shared.Entity;
using Newtonsoft.Json;
using System.Data;
using System.Data.SqlClient;
using DevExpress.XtraReports.UI;
using System.IO;
using Infinity.Shared.C.Globals;
using System.Net.Mail;
using System.Net;
using System.Security;

namespace inPICountService {
    public partial class get_inPICount : System.Web.Services.WebService
    {
        /// <summary>
        /// Validates and saves one section of an employee profile chosen by
        /// BusinessObject/ProfileType. It then stores a Profile section's picture as a file and
        /// sends back the saved rows. Nothing is written unless every element in the section passes
        /// its checks.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json, UseHttpGet = true)]
        public void Profile_Modify(string token, string json)
        {
            try
            {
                CGlobalsERP _globals;
                // _globals is filled by CheckLogin and used later for the user name stamped onto
                // the request; when CheckLogin fails, the else branch at the end reports code 101.
                if (CheckLogin(token, out _globals))
                {
                    // JSON -> XML
                    XDocument xDoc = JsonConvert.DeserializeXNode(json, "NewDataSet");

                    // JSON oor irsen ProfileType хүртэл байгаа эсэхийг шалгана.
                    XElement xBusinessObject = xDoc.Root.Element("BusinessObject");

                    // Without a BusinessObject element there is no ProfileType to choose the
                    // validation branch, so the request is rejected before anything is read.
                    if (xBusinessObject == null)
                    {
                        SendError(int.MaxValue, "Хүсэлт алдаатай байна.");
                        return;
                    }
                    XElement xProfileType = xBusinessObject.Element("ProfileType");
                    if (xProfileType == null || xProfileType.Value == "")
                    {
                        SendError(int.MaxValue, "Хүсэлт алдаатай байна.");
                        return;
                    }

                    // Profile, Registry, Account and EmergencyContact are all parts of one record
                    // held in EmpDtl elements; any other type names its own element, e.g.
                    // ProfileType "Education" makes the loop visit every Education element.
                    string tableName = "";
                    switch (xProfileType.Value)
                    {
                        case "Profile":
                        case "Registry":
                        case "Account":
                        case "EmergencyContact":
                            tableName = "EmpDtl";
                            break;
                        default:
                            tableName = xProfileType.Value;
                            break;
                    }
                    // Each matching element is checked in turn, and the first failing field ends
                    // the whole request with its own message. An element with no matches leaves
                    // the loop empty, and the save still runs.
                    foreach (XElement xElement in xDoc.Root.Elements(tableName))
                    {
                        switch (xProfileType.Value)
                        {
                            case "Profile":
                                // Element(...) returns null when the JSON lacks that property, so
                                // reading .Value throws; the outer catch then reports the
                                // exception message instead of the field-specific one.
                                if (xElement.Element("EmpLName").Value == "")
                                {
                                    SendError(int.MaxValue, "Овог оруулаагүй байна.");
                                    return;
                                }
                                if (xElement.Element("EmpFName").Value == "")
                                {
                                    SendError(int.MaxValue, "Нэр оруулаагүй байна.");
                                    return;
                                }
                                if (xElement.Element("LastName1").Value == "")
                                {
                                    SendError(int.MaxValue, "Last Name оруулаагүй байна.");
                                    return;
                                }
                                if (xElement.Element("FirstName1").Value == "")
                                {
                                    SendError(int.MaxValue, "First Name оруулаагүй байна.");
                                    return;
                                }
                                if (xElement.Element("Phone").Value == "")
                                {
                                    SendError(int.MaxValue, "Утасны дугаар оруулаагүй байна.");
                                    return;
                                }
                                DateTime BirthDate;
                                // TryParse follows the server culture and fails on an empty
                                // string, so a missing birth date and an unreadable one get the
                                // same message.
                                if (!DateTime.TryParse(xElement.Element("BirthDate").Value, out BirthDate))
                                {
                                    SendError(int.MaxValue, "Төрсөн огноо оруулаагүй эсвэл буруу оруулсан байна.");
                                    return;
                                }
                                else
                                {
                                    // Dates are rewritten in place before the XML is sent, e.g.
                                    // "2/3/1990" parsed under en-US culture becomes "1990.02.03",
                                    // so the query receives one fixed layout whatever the client
                                    // sent.
                                    xElement.Element("BirthDate").Value = BirthDate.ToString("yyyy.MM.dd");
                                }
                                if (xElement.Element("Gender").Value == "")
                                {
                                    SendError(int.MaxValue, "Хүйс оруулаагүй байна.");
                                    return;
                                }
                                if (xElement.Element("Addr1").Value == "")
                                {
                                    SendError(int.MaxValue, "Хаяг оруулаагүй байна.");
                                    return;
                                }
                                if (xElement.Element("EmpCode").Value == "")
                                {
                                    SendError(int.MaxValue, "Ажилтны код оруулаагүй байна.");
                                    return;
                                }
                                DateTime HireDate;
                                // Unlike BirthDate, HireDate is optional: a value that fails to
                                // parse is left exactly as sent instead of being rejected.
                                if (DateTime.TryParse(xElement.Element("HireDate").Value, out HireDate))
                                {
                                    xElement.Element("HireDate").Value = HireDate.ToString("yyyy.MM.dd");
                                }
                                break;
                            case "Registry":
                                if (xElement.Element("RegistryNumber").Value == "")
                                {
                                    SendError(int.MaxValue, "Регистрийн дугаар оруулаагүй байна.");
                                    return;
                                }
                                if (xElement.Element("CountryID").Value == "")
                                {
                                    SendError(int.MaxValue, "Иргэний харъяалал оруулаагүй байна.");
                                    return;
                                }
                                if (xElement.Element("BirthAimagID").Value == "")
                                {
                                    SendError(int.MaxValue, "Төрсөн аймаг оруулаагүй байна.");
                                    return;
                                }
                                if (xElement.Element("BirthSoumID").Value == "")
                                {
                                    SendError(int.MaxValue, "Төрсөн сум оруулаагүй байна.");
                                    return;
                                }
                                if (xElement.Element("BirthPlace").Value == "")
                                {
                                    SendError(int.MaxValue, "Төрсөн газар оруулаагүй байна.");
                                    return;
                                }
                                if (xElement.Element("NationalityID").Value == "")
                                {
                                    SendError(int.MaxValue, "Яс үндэс оруулаагүй байна.");
                                    return;
                                }
                                if (xElement.Element("IsMarried").Value == "")
                                {
                                    SendError(int.MaxValue, "Гэрлэлтийн байдал оруулаагүй байна.");
                                    return;
                                }
                                break;
                            case "Account":
                                if (xElement.Element("BankName").Value == "")
                                {
                                    SendError(int.MaxValue, "Банкны нэр оруулаагүй байна.");
                                    return;
                                }
                                if (xElement.Element("CardNumber").Value == "")
                                {
                                    SendError(int.MaxValue, "Дансны дугаар оруулаагүй байна.");
                                    return;
                                }
                                if (xElement.Element("NDSHTypeID").Value == "")
                                {
                                    SendError(int.MaxValue, "Даатгуулагчийн төрөл оруулаагүй байна.");
                                    return;
                                }
                                if (xElement.Element("NDDNumber").Value == "")
                                {
                                    SendError(int.MaxValue, "НД дэвтрийн дугаар оруулаагүй байна.");
                                    return;
                                }
                                if (xElement.Element("EMDNumber").Value == "")
                                {
                                    SendError(int.MaxValue, "ЭМД дэвтрийн дугаар оруулаагүй байна.");
                                    return;
                                }

                                break;
                            case "EmergencyContact":
                                if (xElement.Element("EmergencyContact").Value == "")
                                {
                                    SendError(int.MaxValue, "Холбогдох хүний мэдээлэл оруулаагүй байна.");
                                    return;
                                }

                                break;
                            // Both Education dates are required and normalised to yyyy.MM.dd;
                            // there is no check that ToYear comes after FromYear.
                            case "Education":
                                DateTime FromYear;
                                if (!DateTime.TryParse(xElement.Element("FromYear").Value, out FromYear))
                                {
                                    SendError(int.MaxValue, "Элссэн огноо оруулаагүй эсвэл буруу оруулсан байна.");
                                    return;
                                }
                                else
                                {
                                    xElement.Element("FromYear").Value = FromYear.ToString("yyyy.MM.dd");
                                }
                                DateTime ToYear;
                                if (!DateTime.TryParse(xElement.Element("ToYear").Value, out ToYear))
                                {
                                    SendError(int.MaxValue, "Төгссөн огноо оруулаагүй эсвэл буруу оруулсан байна.");
                                    return;
                                }
                                else
                                {
                                    xElement.Element("ToYear").Value = ToYear.ToString("yyyy.MM.dd");
                                }
                                if (xElement.Element("DegreeID").Value == "")
                                {
                                    SendError(int.MaxValue, "Боловсролын зэрэг оруулаагүй байна.");
                                    return;
                                }
                                if (xElement.Element("ProfessionID").Value == "")
                                {
                                    SendError(int.MaxValue, "Эзэмшсэн мэргэжил оруулаагүй байна.");
                                    return;
                                }
                                if (xElement.Element("CertificateNo").Value == "")
                                {
                                    SendError(int.MaxValue, "Дипломын дугаар оруулаагүй байна.");
                                    return;
                                }
                                if (xElement.Element("SchoolName").Value == "")
                                {
                                    SendError(int.MaxValue, "Сургуулийн нэр оруулаагүй байна.");
                                    return;
                                }

                                break;
                            case "ExperienceHistory":
                                if (xElement.Element("OrgName").Value == "")
                                {
                                    SendError(int.MaxValue, "Байгууллагын нэр оруулаагүй байна.");
                                    return;
                                }
                                if (xElement.Element("PositionDesc").Value == "")
                                {
                                    SendError(int.MaxValue, "Албан тушаалын нэр оруулаагүй байна.");
                                    return;
                                }
                                // ExperienceHistory requires both DateFrom and DateTo; an element
                                // without a DateTo value fails here.
                                DateTime DateFrom;
                                if (!DateTime.TryParse(xElement.Element("DateFrom").Value, out DateFrom))
                                {
                                    SendError(int.MaxValue, "Ажилд орсон огноо оруулаагүй эсвэл буруу оруулсан байна.");
                                    return;
                                }
                                else
                                {
                                    xElement.Element("DateFrom").Value = DateFrom.ToString("yyyy.MM.dd");
                                }
                                DateTime DateTo;
                                if (!DateTime.TryParse(xElement.Element("DateTo").Value, out DateTo))
                                {
                                    SendError(int.MaxValue, "Ажлаас гарсан огноо оруулаагүй эсвэл буруу оруулсан байна.");
                                    return;
                                }
                                else
                                {
                                    xElement.Element("DateTo").Value = DateTo.ToString("yyyy.MM.dd");
                                }

                                break;
                            case "FamilyMember":
                                if (xElement.Element("RelationID").Value == "")
                                {
                                    SendError(int.MaxValue, "Хэн болохыг оруулаагүй байна.");
                                    return;
                                }
                                if (xElement.Element("FirstName").Value == "")
                                {
                                    SendError(int.MaxValue, "Нэр оруулаагүй байна.");
                                    return;
                                }
                                // FamilyMember elements carry their own BirthDate, validated and
                                // reformatted the same way as the Profile one.
                                DateTime BirthDate1;
                                if (!DateTime.TryParse(xElement.Element("BirthDate").Value, out BirthDate1))
                                {
                                    SendError(int.MaxValue, "Төрсөн огноо оруулаагүй эсвэл буруу оруулсан байна.");
                                    return;
                                }
                                else
                                {
                                    xElement.Element("BirthDate").Value = BirthDate1.ToString("yyyy.MM.dd");
                                }
                                if (xElement.Element("Gender").Value == "")
                                {
                                    SendError(int.MaxValue, "Хүйс оруулаагүй байна.");
                                    return;
                                }
                                if (xElement.Element("PhoneNumber").Value == "")
                                {
                                    SendError(int.MaxValue, "Утасны дугаар оруулаагүй байна.");
                                    return;
                                }
                                if (xElement.Element("CurrentJob").Value == "")
                                {
                                    SendError(int.MaxValue, "Ажил эрхлэлт оруулаагүй байна.");
                                    return;
                                }

                                break;
                            case "LanguageSkill":
                                if (xElement.Element("LanguageID").Value == "")
                                {
                                    SendError(int.MaxValue, "Эзэмшсэн хэл оруулаагүй байна.");
                                    return;
                                }
                                if (xElement.Element("Listening").Value == "")
                                {
                                    SendError(int.MaxValue, "Сонсох чадвар оруулаагүй байна.");
                                    return;
                                }
                                if (xElement.Element("Speaking").Value == "")
                                {
                                    SendError(int.MaxValue, "Ярих чадвар оруулаагүй байна.");
                                    return;
                                }
                                if (xElement.Element("Reading").Value == "")
                                {
                                    SendError(int.MaxValue, "Унших чадвар оруулаагүй байна.");
                                    return;
                                }
                                if (xElement.Element("Writing").Value == "")
                                {
                                    SendError(int.MaxValue, "Бичих чадвар оруулаагүй байна.");
                                    return;
                                }
                                break;
                            case "Skill":
                                if (xElement.Element("SkillTypeID").Value == "")
                                {
                                    SendError(int.MaxValue, "Ур чадвар оруулаагүй байна.");
                                    return;
                                }
                                if (xElement.Element("LevelValue").Value == "")
                                {
                                    SendError(int.MaxValue, "Түвшин оруулаагүй байна.");
                                    return;
                                }
                                if (xElement.Element("Note").Value == "")
                                {
                                    SendError(int.MaxValue, "Ур чадварын тухай мэдээлэл оруулаагүй байна.");
                                    return;
                                }

                                break;
                            // Profile types not listed here are passed through without field
                            // checks.
                            default:
                                break;
                        }

                    }
                    // The logged-in user's name is added after validation so the query receives it
                    // with every section type.
                    xBusinessObject.Add(new XElement("LastUserName", _globals.LoggedSysuser.UserName));

                    //XML Хоосолсныг устгана.
                    xDoc.Descendants().Where(e => e.IsEmpty).Remove();

                    // All sections go through the same Web_EmpMod query; the XML itself, with
                    // ProfileType inside BusinessObject, tells it which section is being saved.
                    CResult rt = ExecuteQuery(token, "Web_EmpMod", "SM", xDoc.ToString());
                    if (rt.retType != ResultType.Success)
                    {
                        SendResult(rt);
                        return;
                    }

                    // The picture is written only after a successful save, and only for the
                    // Profile section.
                    if (xProfileType.Value == "Profile")
                    {
                        try
                        {
                            // Element returns the first EmpDtl element, so with several only the
                            // first one's picture and EmpCode are used.
                            XElement xElement = xDoc.Root.Element(tableName);
                            //Профайл зураг хуулна.
                            string[] part = xElement.Element("profile_image").Value.Split(new char[] { ',' }, 2);
                            // The folder path is made absolute and given a trailing separator so
                            // the StartsWith test below cannot match a sibling folder whose name
                            // merely begins the same way.
                            string avatarDir = Path.GetFullPath(Server.MapPath("~/avatars"));
                            if (!avatarDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
                            {
                                avatarDir += Path.DirectorySeparatorChar;
                            }
                            // The file is named after the employee code, e.g. EmpCode "E001" gives
                            // avatars/E001.jpg, and an existing file is overwritten.
                            string avatarPath = Path.GetFullPath(Path.Combine(avatarDir, xElement.Element("EmpCode").Value + ".jpg"));
                            // A code containing path parts that resolve outside the avatars folder
                            // produces no file, and no error is reported.
                            if (avatarPath.StartsWith(avatarDir, StringComparison.OrdinalIgnoreCase))
                            {
                                // The Split above keeps everything after the first comma, so a
                                // data-URL value "data:image/jpeg;base64,AAAA" yields the Base64
                                // text "AAAA". A value without a comma, a missing element or bad
                                // Base64 throws into the empty catch, and the save is still
                                // reported as done.
                                File.WriteAllBytes(avatarPath, Convert.FromBase64String(part[1]));
                            }
                        }
                        catch
                        {

                        }
                    }

                    // The saved rows come from the query result; a result without a table is
                    // reported as a failure to load the saved data even though the save itself
                    // succeeded.
                    DataSet ds = rt.retData as DataSet;
                    if (ds == null || ds.Tables.Count == 0)
                    {
                        SendError(int.MaxValue, "Хадгалсан мэдээллийг дуудахад алдаа гарлаа.");
                        return;
                    }

                    // The first table is renamed to the element name used above (EmpDtl or the
                    // section name) so the client finds it under the name it sent.
                    ds.Tables[0].TableName = tableName;
                    SendData(ds);
                }
                else
                {
                    SendError(101, "Дахин нэвтэрнэ үү.");
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a missing field element or malformed JSON, ends up here
                // as a plain message.
                SendError(int.MaxValue, ex.Message);
            }
        }

        /// <summary>
        /// Returns the detail rows for one query definition, ordered by VisibleIndex.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json, UseHttpGet = true)]
        public void Get_QueryDetail(string token, string QueryID)
        {
            try
            {
                DataSet ds = new DataSet();
                CResult rt = GetQueryDetail(token, QueryID);
                if (rt.retType != ResultType.Success)
                {
                    SendResult(rt);
                    return;
                }

                var retDs = rt.retData as DataSet;
                // Only the first table is used; a null retData or an empty table set throws and is
                // reported by the catch.
                var orDt = retDs.Tables[0];
                // Sorting is done through the default view, which leaves the row order of the
                // original table unchanged.
                orDt.DefaultView.Sort = "VisibleIndex ASC";
                // ToTable copies the rows in view order into a new table named smQueryDetail. The
                // copy is needed because orDt already belongs to retDs, and a DataTable cannot be
                // added to a second DataSet.
                ds.Tables.Add(orDt.DefaultView.ToTable("smQueryDetail"));

                SendData(ds);
            }
            catch (Exception ex)
            {
                SendError(int.MaxValue, ex.Message);
            }
        }

        /// <summary>
        /// Streams a byte array kept in the application cache under the given key; no token is
        /// checked here.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json, UseHttpGet = true)]
        public void Get_Report(string key)
        {
            // The cast yields null both when the key was never stored and when the cache entry has
            // been evicted or has expired.
            byte[] fileBytes = (byte[])System.Web.HttpRuntime.Cache[key];
            // Clearing first discards anything already buffered, so the raw bytes are the only
            // body content.
            Context.Response.Clear();
            if (fileBytes == null)
            {
                SendError(int.MaxValue, "Мэдээлэл олдсонгүй.");
                return;
            }

            // The bytes are written as-is; no content type or file name is set here.
            Context.Response.BinaryWrite(fileBytes);
        }
        /// <summary>
        /// Runs any query named by QueryID, taking the rest of the JSON as its parameters, and
        /// sends back its data unchanged.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json, UseHttpGet = true)]
        public void Execute_Query(string token, string json)
        {
            try
            {
                // JSON -> XML
                XDocument xDoc = JsonConvert.DeserializeXNode(json, "NewDataSet");

                // QueryID and ModuleID stay in the XML that is sent, so the query sees them
                // alongside its other parameters.
                XElement xElementQueryID = xDoc.Root.Element("QueryID");
                XElement xElementModuleID = xDoc.Root.Element("ModuleID");

                if (xElementQueryID == null || xElementQueryID.Value == "")
                {
                    SendError(int.MaxValue, "Хүсэлт алдаатай байна.");
                    return;
                }

                // Requests that omit ModuleID run against module "SM", as the fixed queries in
                // this class do.
                string sModuleID = "SM";
                if(xElementModuleID != null)
                {
                    sModuleID = xElementModuleID.Value;
                }

                //XML Хоосолсныг устгана.
                xDoc.Descendants().Where(e => e.IsEmpty).Remove();

                // Elements with no content were removed just above, so the query receives only the
                // parameters that carried a value.
                CResult rt = ExecuteQuery(token, xElementQueryID.Value, sModuleID, xDoc.ToString(), "WEB");
                if (rt.retType != ResultType.Success)
                {
                    SendResult(rt);
                    return;
                }

                SendData(rt.retData);
            }
            catch (Exception ex)
            {
                SendError(int.MaxValue, ex.Message);
            }
        }

        /// <summary>
        /// Builds a report from ReportID, an optional Suffix and the remaining JSON fields.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json, UseHttpGet = true)]
        public void Generate_Report(string token, string json)
        {
            try
            {
                // JSON -> XML
                XDocument xDoc = JsonConvert.DeserializeXNode(json, "NewDataSet");

                XElement xElementReportID = xDoc.Root.Element("ReportID");
                // Suffix is optional; when it is absent an empty string is passed on.
                XElement xElementSuffix = xDoc.Root.Element("Suffix");
                if (xElementReportID == null || xElementReportID.Value == "")
                {
                    SendError(int.MaxValue, "Хүсэлт алдаатай байна.");
                    return;
                }

                //XML Хоосолсныг устгана.
                xDoc.Descendants().Where(e => e.IsEmpty).Remove();

                // Nothing is sent from this method on success; any output has to come from
                // GenerateReport.
                GenerateReport(token, xElementReportID.Value, xElementSuffix == null ? "" : xElementSuffix.Value, xDoc.ToString());                
            }
            catch (Exception ex)
            {
                SendError(int.MaxValue, ex.Message);
            }
        }

        /// <summary>
        /// Looks up system constants of one type and passes the outcome straight back, success or
        /// failure alike.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json, UseHttpGet = true)]
        public void Get_Constants(string token, string constType)
        {
            try
            {
                if (string.IsNullOrEmpty(constType))
                {
                    SendError(int.MaxValue, "Хүсэлт алдаатай байна.");
                    return;
                }

                SendResult(GetSystemConstants(token, constType));
            }
            catch (Exception ex)
            {
                SendError(int.MaxValue, ex.Message);
            }
        }

        /// <summary>
        /// Sends an HTML e-mail using sender, password, host, port, timeout, SSL and credential
        /// settings stored as system constants.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json, UseHttpGet = true)]
        public void Send_Email(string token, string recipient, string subject, string body)
        {
            try
            {
                // All three message parts must be present; the token is only used for the constant
                // lookups below.
                if (string.IsNullOrEmpty(recipient) || string.IsNullOrEmpty(subject) || string.IsNullOrEmpty(body))
                {
                    SendError(int.MaxValue, "Хүсэлт алдаатай байна.");
                    return;
                }

                // Each setting is fetched with its own lookup, and the first failed lookup is
                // returned to the caller as is, so a missing setting stops the send.
                var rt = GetSystemConstants(token, "PRemail_from");
                if (rt.retType != ResultType.Success)
                {
                    SendResult(rt);
                    return;
                }
                // Only the first row's ValueStr1 is read; an empty table makes Rows[0] throw, and
                // the catch reports it.
                string mailFrom = (rt.retData as DataTable).Rows[0]["ValueStr1"].ToString();

                rt = GetSystemConstants(token, "PRemail_password");
                if (rt.retType != ResultType.Success)
                {
                    SendResult(rt);
                    return;
                }
                string password = (rt.retData as DataTable).Rows[0]["ValueStr1"].ToString();

                rt = GetSystemConstants(token, "PRemail_SMTPHost");
                if (rt.retType != ResultType.Success)
                {
                    SendResult(rt);
                    return;
                }
                string host = (rt.retData as DataTable).Rows[0]["ValueStr1"].ToString();

                rt = GetSystemConstants(token, "PRemail_Port");
                if (rt.retType != ResultType.Success)
                {
                    SendResult(rt);
                    return;
                }
                string port = (rt.retData as DataTable).Rows[0]["ValueStr1"].ToString();

                rt = GetSystemConstants(token, "PRemail_TimeOut");
                if (rt.retType != ResultType.Success)
                {
                    SendResult(rt);
                    return;
                }
                string timeOut = (rt.retData as DataTable).Rows[0]["ValueStr1"].ToString();

                rt = GetSystemConstants(token, "PRemail_EnableSSL");
                if (rt.retType != ResultType.Success)
                {
                    SendResult(rt);
                    return;
                }
                // Only an exact "Y" switches SSL on; "y", "Yes" or an empty value all leave it
                // off.
                bool enableSSL = (rt.retData as DataTable).Rows[0]["ValueStr1"].ToString() == "Y";

                rt = GetSystemConstants(token, "PRemail_UseDefCred");
                if (rt.retType != ResultType.Success)
                {
                    SendResult(rt);
                    return;
                }
                bool useDefCred = (rt.retData as DataTable).Rows[0]["ValueStr1"].ToString() == "Y";

                using (MailMessage mail = new MailMessage())
                {
                    mail.From = new MailAddress(mailFrom);
                    mail.Subject = subject;
                    mail.Body = body;
                    mail.IsBodyHtml = true;
                    foreach (var m in recipient.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        mail.To.Add(m);
                    }
                    // Port and timeout are stored as text, so a non-numeric value throws a
                    // FormatException here and the send is abandoned.
                    using (SmtpClient smtp = new SmtpClient(host, Convert.ToInt32(port)))
                    {
                        // Credentials are assigned after UseDefaultCredentials because setting
                        // that flag replaces the credentials; in this order the stored sender and
                        // password are what the server receives.
                        smtp.UseDefaultCredentials = useDefCred;
                        smtp.Credentials = new NetworkCredential(mailFrom, password);
                        smtp.DeliveryMethod = SmtpDeliveryMethod.Network;
                        smtp.EnableSsl = enableSSL;
                        // SmtpClient.Timeout is in milliseconds, so a stored "100000" allows 100
                        // seconds.
                        smtp.Timeout = Convert.ToInt32(timeOut);

                        smtp.Send(mail);
                    }
                }
                // Success is reported through the error channel with code 0 and the text
                // "Success".
                SendError(0, "Success");
            }
            catch (Exception ex)
            {
                // Failures include the stack trace as well as the message.
                SendError(int.MaxValue, ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Finds the stored path of a document file by its number through query HR_191 and serves
        /// that file.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json, UseHttpGet = true)]
        public void Get_DocumentFile(string token, string documentFileNo)
        {
            try
            {
                if (string.IsNullOrEmpty(documentFileNo))
                {
                    SendError(int.MaxValue, "Хүсэлт алдаатай байна.");
                    return;
                }
                // The number is escaped before being spliced into the XML, e.g. "A&B" becomes
                // "A&amp;B", so characters like < and & cannot break the document.
                var rt = ExecuteQuery(token, "HR_191", "SM", "<NewDataSet><BusinessObject><FieldName>DocumentFileNo</FieldName><Value>" + SecurityElement.Escape(documentFileNo) + "</Value></BusinessObject></NewDataSet>");
                
                if (rt.retType != ResultType.Success)
                {
                    SendResult(rt);
                    return;
                }
                DataSet dataSet = rt.retData as DataSet;

                // A missing or empty result is reported as not found instead of failing on
                // Rows[0].
                if (dataSet == null || dataSet.Tables.Count == 0 || dataSet.Tables[0].Rows.Count == 0)
                {
                    SendError(int.MaxValue, "Мэдээлэл олдсонгүй.");
                    return;
                }

                string filePath = dataSet.Tables[0].Rows[0]["FilePath"].ToString();
                // The first matching row's FilePath decides which file GenerateFile serves.
                GenerateFile(token, filePath);
            }
            catch (Exception ex)
            {
                SendError(int.MaxValue, ex.Message);
            }
        }

        /// <summary>
        /// Serves an employee document found by document ID and employee code through the
        /// Web_employeeDoc query in module HR.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json, UseHttpGet = true)]
        public void Get_EmpDocument(string token, string empDocID, string empCode)
        {
            try
            {
                if (string.IsNullOrEmpty(empDocID))
                {
                    SendError(int.MaxValue, "Хүсэлт алдаатай байна.");
                    return;
                }
                // Both values are escaped; empCode is not required, and a null code becomes empty
                // text because Escape returns null for null and concatenation treats null as
                // empty.
                var rt = ExecuteQuery(token, "Web_employeeDoc", "HR", "<NewDataSet><BusinessObject><FieldName>EmpDocID</FieldName><Value>" + SecurityElement.Escape(empDocID) + "</Value><FieldName>EmpCode</FieldName><Value>" + SecurityElement.Escape(empCode) + "</Value></BusinessObject></NewDataSet>");

                if (rt.retType != ResultType.Success)
                {
                    SendResult(rt);
                    return;
                }
                DataSet dataSet = rt.retData as DataSet;

                if (dataSet == null || dataSet.Tables.Count == 0 || dataSet.Tables[0].Rows.Count == 0)
                {
                    SendError(int.MaxValue, "Мэдээлэл олдсонгүй.");
                    return;
                }

                string filePath = dataSet.Tables[0].Rows[0]["FilePath"].ToString();
                GenerateFile(token, filePath);
            }
            catch (Exception ex)
            {
                SendError(int.MaxValue, ex.Message);
            }
        }

        /// <summary>
        /// Encrypts a new login password and stores it for the given employee code through a stored
        /// procedure.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json, UseHttpGet = true)]
        public void Get_PasswordChange(string token, string loginPassNew, string empCode)
        {
            try
            {
                string loginPassNewStr = "";
                CSysUserDC cSysUserDC = new CSysUserDC();
                CConnInfo pConn = new CConnInfo();
                // The encryption runs with a fresh, default CConnInfo and happens before the token
                // is used at all.
                CResult rt = cSysUserDC.EncryptPass(pConn, loginPassNew);
                if (rt.retType == ResultType.Success)
                    loginPassNewStr = rt.retData.ToString();
                else
                {
                    // A failed encryption is reported as code 101 with a fixed message, replacing
                    // whatever the encryption call returned.
                    rt.retType = 101;
                    rt.retDesc = "Password Encryption failed!";
                    SendResult(rt);
                    return;
                }

                // Only the encrypted form goes into the XML, escaped because it is text placed
                // between tags.
                string xmlCall = "<NewDataSet><BusinessObject><loginPassNew>" + SecurityElement.Escape(loginPassNewStr) + "</loginPassNew><EmpCode>" + SecurityElement.Escape(empCode) + "</EmpCode></BusinessObject></NewDataSet>";
                // The stored procedure's result, success or failure, is passed straight back to
                // the caller.
                rt = ExecuteStoredProc(token, "uspis_Update_LoginPass", "SM", xmlCall);
                SendResult(rt);

            }
            catch (Exception ex)
            {
                SendError(int.MaxValue, ex.Message);
            }
        }

        /// <summary>
        /// Sends pData as an HTML "Timesheet Notification" to a fixed recipient, reading the mail
        /// settings straight from the smConstants table over the shared connection, and returns
        /// whether the send finished without an exception.
        /// </summary>
        public bool sendEmail(string pData)
        {
          
            DataTable dataTable = new DataTable();
            string TO = "admin@customer.example";
            string from = "sender@vendor.example";
            string SMTPHOST = "smtp.gmail.com";
            string Port = "587";
            string password = "<smtp-password>";
            try
            {
                this.connection = new SqlConnection(this.connetionString);
                this.connection.Open();
                // isConnected is raised only after Open succeeds; the catch and finally blocks
                // close the connection only while it is set.
                this.isConnected = true;
                SqlDataAdapter dataAdapter = new SqlDataAdapter();
                this.command = this.connection.CreateCommand();
                // One query fetches every needed constant at once, and each one is then picked out
                // by ConstType.
                this.command.CommandText = "SELECT ConstType, ValueStr1 FROM InfinitySystem..smConstants WITH(NOLOCK) WHERE ConstType IN('PRemail_lastSent','PRemail_from','PRemail_password','PRemail_SMTPHost', 'PRemail_Port','PRemail_TimeOut','PRemail_EnableSSL','PRemail_UseDefCred');";
                dataAdapter.SelectCommand = this.command;
                DataSet dataSet = new DataSet();
                dataAdapter.Fill(dataSet);

                // The first table is copied and its changes accepted, and the Select calls below
                // run on that copy.
                DataTable dataTable1 = dataSet.Tables[0].Copy();
                dataTable1.AcceptChanges();
                // Select returns an empty array when a constant row is missing, so [0] throws and
                // the method returns false.
                from = dataTable1.Select("ConstType = 'PRemail_from'")[0]["ValueStr1"].ToString();
                SMTPHOST = dataTable1.Select("ConstType = 'PRemail_SMTPHost'")[0]["ValueStr1"].ToString();
                Port = dataTable1.Select("ConstType = 'PRemail_Port'")[0]["ValueStr1"].ToString();
                password = dataTable1.Select("ConstType = 'PRemail_password'")[0]["ValueStr1"].ToString();
                bool enableSSL = dataTable1.Select("ConstType = 'PRemail_EnableSSL'")[0]["ValueStr1"].ToString() == "Y";

                // The values read from the table are trimmed before use because stray spaces would
                // make the address or host invalid.
                using (MailMessage mail = new MailMessage())
                {

                    mail.From = new MailAddress(from.Trim());
                    // The message goes to one fixed address regardless of pData.
                    mail.To.Add("hr.notify@customer.example".Trim());
                    TO = TO.Trim();
                    mail.Subject = "Timesheet Notification";
                    mail.Body = pData;

                    mail.IsBodyHtml = true;
                    using (SmtpClient smtp = new SmtpClient(SMTPHOST.Trim(), Convert.ToInt32(Port)))
                    {
                        // The credentials set next replace the default ones; Mono throws on true.
                        smtp.UseDefaultCredentials = false;
                        smtp.Credentials = new NetworkCredential(from.Trim(), password);
                        smtp.DeliveryMethod = SmtpDeliveryMethod.Network;
                        smtp.EnableSsl = enableSSL;
                        // The timeout is fixed at 90000 ms (90 seconds) here instead of coming
                        // from PRemail_TimeOut.
                        smtp.Timeout = 90000;
                        smtp.SendCompleted += new SendCompletedEventHandler(smtp_SendCompleted);
                        smtp.Send(mail);
                    }
                }
                // The finally block still runs after this return and closes the connection.
                return true;

            }
            catch (System.Net.WebException)
            {
                // Each catch clears isConnected while closing, so the finally block that follows
                // does not dispose the command a second time.
                if (this.isConnected)
                {
                    this.isConnected = false;
                    this.command.Dispose();
                    this.connection.Close();
                }
                return false;
            }
            catch (Exception)
            {
                if (this.isConnected)
                {
                    this.isConnected = false;
                    this.command.Dispose();
                    this.connection.Close();
                }
                return false;
            }
            finally
            {
                // Reached after a successful send as well as after a catch; only the success path
                // still has isConnected set at this point.
                if (this.isConnected)
                {
                    this.isConnected = false;
                    this.command.Dispose();
                    this.connection.Close();
                }
            }
        }

        void smtp_SendCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
        }

        /// <summary>
        /// Checks with stored procedure uspsm_chk_LoginInfo whether a user ID passes the login
        /// check and answers with a bool instead of sending a response.
        /// </summary>
        public bool checkLogin(string pName)
        {
            try
            {
                this.connection = new SqlConnection(this.connetionString);
                this.connection.Open();
                this.isConnected = true;
                // The user ID is escaped for XML; this document uses a DataSet root, not the
                // NewDataSet root the web methods build.
                string pXmlIn = "<DataSet><BusinessObject><FieldName>UserID</FieldName><Value>" + SecurityElement.Escape(pName) + "</Value></BusinessObject></DataSet>";
                SqlDataAdapter dataAdapter = new SqlDataAdapter();
                this.command = this.connection.CreateCommand();
                this.command.CommandText = "USE [InfinitySystem] EXEC uspsm_chk_LoginInfo @xmlIn,0,''";
                // The XML travels as a parameter instead of being spliced into the command text,
                // so its contents cannot change the SQL statement.
                this.command.Parameters.AddWithValue("@xmlIn", pXmlIn);
                dataAdapter.SelectCommand = this.command;
                DataSet dataSet = new DataSet();
                dataAdapter.Fill(dataSet);

                // Only a Status of exactly "LoginSuccess" in the first row of the first table
                // counts as a pass.
                if(dataSet.Tables[0].Rows[0]["Status"].ToString() == "LoginSuccess")
                {
                    return true;
                }
                else
                {
                    return false;
                }
                 
            }
            catch (Exception)
            {
                // Any failure, including a result with no rows or no Status column, is treated as
                // a failed login.
                return false;
            }
            finally
            {
                // The connection is closed here on every path that opened it, since this method's
                // catch does not close it itself.
                if (this.isConnected)
                {
                    this.isConnected = false;
                    this.command.Dispose();
                    this.connection.Close();
                }
            }
            
        }
    }
}
