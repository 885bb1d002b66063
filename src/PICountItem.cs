/*
 * Defines a flat record for one count line in which every property is a string. Numbers and dates
 * such as CountQty, Cost, VarianceQty and ExpireDate are kept as text, so any parsing, range check
 * or validation falls to the code that reads them. No property has an initializer, so a field the
 * sender leaves out stays null, not an empty string.
 */
namespace inPICountService
{
    /// <summary>
    /// One count line as the client sends it to setPICountItemQty (pJsonData).
    /// </summary>
    public class PICountItem
    {
        public string AvgCost { get; set; }
        public string AvgTotalCost { get; set; }
        public string BarCode { get; set; }
        public string BaseUnitID { get; set; }
        public string BatchNo { get; set; }
        public string BinCode { get; set; }
        public string Cost { get; set; }
        public string CountedQty { get; set; }
        public string CountQty { get; set; }
        public string CountTotalCost { get; set; }
        public string CpnyID { get; set; }
        public string Descr { get; set; }
        public string ExpireDate { get; set; }
        public string InvtID { get; set; }
        public string ItemNo { get; set; }
        public string MaterialType { get; set; }
        public string MaterialTypeName { get; set; }
        public string PICountItemID { get; set; }
        public string PICountNo { get; set; }
        public string PIItemNo { get; set; }
        public string QtyPerUnit { get; set; }
        public string ReasonTypeDescr { get; set; }
        public string ReasonTypeID { get; set; }
        public string RowStatus { get; set; }
        public string Status { get; set; }
        public string UnitID { get; set; }
        public string UnitQty { get; set; }
        public string VarianceQty { get; set; }
        public string VarianceTotalCost { get; set; }
    }
}
