// Stands in for the maker's client library Shared.Library (result type, conversions, constants),
// which can't be had: only the members that the web service calls.
using System;
using System.Globalization;
using Newtonsoft.Json;

namespace Shared.Library
{
    public enum EnumConnectionMode { IISWCF }

    public static class ResultType
    {
        public const int Success = 0;
    }

    /// <summary>The answer of every application-server call; clients read retType (0 = success), retDesc, retData.</summary>
    public class CResult
    {
        public static class CResultStatus
        {
            public const int OK = 0;
        }

        public CResult() : this(ResultType.Success, "") { }

        public CResult(int retType, string retDesc, object retData = null)
        {
            this.retType = retType;
            this.retDesc = retDesc;
            this.retData = retData;
        }

        public int retType { get; set; }
        public string retDesc { get; set; }
        public object retData { get; set; }

        [JsonIgnore]
        public object retParams { get; set; }
    }

    /// <summary>Lenient conversions: null, DBNull and blank text become the type's empty value; other unreadable text throws.</summary>
    public static class CShared
    {
        public static string ToStr(this object value) =>
            value == null || value == DBNull.Value ? "" : Convert.ToString(value, CultureInfo.InvariantCulture);

        public static decimal ToDecimal(this object value) =>
            IsBlank(value) ? 0m : Convert.ToDecimal(value, CultureInfo.InvariantCulture);

        public static double ToDouble(this object value) =>
            IsBlank(value) ? 0d : Convert.ToDouble(value, CultureInfo.InvariantCulture);

        public static DateTime ToDate(this object value) =>
            IsBlank(value) ? DateTime.MinValue : Convert.ToDateTime(value, CultureInfo.InvariantCulture);

        public static bool ToBool(this object value)
        {
            if (value is bool b) return b;
            string s = ToStr(value).Trim();
            return s == "Y" || s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsBlank(object value) => ToStr(value).Trim() == "";
    }
}
