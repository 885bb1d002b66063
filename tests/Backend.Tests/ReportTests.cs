/*
 * Checks the report and document methods. Each call answers a key, and Report fetches the bytes
 * stored under that key. PDFs are converted to text with the pdftotext program so their content
 * can be searched, which means pdftotext must be on the path.
 */
using System.Diagnostics;
using System.Text;
using Xunit;
using static Backend.Tests.Api;

namespace Backend.Tests
{
    /// <summary>Jobs 6 and 7 and the sheet's report: a key, then Get_Report answers the bytes kept under it.</summary>
    public class ReportTests
    {
        /// <summary>
        /// Checks the %PDF header first. Then pipes the whole file through pdftotext, whose two
        /// dashes mean standard input and standard output, and returns the text.
        /// </summary>
        static string PdfText(byte[] pdf)
        {
            Assert.Equal("%PDF", Encoding.ASCII.GetString(pdf, 0, 4));
            var start = new ProcessStartInfo("pdftotext", "- -") { RedirectStandardInput = true, RedirectStandardOutput = true };
            using (Process p = Process.Start(start))
            {
                p.StandardInput.BaseStream.Write(pdf, 0, pdf.Length);
                // Closing standard input marks the end of the PDF. Without it, pdftotext would
                // wait for more input and ReadToEnd would not return.
                p.StandardInput.Close();
                return p.StandardOutput.ReadToEnd();
            }
        }

        /// <summary>
        /// The answer's data is the key, as a string.
        /// </summary>
        static string Key(System.Text.Json.JsonElement answer) => Data(answer).GetString();

        [Fact]
        public void ReportPdfShowsTheRowsOfTheInput()
        {
            // DepartmentID 01002 keeps Saraa Bold and drops Bat Dorj, which shows the filter
            // reaches the report rows.
            string finance = PdfText(Report(Key(Call("Generate_Report", ("json", Json(new { ReportID = "HR00101", DepartmentID = "01002" }))))));
            Assert.Contains("Saraa Bold", finance);
            Assert.DoesNotContain("Bat Dorj", finance);
            // Without ReportID the request gets the generic refusal.
            Refused(Call("Generate_Report", ("json", Json(new { DepartmentID = "01002" }))), "Хүсэлт алдаатай байна.");
        }

        [Fact]
        public void SuffixChoosesTheLayout()
        {
            // With Suffix 2002 the health layout is used and shows P2002-00012. Without Suffix,
            // the same contract gets the general title and never the health title.
            string health = PdfText(Report(Key(Call("Generate_Report", ("json", Json(new { ReportID = "IS00160", Suffix = "2002", ContractNo = "S000007" }))))));
            Assert.Contains("Эрүүл мэндийн даатгалын баталгаа", health);
            Assert.Contains("P2002-00012", health);
            string general = PdfText(Report(Key(Call("Generate_Report", ("json", Json(new { ReportID = "IS00160", ContractNo = "S000007" }))))));
            Assert.Contains("Даатгалын баталгаа", general);
            Assert.DoesNotContain("Эрүүл мэндийн даатгалын баталгаа", general);
        }

        [Fact]
        public void SheetReportIsChosenByProduct()
        {
            // Sheet_GenerateReport picks the layout from ProductID. 0105 gives a sheet showing the
            // contract number, and 2002 gives the health layout.
            string sheet = PdfText(Report(Key(Call("Sheet_GenerateReport", ("json", Json(new { ProductID = "0105", InsType = "INS1", ContractNo = "S000001", SheetNo = "" }))))));
            Assert.Contains("S000001", sheet);
            string health = PdfText(Report(Key(Call("Sheet_GenerateReport", ("json", Json(new { ProductID = "2002", InsType = "INS1", ContractNo = "S000007", SheetNo = "" }))))));
            Assert.Contains("Эрүүл мэндийн даатгалын баталгаа", health);
        }

        [Fact]
        public void DocumentsAnswerTheStoredFilesBytes()
        {
            // Stored documents use the same key-then-Report path, and their bytes decode as UTF-8
            // text.
            string company = Encoding.UTF8.GetString(Report(Key(Call("Get_DocumentFile", ("documentFileNo", "D0002")))));
            Assert.Contains("Цалин хөлсний журам (D0002)", company);
            string employee = Encoding.UTF8.GetString(Report(Key(Call("Get_EmpDocument", ("empDocID", "3"), ("empCode", "E002")))));
            Assert.Contains("E002 Saraa Bold", employee);
            // An unknown document number is refused with the not-found message.
            Refused(Call("Get_DocumentFile", ("documentFileNo", "D9999")), "Мэдээлэл олдсонгүй.");
        }
    }
}
