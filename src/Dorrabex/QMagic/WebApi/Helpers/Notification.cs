using Newtonsoft.Json;
using System.Configuration;
using System.Net;
using System.Text;

namespace Dorrabex.QMagic.WebApi.Helpers
{
    /// <summary>
    /// Sends a push message to one device through the push service's HTTP send endpoint, whose
    /// address is the PushSendUrl app setting.
    /// </summary>
    public class Notification
    {
        public string serverKey { get; set; }
        public string senderId { get; set; }

        public string SendNotification(string token, string title, string body)
        {
            using (var client = new WebClient())
            {
                client.Encoding = Encoding.UTF8;
                client.Headers[HttpRequestHeader.Authorization] = "key=" + serverKey;
                client.Headers["Sender"] = "id=" + senderId;
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                var message = new { to = token, notification = new { title = title, body = body } };
                return client.UploadString(ConfigurationManager.AppSettings["PushSendUrl"], JsonConvert.SerializeObject(message));
            }
        }
    }
}
