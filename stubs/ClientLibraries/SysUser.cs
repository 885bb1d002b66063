// Stands in for the maker's client libraries Infinity.SM.Entity, Infinity.SM.C.Admin and
// Infinity.SM.S.Admin (the system user and its password form), which can't be had: only the members
// that the web service calls. CSysUserCont reads the user from the SQL Server stand-in.
using System;
using System.Data;
using System.Security.Cryptography;
using System.Text;
using Infinity.Shared.C.Globals;
using Infinity.SM.Entity;
using Shared.Entity;
using Shared.Library;

namespace Infinity.SM.Entity
{
    public class CSysUser
    {
        public string UserID { get; set; }
        public string UserName { get; set; }
        public string EmpCode { get; set; }
        public string EmpFName { get; set; }
        public string EmpLName { get; set; }
        public string EmpFLName { get; set; }
    }
}

namespace Infinity.SM.C.Admin
{
    public class CSysUserCont
    {
        private readonly CGlobals _globals;

        public CSysUserCont(CGlobals globals)
        {
            _globals = globals;
        }

        /// <summary>retData = the user with that UserID as CSysUser.</summary>
        public CResult GetEntity(string userID)
        {
            return CRemote.Call(() =>
            {
                DataTable dt = _globals.Remote.Fill("SELECT UserID, UserName, EmpCode, EmpFName, EmpLName, EmpFLName FROM smSysUser WHERE UserID = @UserID",
                    "@UserID", userID).Tables[0];
                if (dt.Rows.Count == 0)
                    return new CResult(1, "Хэрэглэгч олдсонгүй.");
                DataRow r = dt.Rows[0];
                return new CResult(0, "", new CSysUser
                {
                    UserID = r["UserID"].ToStr(),
                    UserName = r["UserName"].ToStr(),
                    EmpCode = r["EmpCode"].ToStr(),
                    EmpFName = r["EmpFName"].ToStr(),
                    EmpLName = r["EmpLName"].ToStr(),
                    EmpFLName = r["EmpFLName"].ToStr()
                });
            });
        }
    }
}

namespace Infinity.SM.S.Admin
{
    public class CSysUserDC
    {
        /// <summary>retData = the stored form of a password: uppercase hex SHA-256 of its UTF-8 bytes.</summary>
        public CResult EncryptPass(CConnInfo conn, string password)
        {
            using (SHA256 sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(password ?? ""));
                return new CResult(0, "", BitConverter.ToString(hash).Replace("-", ""));
            }
        }
    }
}
