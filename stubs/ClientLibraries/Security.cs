// Stands in for the maker's client library Infinity.Shared.C.Security (sign-in against the maker's
// application server), which can't be had: a plain check of the user's password against smSysUser
// on the SQL Server stand-in.
using System;
using System.Data;
using Infinity.Shared.C.Globals;
using Infinity.SM.S.Admin;
using Shared.Library;

namespace Infinity.Shared.C.Security
{
    public class CUserAccess
    {
        private readonly CGlobals _globals;

        public CUserAccess(CGlobals globals)
        {
            _globals = globals;
        }

        /// <summary>On success sets UserID; retParams = { SiteNameMon, SiteNameEng, IsLocked, CurrentDate, LastDate }.</summary>
        public CResult Login(string progID, string cpnyID, string siteID, string terminalNo, DateTime systemDate,
            string userName, string password, EnumConnectionMode mode)
        {
            return CRemote.Call(() =>
            {
                CResult wrong = new CResult(1, "Хэрэглэгчийн нэр эсвэл нууц үг буруу байна.");
                if (string.IsNullOrEmpty(userName))
                    return wrong;
                DataTable dt = _globals.Remote.Fill("SELECT UserID, LoginPass, SiteNameMon, SiteNameEng, IsLocked, CurrentDate, LastDate " +
                    "FROM smSysUser WHERE UserID = @Name OR UserName = @Name", "@Name", userName).Tables[0];
                string hash = (string)new CSysUserDC().EncryptPass(null, password).retData;
                if (dt.Rows.Count == 0 || !string.Equals(dt.Rows[0]["LoginPass"].ToStr(), hash, StringComparison.OrdinalIgnoreCase))
                    return wrong;
                DataRow r = dt.Rows[0];
                _globals.UserID = r["UserID"].ToStr();
                return new CResult
                {
                    retParams = new object[] { r["SiteNameMon"].ToStr(), r["SiteNameEng"].ToStr(), r["IsLocked"].ToBool(), r["CurrentDate"].ToStr(), r["LastDate"].ToStr() }
                };
            });
        }
    }
}
