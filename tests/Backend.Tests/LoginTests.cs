/*
 * Checks sign-in. A name and password return a menu, a profile and a token. The shared Token signs
 * in again with an empty name and password, and a form post works too. A wrong password or an
 * unknown token is answered with retType 101 and a fixed message.
 */
using System.Text.Json;
using Xunit;
using static Backend.Tests.Api;

namespace Backend.Tests
{
    /// <summary>Job 1: sign in, and the token that the other methods check.</summary>
    public class LoginTests
    {
        [Fact]
        public void NameAndPasswordGiveATokenTheMenuAndTheProfile()
        {
            JsonElement data = Data(Login("ADMIN", "admin123"));
            JsonElement menu = data.GetProperty("ScreenList");
            // The menu must hold all four tables. The table name is passed as the assertion
            // message, so a failure names the missing table.
            foreach (string table in new[] { "Screen", "GrandParent", "Parent", "Child" })
                Assert.True(menu.TryGetProperty(table, out _), table);
            JsonElement profile = data.GetProperty("UserProfile");
            Assert.Equal("E001", profile.GetProperty("EmpCode").GetString());
            Assert.Equal("BODI", profile.GetProperty("CompanyID").GetString());
            // The token is checked only by its length of 32 characters.
            Assert.Equal(32, profile.GetProperty("Token").GetString().Length);
        }

        [Fact]
        public void TokenAloneSignsInAgain()
        {
            // Name and Password are empty, so this sign-in can only succeed through the token.
            JsonElement again = Data(Get("Login", ("token", Token), ("Name", ""), ("Password", "")));
            Assert.Equal(Token, again.GetProperty("UserProfile").GetProperty("Token").GetString());
            Assert.Equal("ADMIN", again.GetProperty("UserProfile").GetProperty("UserID").GetString());
        }

        [Fact]
        public void FormPostSignsInToo()
        {
            Assert.Equal("E001", Data(Form("Login", ("token", ""), ("Name", "ADMIN"), ("Password", "admin123"))).GetProperty("UserProfile").GetProperty("EmpCode").GetString());
        }

        [Fact]
        public void WrongPasswordIsRefusedWith101()
        {
            JsonElement answer = Login("ADMIN", "wrong");
            // Code 101 also answers an unknown token below; only the message text tells the two
            // cases apart.
            Assert.Equal(101, answer.GetProperty("retType").GetInt32());
            Assert.Equal("Хэрэглэгчийн нэр эсвэл нууц үг буруу байна.", answer.GetProperty("retDesc").GetString());
        }

        [Fact]
        public void UnknownTokenMustSignInAgain()
        {
            // constType is valid here, so the refusal can come only from the unknown token.
            JsonElement answer = Get("Get_Constants", ("token", "no-such-token"), ("constType", "hrEmp_Status"));
            Assert.Equal(101, answer.GetProperty("retType").GetInt32());
            Assert.Equal("Дахин нэвтэрнэ үү.", answer.GetProperty("retDesc").GetString());
        }
    }
}
