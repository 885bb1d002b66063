/*
 * Calls the WCF sample service with hand-built SOAP 1.1 envelopes and checks the raw XML answer as
 * text. Soap wraps a body in the envelope and names the operation in SOAPAction under the
 * tempuri.org contract namespace; WCF routes the request by that header.
 */
using System.Net.Http;
using System.Text;
using Xunit;

namespace Backend.Tests
{
    /// <summary>Job 2: the WCF sample service over SOAP.</summary>
    public class ServiceTests
    {
        static string Soap(string action, string body)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, "Service1.svc")
            {
                Content = new StringContent("<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body>" + body + "</s:Body></s:Envelope>", Encoding.UTF8, "text/xml")
            };
            // The action value is sent inside double quotes, which is how SOAP 1.1 writes
            // SOAPAction.
            request.Headers.Add("SOAPAction", "\"http://tempuri.org/IService1/" + action + "\"");
            return Api.Http.SendAsync(request).Result.Content.ReadAsStringAsync().Result;
        }

        /// <summary>
        /// The composite's members use the data contract namespace under the prefix a. StringValue
        /// is always Hello with a trailing space, so only BoolValue varies.
        /// </summary>
        static string Composite(bool boolValue) => Soap("GetDataUsingDataContract",
            "<GetDataUsingDataContract xmlns=\"http://tempuri.org/\"><composite xmlns:a=\"http://schemas.datacontract.org/2004/07/inPICountService\">" +
            "<a:BoolValue>" + (boolValue ? "true" : "false") + "</a:BoolValue><a:StringValue>Hello </a:StringValue></composite></GetDataUsingDataContract>");

        [Fact]
        public void GetDataEchoesTheValue()
        {
            Assert.Contains("<GetDataResult>You entered: 7</GetDataResult>", Soap("GetData", "<GetData xmlns=\"http://tempuri.org/\"><value>7</value></GetData>"));
        }

        [Fact]
        public void CompositeGetsSuffixOnlyWhenBoolValueIsTrue()
        {
            // With true the answer appends Suffix after Hello. With false the string comes back as
            // sent.
            Assert.Contains("StringValue>Hello Suffix<", Composite(true));
            string plain = Composite(false);
            Assert.Contains("StringValue>Hello <", plain);
            Assert.DoesNotContain("Suffix", plain);
        }
    }
}
