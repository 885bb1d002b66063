// Stands in for the maker's client library Shared.Entity (permission and connection entities),
// which can't be had: only the members that the web service calls.
using System.Collections.Generic;

namespace Shared.Entity
{
    public class CPermission
    {
        public string UserID { get; set; }
        public string NameSpace { get; set; }
        public string FormName { get; set; }
        public bool ReadPermission { get; set; }
        public bool InsertPermission { get; set; }
        public bool ModifyPermission { get; set; }
        public bool DeletePermission { get; set; }
        public bool ExecutePermission { get; set; }
        public bool IsObjectValid { get; set; }
        public string ObjectName { get; set; }
        public string ObjectValue { get; set; }
    }

    public class CPermissions : List<CPermission> { }

    /// <summary>Connection details handed to server-side calls; CSysUserDC.EncryptPass needs none.</summary>
    public class CConnInfo { }
}
