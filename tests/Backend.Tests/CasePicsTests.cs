/*
 * Tests that pictures attached to a case number can be saved, listed and deleted through the
 * CasePics methods. Each picture is sent as a data URL whose base64 payload is the UTF-8 text
 * "picture " followed by its name. The list answer can therefore be decoded and compared with what
 * was sent. Each test uses a new random case number, so the tests never share pictures.
 */
using System;
using System.Linq;
using System.Text;
using Xunit;
using static Backend.Tests.Api;

namespace Backend.Tests
{
    /// <summary>Job 31: case pictures kept in the case's folder on the share (a local folder here).</summary>
    public class CasePicsTests
    {
        static object Picture(string name) =>
            new { name, url = "data:image/jpeg;base64," + Convert.ToBase64String(Encoding.UTF8.GetBytes("picture " + name)) };

        static System.Text.Json.JsonElement Add(string caseNo, params string[] names) =>
            Call("CasePics_Add", ("json", Json(new { CaseNo = caseNo, isCasePics = names.Select(Picture).ToArray() })));

        static string[] Names(string caseNo) =>
            Column(Data(Call("CasePics_List", ("CaseNo", caseNo))).GetProperty("fileList"), "name");

        [Fact]
        public void PicturesAreSavedListedAndDeleted()
        {
            // The case number is C followed by eight hex digits of a new GUID, for example
            // C3f9a1b2c.
            string caseNo = "C" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Data(Add(caseNo, "a.jpg", "b.jpg"));
            var list = Data(Call("CasePics_List", ("CaseNo", caseNo))).GetProperty("fileList");
            Assert.Equal(new[] { "a.jpg", "b.jpg" }, Column(list, "name").OrderBy(n => n));
            string url = list.EnumerateArray().Single(r => r.GetProperty("name").GetString() == "a.jpg").GetProperty("url").GetString();
            // The url field keeps its data-URL form. The base64 payload is the text after the
            // first comma.
            Assert.Equal("picture a.jpg", Encoding.UTF8.GetString(Convert.FromBase64String(url.Substring(url.IndexOf(',') + 1))));

            Data(Call("CasePics_Delete", ("CaseNo", caseNo), ("file", "a.jpg")));
            Assert.Equal(new[] { "b.jpg" }, Names(caseNo));
        }

        [Fact]
        public void DuplicatesElevenFilesAndBadCaseNumbersAreRefused()
        {
            string caseNo = "C" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Data(Add(caseNo, "b.jpg"));
            Refused(Add(caseNo, "b.jpg"), "< b.jpg > нэртэй файл давхардаж байна.");
            // With b.jpg already stored, ten more pictures would make eleven files. The next
            // assertion checks that none of them was kept after the refusal.
            Refused(Add(caseNo, Enumerable.Range(1, 10).Select(i => i + ".jpg").ToArray()), "10-аас олон файл хадгалах боломжгүй.");
            Assert.Equal(new[] { "b.jpg" }, Names(caseNo));
            // A case number of ".." must be refused; used as a folder name, it would point to the
            // parent folder.
            Refused(Add("..", "c.jpg"), "Дуудлагын дугаар буруу байна.");
        }
    }
}
