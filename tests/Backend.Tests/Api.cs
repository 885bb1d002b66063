/*
 * Shared helpers that let the backend tests call the web-service methods over HTTP and read their
 * JSON answers. Text builds a GET query from name/value pairs and returns the raw body. Get parses
 * that body, Call puts the session token in front of the other arguments, and Form posts the pairs
 * form-encoded instead. The token comes from a single Login as ADMIN, made on the first Call and
 * reused by every later one. Test parallelization is turned off for the whole assembly, so tests
 * run one after another against the same server and the data they leave behind.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Backend.Tests
{
    /// <summary>Calls get_inPICount.asmx methods by URL, as the phone and web clients do.</summary>
    public static class Api
    {
        public const string Root = "http://127.0.0.1:8088/";
        public static readonly HttpClient Http = new HttpClient { BaseAddress = new Uri(Root), Timeout = TimeSpan.FromMinutes(3) };
        /// <summary>
        /// Lazy defers the sign-in until Token is first read and runs it only once. The token is
        /// found under the retData.UserProfile.Token path of the Login answer, and GetProperty
        /// throws if any step of that path is missing.
        /// </summary>
        static readonly Lazy<string> token = new Lazy<string>(() => Login("ADMIN", "admin123").GetProperty("retData").GetProperty("UserProfile").GetProperty("Token").GetString());

        /// <summary>A token of ADMIN's session, signed in once.</summary>
        public static string Token => token.Value;

        public static JsonElement Login(string name, string password) =>
            Get("Login", ("token", ""), ("Name", name), ("Password", password));

        public static string Text(string method, params (string, string)[] args)
        {
            // Each value is escaped and a null value is sent as empty, but names are not escaped.
            // For example, ("Name", "a b") becomes Name=a%20b.
            string query = string.Join("&", args.Select(a => a.Item1 + "=" + Uri.EscapeDataString(a.Item2 ?? "")));
            // .Result blocks until the reply arrives. GetStringAsync throws on a non-success HTTP
            // status, so such a reply fails the test as an exception, not as a JSON answer.
            return Http.GetStringAsync("get_inPICount.asmx/" + method + "?" + query).Result;
        }

        public static JsonElement Get(string method, params (string, string)[] args) =>
            JsonDocument.Parse(Text(method, args)).RootElement;

        /// <summary>A method that takes the token first.</summary>
        public static JsonElement Call(string method, params (string, string)[] args) =>
            Get(method, new[] { ("token", Token) }.Concat(args).ToArray());

        public static JsonElement Form(string method, params (string, string)[] args)
        {
            var content = new FormUrlEncodedContent(args.Select(a => new KeyValuePair<string, string>(a.Item1, a.Item2)));
            var response = Http.PostAsync("get_inPICount.asmx/" + method, content).Result;
            return JsonDocument.Parse(response.Content.ReadAsStringAsync().Result).RootElement;
        }

        public static string Json(object value) => JsonSerializer.Serialize(value);

        /// <summary>retData of a successful CResult answer.</summary>
        public static JsonElement Data(JsonElement result)
        {
            // The whole answer is used as the assertion message, so a failing test shows retDesc
            // and the rest of the reply.
            Assert.True(result.GetProperty("retType").GetInt32() == 0, result.ToString());
            return result.GetProperty("retData");
        }

        public static void Refused(JsonElement result, string message)
        {
            // Any nonzero retType counts as a refusal, and retDesc must match the expected message
            // exactly.
            Assert.NotEqual(0, result.GetProperty("retType").GetInt64());
            Assert.Equal(message, result.GetProperty("retDesc").GetString());
        }

        /// <summary>
        /// ToString gives the raw text of numbers and the value of strings, so every field is
        /// compared as a string.
        /// </summary>
        public static string[] Column(JsonElement table, string name) =>
            table.EnumerateArray().Select(r => r.GetProperty(name).ToString()).ToArray();

        /// <summary>The bytes kept under a key by Generate_Report, Get_DocumentFile or Get_EmpDocument.</summary>
        public static byte[] Report(string key) =>
            Http.GetByteArrayAsync("get_inPICount.asmx/Get_Report?key=" + Uri.EscapeDataString(key)).Result;

        /// <summary>The messages the SMTP stand-in stored (scripts/start.sh: .run/mail/new), headers and decoded body.</summary>
        public static string[] Mails()
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "../../../../../.run/mail/new");
            return Directory.GetFiles(dir).Select(File.ReadAllText).Select(mail =>
            {
                // Headers and body are split at the first empty line, which is found by looking
                // for two LF characters in a row.
                int split = mail.IndexOf("\n\n");
                string head = mail.Substring(0, split), body = mail.Substring(split + 2);
                // Whitespace is stripped from the body before base64 decoding, because the encoded
                // text contains line breaks. The decoded bytes are then read as UTF-8.
                return head.Contains("Content-Transfer-Encoding: base64")
                    ? head + "\n\n" + System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(string.Concat(body.Where(c => !char.IsWhiteSpace(c)))))
                    : mail;
            }).ToArray();
        }
    }
}
