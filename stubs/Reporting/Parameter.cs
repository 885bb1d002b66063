// Stands in for DevExpress.XtraReports.Parameters.Parameter (DevExpress reporting): a report
// parameter as the web service sets it. The stand-in report keeps it but does not print it.
using System;

namespace DevExpress.XtraReports.Parameters
{
    public class Parameter
    {
        public string Name { get; set; }
        public Type Type { get; set; }
        public object Value { get; set; }
        public bool Visible { get; set; } = true;
    }
}
