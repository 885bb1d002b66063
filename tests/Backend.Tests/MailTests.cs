/*
 * Checks that Send_Email, and a finger request with pIsSendEmail set, deliver a message. It polls
 * the messages returned by Mails until one contains a unique text. Each test puts a fresh Guid
 * into the subject or reason, so messages left by earlier runs cannot match.
 */
using System;
using System.Linq;
using System.Text.Json;
using Xunit;
using static Backend.Tests.Api;

namespace Backend.Tests
{
    /// <summary>Jobs 8 and 15: messages reach the SMTP stand-in.</summary>
    public class MailTests
    {
        /// <summary>
        /// Polls up to 50 times with 200 ms pauses, about 10 seconds in all, because delivery can
        /// trail the call that sends it. Returns the first message that contains text, or throws
        /// when none appears.
        /// </summary>
        static string Delivered(string text)
        {
            for (int i = 0; i < 50; i++)
            {
                string mail = Mails().FirstOrDefault(m => m.Contains(text));
                if (mail != null) return mail;
                System.Threading.Thread.Sleep(200);
            }
            throw new Exception("no message holds " + text);
        }

        [Fact]
        public void SendEmailDeliversSubjectAndBody()
        {
            string subject = "Report " + Guid.NewGuid().ToString("N");
            // The two recipients are separated by a bare comma. The delivered To header lists them
            // separated by a comma and a space.
            Data(Form("Send_Email", ("token", Token), ("recipient", "boss@customer.example,hr@customer.example"), ("subject", subject), ("body", "<p>Сайн байна уу <b>there</b></p>")));
            string mail = Delivered(subject);
            Assert.Contains("To: boss@customer.example, hr@customer.example", mail);
            // The blank line, matched as \n\n, separates the headers from the body. The HTML must
            // arrive unescaped.
            Assert.Contains("\n\n<p>Сайн байна уу <b>there</b></p>", mail);
            // An empty recipient is refused with the same message that other malformed requests
            // get in these tests.
            Refused(Call("Send_Email", ("recipient", ""), ("subject", subject), ("body", "x")), "Хүсэлт алдаатай байна.");
        }

        [Fact]
        public void FingerRequestIsSavedAndItsNoticeSent()
        {
            string reason = "Forgot card " + Guid.NewGuid().ToString("N");
            // The date uses the yyyy.MM.dd form, which is also how the notice prints it.
            string today = DateTime.Now.ToString("yyyy.MM.dd");
            JsonElement saved = Data(Call("ModifyhrEmpAcceptFinger", ("pName", "ADMIN"), ("pPassword", ""), ("pDepartmentID", "01001"), ("pEmpCode", "E001"),
                ("pSheetDate", today), ("pCheckIn", "09:00"), ("pCheckOut", "18:00"), ("pReason", reason), ("pReasonID", "01"), ("pOvertime", "0"),
                ("pIsfullday", "false"), ("pIswithwage", "true"), ("pIsExcused", "F"), ("pIsCheckIn", "true"), ("pIsCheckOut", "true"), ("pIsSendEmail", "true")));
            Assert.Equal(reason, saved.GetProperty("Table")[0].GetProperty("ReasonDescr").GetString());
            // sheetdate is sent empty, and the new request must still appear in the returned
            // Table.
            JsonElement open = Data(Call("getTsTimeFingerRequest", ("pName", "ADMIN"), ("sheetdate", ""))).GetProperty("Table");
            Assert.Contains(reason, Column(open, "ReasonDescr"));

            string notice = Delivered(reason);
            Assert.Contains("Subject: Timesheet Notification", notice);
            // The notice holds an HTML row with the employee code, the user, today's date and a
            // fixed request-type text.
            Assert.Contains("<td>E001</td> <td>ADMIN</td> <td>" + today + "</td><td>Хуруу нөхөх</td>", notice);
        }
    }
}
