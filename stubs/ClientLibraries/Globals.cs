// Stands in for the maker's client library Infinity.Shared.C.Globals (session globals and the client of
// the maker's application server), which can't be had. CRemote does that server's work itself, against
// the SQL Server stand-in at IP,Port.
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Text.RegularExpressions;
using Infinity.SM.Entity;
using Shared.Entity;
using Shared.Library;

namespace Infinity.Shared.C.Globals
{
    public class CGlobals
    {
        public EnumConnectionMode ConnectionMode { get; set; }
        public CRemote Remote { get; } = new CRemote();
        public string AppName { get; set; }
        public string ProgID { get; set; }
        public string VersionID { get; set; }
        public string CompanyID { get; set; }
        public string UserID { get; set; } = "";
        public DateTime SystemDate { get; set; }
        public CLoggedTerminal LoggedTerminal { get; set; }

        /// <summary>Starts a session: the system date is today.</summary>
        public void Init(bool reserved)
        {
            SystemDate = DateTime.Today;
        }
    }

    public class CGlobalsERP : CGlobals
    {
        public CSysUser LoggedSysuser { get; set; }
    }

    public class CLoggedTerminal
    {
        public string SiteID { get; set; }
        public string TerminalNo { get; set; }
        public string SiteNameMon { get; set; }
        public string SiteNameEng { get; set; }
        public bool IsLocked { get; set; }
        public string CurrentDate { get; set; }
        public string LastDate { get; set; }
    }

    /// <summary>Client of the application server; here it runs each call on the SQL Server stand-in.</summary>
    public class CRemote
    {
        private static readonly Regex Identifier = new Regex("^[A-Za-z_][A-Za-z0-9_]*$");

        public string IP { get; set; }
        public int Port { get; set; }
        public int TimeOutSeconds { get; set; }
        public string Key { get; set; }
        public bool IsLogged { get; set; }

        private string ConnectionString =>
            "Data Source=" + IP + "," + Port + ";Initial Catalog=InfinitySystem;User ID=sa;Password=stand-in;Enlist=false";

        /// <summary>"" when the server answers, else the error text.</summary>
        public string Connect(string ip, int port)
        {
            IP = ip;
            Port = port;
            try
            {
                using (SqlConnection conn = new SqlConnection(ConnectionString))
                    conn.Open();
                return "";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        public void Disconnect()
        {
            IsLogged = false;
        }

        /// <summary>Runs className.methodName with args. assemblyName, functionName and level route the call
        /// on the real server and are not needed here.</summary>
        public CResult Execute(string assemblyName, string className, string methodName, string functionName, int level,
            object[] args, EnumConnectionMode mode = EnumConnectionMode.IISWCF)
        {
            return Call(() =>
            {
                switch (className + "." + methodName)
                {
                    case "MobileServer.ExecuteQuery":
                        return RunProcedure(args[0].ToStr(), args[2].ToStr());
                    case "MobileServer.ExecuteStoredProcedure":
                        return RunProcedure(args[0].ToStr(), args[1].ToStr());
                    case "MobileServer.GetReportStream":
                        return GetReportStream(args[1].ToStr());
                    case "CGlobals.GetListConstants":
                        return new CResult(0, "", Fill("SELECT ConstType, ConstKey, ValueNum, ValueStr1, ValueStr2 FROM smConstants"));
                    case "CUserPermission.CheckPermissions":
                        return CheckPermissions((CPermissions)args[0]);
                    case "ComClass.FileProc":
                        if (args[0].ToStr() == "Download")
                            return Download(((object[])args[1])[0].ToStr());
                        break;
                }
                return new CResult(1, "Unknown call: " + className + "." + methodName + " " + args[0]);
            });
        }

        /// <summary>Runs f; a failure becomes an error result with the server's message.</summary>
        internal static CResult Call(Func<CResult> f)
        {
            try
            {
                return f();
            }
            catch (SqlException ex)
            {
                return new CResult(1, ex.Errors.Count > 0 ? ex.Errors[0].Message : ex.Message);
            }
            catch (Exception ex)
            {
                return new CResult(1, ex.Message);
            }
        }

        /// <summary>Runs sql with the named parameters (name, value, name, value, ...) and answers every result set.</summary>
        internal DataSet Fill(string sql, params object[] nameValues)
        {
            using (SqlConnection conn = new SqlConnection(ConnectionString))
            using (SqlCommand cmd = new SqlCommand(sql, conn))
            using (SqlDataAdapter adapter = new SqlDataAdapter(cmd))
            {
                for (int i = 0; i < nameValues.Length; i += 2)
                    cmd.Parameters.Add(new SqlParameter((string)nameValues[i], SqlDbType.NVarChar, -1) { Value = nameValues[i + 1] ?? DBNull.Value });
                DataSet ds = new DataSet();
                adapter.Fill(ds);
                return ds;
            }
        }

        private CResult RunProcedure(string name, string xml)
        {
            if (!Identifier.IsMatch(name))
                return new CResult(1, "Invalid procedure name: " + name);
            return new CResult(0, "", Fill("EXEC " + name + " @Data", "@Data", xml));
        }

        /// <summary>The stored layout of the report named reportName (its ReportName and any suffix).</summary>
        private CResult GetReportStream(string reportName)
        {
            DataTable dt = Fill("SELECT Layout FROM smReportLayout WHERE ReportName = @ReportName", "@ReportName", reportName).Tables[0];
            if (dt.Rows.Count == 0)
                return new CResult(1, "< " + reportName + " > нэртэй тайлангийн загвар олдсонгүй.");
            return new CResult { retParams = new object[] { Encoding.UTF8.GetBytes(dt.Rows[0]["Layout"].ToStr()) } };
        }

        private CResult CheckPermissions(CPermissions permissions)
        {
            foreach (CPermission p in permissions)
            {
                DataTable dt = Fill("SELECT ReadPermission, InsertPermission, ModifyPermission, DeletePermission, ExecutePermission " +
                    "FROM smUserPermission WHERE UserID = @UserID AND FormName = @FormName", "@UserID", p.UserID, "@FormName", p.FormName).Tables[0];
                if (dt.Rows.Count == 0)
                    continue;
                DataRow r = dt.Rows[0];
                p.ReadPermission = r["ReadPermission"].ToStr() == "Y";
                p.InsertPermission = r["InsertPermission"].ToStr() == "Y";
                p.ModifyPermission = r["ModifyPermission"].ToStr() == "Y";
                p.DeletePermission = r["DeletePermission"].ToStr() == "Y";
                p.ExecutePermission = r["ExecutePermission"].ToStr() == "Y";
            }
            return new CResult(0, "", permissions);
        }

        private CResult Download(string filePath)
        {
            DataTable dt = Fill("SELECT Content FROM smStoredFile WHERE FilePath = @FilePath", "@FilePath", filePath).Tables[0];
            if (dt.Rows.Count == 0)
                return new CResult(1, "Файл олдсонгүй: " + filePath);
            return new CResult(0, "", Convert.FromBase64String(dt.Rows[0]["Content"].ToStr()));
        }
    }
}
