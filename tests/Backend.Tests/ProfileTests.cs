/*
 * Covers the password change, the employee screen's permissions and lookups, reading a profile,
 * and saving its parts through Profile_Modify. Screen builds its own request because these methods
 * take a screen header naming the forms. The password test restores the old password, and the
 * image test reads the saved file from the source tree. Both touch state that other tests share.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using Xunit;
using static Backend.Tests.Api;

namespace Backend.Tests
{
    /// <summary>Jobs 9 to 12: password change, the employee screens and the profile.</summary>
    public class ProfileTests
    {
        [Fact]
        public void ChangedPasswordSignsIn()
        {
            // E002's password changes only for this test. The finally block restores user2pass
            // even if an assertion fails, because another test here signs in as USER2 with it.
            Data(Call("Get_PasswordChange", ("loginPassNew", "changed9"), ("empCode", "E002")));
            try
            {
                Assert.Equal("E002", Data(Login("USER2", "changed9")).GetProperty("UserProfile").GetProperty("EmpCode").GetString());
                // After the change, the old password must be refused with 101.
                Assert.Equal(101, Login("USER2", "user2pass").GetProperty("retType").GetInt32());
            }
            finally
            {
                Data(Call("Get_PasswordChange", ("loginPassNew", "user2pass"), ("empCode", "E002")));
            }
        }

        /// <summary>
        /// Sends a GET with the token and query appended to the path as raw text. Query must
        /// therefore start with &amp; and arrive already encoded.
        /// </summary>
        static JsonElement Screen(string token, string method, string query = "")
        {
            var request = new HttpRequestMessage(HttpMethod.Get, "get_inPICount.asmx/" + method + "?token=" + token + query);
            // The header names the forms. The answer then carries a frmEmployee permission table,
            // which the tests read.
            request.Headers.Add("screen", "frmEmployee,frmEmpProfile");
            // Blocks on Result for both the send and the body read, then hands the parsed root to
            // Data.
            return Data(JsonDocument.Parse(Http.SendAsync(request).Result.Content.ReadAsStringAsync().Result).RootElement);
        }

        [Fact]
        public void EmployeeScreenGetsTheUsersPermissionsAndLookups()
        {
            JsonElement admin = Screen(Token, "Employees_Initialize");
            Assert.True(admin.GetProperty("frmEmployee")[0].GetProperty("ModifyPermission").GetBoolean());
            // The seeded lookups give four departments and the status keys A, L and R in that
            // order.
            Assert.Equal(4, admin.GetProperty("Department").GetArrayLength());
            Assert.True(admin.GetProperty("PosType").GetArrayLength() > 0);
            Assert.Equal(new[] { "A", "L", "R" }, Column(admin.GetProperty("hrEmp_Status"), "ConstKey"));

            // USER2 signs in for its own token. Its permission row must allow reading but not
            // modifying.
            string user2 = Data(Login("USER2", "user2pass")).GetProperty("UserProfile").GetProperty("Token").GetString();
            JsonElement employee = Screen(user2, "Employees_Initialize").GetProperty("frmEmployee")[0];
            Assert.True(employee.GetProperty("ReadPermission").GetBoolean());
            Assert.False(employee.GetProperty("ModifyPermission").GetBoolean());
        }

        [Fact]
        public void ProfileHoldsTheEmployeesTables()
        {
            JsonElement e2 = Screen(Token, "Profile_Get", "&EmpCode=E002");
            Assert.Equal("Сараа", e2.GetProperty("EmpDtl")[0].GetProperty("EmpFName").GetString());
            Assert.Equal(2, e2.GetProperty("Education").GetArrayLength());
            foreach (string table in new[] { "frmEmployee", "FamilyMember", "ExperienceHistory", "LanguageSkill", "Skill" })
                Assert.True(e2.TryGetProperty(table, out _), table);
            // E002 has two education rows and E001 has one. This shows the rows follow the EmpCode
            // in the query, not the signed-in user.
            Assert.Equal(1, Screen(Token, "Profile_Get", "&EmpCode=E001").GetProperty("Education").GetArrayLength());
        }

        /// <summary>
        /// The whole request travels as one json parameter. BusinessObject.ProfileType names the
        /// part being saved and the property under which the saved rows return.
        /// </summary>
        static JsonElement Modify(object json) => Call("Profile_Modify", ("json", Json(json)));

        [Fact]
        public void SavedRowsComeBackUnderTheProfileType()
        {
            // A four-character random suffix keeps the first name unique, so Single finds only the
            // row saved by this run.
            string name = "Тэмүүлэн" + Guid.NewGuid().ToString("N").Substring(0, 4);
            var member = new { FamilyMemberID = "", EmpCode = "E002", RelationID = "03", LastName = "Бат", FirstName = name, BirthDate = "2015-06-01", Gender = "M", PhoneNumber = "99001122", CurrentJob = "Сурагч" };
            JsonElement saved = Data(Modify(new { BusinessObject = new { ProfileType = "FamilyMember" }, FamilyMember = new[] { member } })).GetProperty("FamilyMember");
            JsonElement row = saved.EnumerateArray().Single(r => r.GetProperty("FirstName").GetString() == name);
            // The ISO date sent as 2015-06-01 comes back as 2015.06.01.
            Assert.Equal("2015.06.01", row.GetProperty("BirthDate").GetString());
            Assert.Contains(name, Column(Screen(Token, "Profile_Get", "&EmpCode=E002").GetProperty("FamilyMember"), "FirstName"));

            // The with expression copies member and changes only FirstName, to empty. The save
            // must be refused with the missing-name message.
            Refused(Modify(new { BusinessObject = new { ProfileType = "FamilyMember" }, FamilyMember = new[] { member with { FirstName = "" } } }), "Нэр оруулаагүй байна.");
            // LanguageSkill is sent as one object, not an array, with Speaking empty. It must be
            // refused with the missing-speaking message.
            Refused(Modify(new { BusinessObject = new { ProfileType = "LanguageSkill" }, LanguageSkill = new { LanguageID = "02", Listening = "3", Speaking = "", Reading = "3", Writing = "3" } }), "Ярих чадвар оруулаагүй байна.");
            // A BusinessObject without ProfileType gets the generic refusal.
            Refused(Modify(new { BusinessObject = new { Note = "" } }), "Хүсэлт алдаатай байна.");
        }

        [Fact]
        public void ProfileImageLandsInAvatars()
        {
            // A Guid makes the bytes unique, so the file comparison proves this save wrote the
            // file.
            byte[] image = Encoding.ASCII.GetBytes("jpeg " + Guid.NewGuid());
            var profile = new { EmpCode = "E002", EmpLName = "Болд", EmpFName = "Сараа", LastName1 = "Bold", FirstName1 = "Saraa", Phone = "88220023", BirthDate = "1992-11-03", Gender = "F", Addr1 = "Дархан", HireDate = "2018.09.10", profile_image = "data:image/jpeg;base64," + Convert.ToBase64String(image) };
            JsonElement saved = Data(Modify(new { BusinessObject = new { ProfileType = "Profile" }, EmpDtl = profile })).GetProperty("EmpDtl");
            Assert.Equal("88220023", saved[0].GetProperty("Phone").GetString());
            // The avatar is read from src/avatars, five directories above the test output folder,
            // named by EmpCode with a .jpg extension.
            Assert.Equal(image, File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "../../../../../src/avatars/E002.jpg")));
        }
    }
}
