/*
 * Sends one SMS through an HTTP gateway whose base address comes from the SmsGatewayUrl app
 * setting, and reports whether the gateway answered with a success status.
 */
using System;
using System.Net.Http;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    public class SendSMSController : BaseApiController
    {
        [HttpGet]
        public bool Get(string PhoneNumber, string MessageBody)
        {
            bool result=false;

            HttpClientHandler httpClientHandler = new HttpClientHandler();
            httpClientHandler.ClientCertificateOptions = ClientCertificateOption.Manual;
            using (var client = new HttpClient(httpClientHandler))
            {
                client.BaseAddress = new Uri(System.Configuration.ConfigurationManager.AppSettings["SmsGatewayUrl"]);
                // Phone number and message are escaped so spaces, ampersands and non-Latin text
                // survive the query; a null value becomes an empty string.
                var requestTask = client.GetAsync("api" +
                    "?action=sendmessage" +
                    "&username=YOUR_SMS_USERNAME" +
                    "&password=YOUR_SMS_PASSWORD" +
                    "&recipient=" + Uri.EscapeDataString(PhoneNumber ?? string.Empty) +
                    "&messagetype=SMS:TEXT:UCS2" +
                    "&messagedata=" + Uri.EscapeDataString(MessageBody ?? string.Empty));
                // The call blocks until the response arrives; a network failure surfaces as an
                // exception from Wait instead of a false result.
                requestTask.Wait();

                HttpResponseMessage response = requestTask.Result;
                if (response.IsSuccessStatusCode == true)
                {
                    result=true;
                }
            }
            return result;
        }
    }
}
