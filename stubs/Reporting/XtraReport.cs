// Stands in for DevExpress.XtraReports.UI.XtraReport (DevExpress reporting): loads the report's
// name from the stored layout and exports a small real PDF (PDFsharp) with that name and the rows
// of its DataSource: per table a header line of column names, then one line per row, " | " between
// values, wrapped and paginated. Text is drawn in DejaVu Sans (Debian fonts-dejavu-core), so
// Cyrillic renders.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DevExpress.XtraReports.Parameters;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace DevExpress.XtraReports.UI
{
    public class XtraReport
    {
        public string Name { get; set; } = "";
        public string DisplayName { get; set; } = "";
        public List<Parameter> Parameters { get; } = new List<Parameter>();
        public object DataSource { get; set; }

        // (text, bold) lines built by CreateDocument.
        private List<KeyValuePair<string, bool>> lines;

        // Layout text: <XtraReportsLayoutSerializer Name="IS00122" DisplayName="Report title" />
        public void LoadLayout(Stream stream)
        {
            // Only the root's Name and DisplayName attributes are read here, and the rest of the
            // stream is ignored. DevExpress's LoadLayout restores the whole report definition from
            // the layout, including bands, controls, bindings and parameters.
            XElement root = XDocument.Load(stream).Root;
            Name = (string)root.Attribute("Name") ?? "";
            DisplayName = (string)root.Attribute("DisplayName") ?? "";
        }

        public void CreateDocument()
        {
            lines = new List<KeyValuePair<string, bool>>();
            // Content comes straight from the DataSet or DataTable, with every table and every
            // column printed as text lines. A DevExpress report instead prints only what its
            // layout's bands and controls bind to.
            IEnumerable<DataTable> tables = DataSource is DataSet ds ? ds.Tables.Cast<DataTable>()
                : DataSource is DataTable dt ? new[] { dt } : Enumerable.Empty<DataTable>();
            foreach (DataTable t in tables)
            {
                lines.Add(new KeyValuePair<string, bool>(string.Join(" | ", t.Columns.Cast<DataColumn>().Select(c => c.ColumnName)), true));
                foreach (DataRow r in t.Rows)
                    lines.Add(new KeyValuePair<string, bool>(string.Join(" | ", r.ItemArray.Select(v => v == null || v is DBNull ? "" : v.ToString())), false));
                lines.Add(new KeyValuePair<string, bool>("", false));
            }
        }

        public void ExportToPdf(Stream stream)
        {
            if (lines == null) CreateDocument();
            DejaVuFontResolver.Install();
            var opts = new XPdfFontOptions(PdfFontEncoding.Unicode);
            var titleFont = new XFont("DejaVu Sans", 14, XFontStyleEx.Bold, opts);
            var bold = new XFont("DejaVu Sans", 9, XFontStyleEx.Bold, opts);
            var body = new XFont("DejaVu Sans", 9, XFontStyleEx.Regular, opts);
            const double margin = 40, lineHeight = 13;
            string title = DisplayName != "" ? DisplayName : Name;

            using (var doc = new PdfDocument())
            {
                doc.Info.Title = title;
                XGraphics gfx = null;
                double y = 0, width = 0, bottom = 0;
                Action newPage = () =>
                {
                    gfx?.Dispose();
                    PdfPage page = doc.AddPage();
                    gfx = XGraphics.FromPdfPage(page);
                    width = page.Width.Point - 2 * margin;
                    bottom = page.Height.Point - margin;
                    y = margin;
                };
                newPage();
                gfx.DrawString(title, titleFont, XBrushes.Black, margin, y, XStringFormats.TopLeft);
                y += 26;
                foreach (var line in lines)
                {
                    XFont font = line.Value ? bold : body;
                    foreach (string part in Wrap(gfx, line.Key, font, width))
                    {
                        if (y + lineHeight > bottom) newPage();
                        gfx.DrawString(part, font, XBrushes.Black, margin, y, XStringFormats.TopLeft);
                        y += lineHeight;
                    }
                }
                gfx.Dispose();
                doc.Save(stream, false);
            }
        }

        // Splits text into pieces that fit the width (at a space when one is near).
        private static IEnumerable<string> Wrap(XGraphics gfx, string text, XFont font, double width)
        {
            while (text.Length > 0 && gfx.MeasureString(text, font).Width > width)
            {
                int n = 1;
                while (n < text.Length && gfx.MeasureString(text.Substring(0, n + 1), font).Width <= width) n++;
                int space = text.LastIndexOf(' ', n - 1, n);
                if (space > n / 2) n = space + 1;
                yield return text.Substring(0, n);
                text = text.Substring(n);
            }
            yield return text;
        }
    }

    // PDFsharp has no system fonts on Linux: every family resolves to DejaVu Sans (regular/bold).
    internal class DejaVuFontResolver : IFontResolver
    {
        const string Dir = "/usr/share/fonts/truetype/dejavu/";
        static readonly object gate = new object();

        public static void Install()
        {
            lock (gate)
                if (!(GlobalFontSettings.FontResolver is DejaVuFontResolver))
                    GlobalFontSettings.FontResolver = new DejaVuFontResolver();
        }

        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
            => new FontResolverInfo(isBold && File.Exists(Dir + "DejaVuSans-Bold.ttf") ? "DejaVuSans-Bold" : "DejaVuSans", false, isItalic);

        public byte[] GetFont(string faceName) => File.ReadAllBytes(Dir + faceName + ".ttf");
    }
}
