/*
 * Starts a Python process on local port 8092, gives it a temporary outbox file, and reads that
 * file back line by line to check what the in-memory API sent for SMS and for ended tickets. xUnit
 * builds one fixture instance for the whole test class, so the outbox fills up across tests. Each
 * test therefore compares counts or filters lines by message kind instead of expecting an empty
 * file. The constructor waits for the port to accept connections before any test runs.
 */
using Dorrabex.QMagic.WebApi.Models;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace Dorrabex.QMagic.WebApi.Tests
{
    /// <summary>The stand-in of stubs/ for the SMS gateway and the push service, on the port of App.config.</summary>
    public sealed class OutsideServices : IDisposable
    {
        /// <summary>
        /// A fresh GUID in the name keeps each fixture's outbox apart from leftover or parallel
        /// runs. The file may not exist until the process writes to it.
        /// </summary>
        public readonly string Outbox = Path.Combine(Path.GetTempPath(), "qmagic-outbox-" + Guid.NewGuid().ToString("N") + ".jsonl");
        private readonly Process process;

        public OutsideServices()
        {
            // The script is found under the repository root that TestApi locates. The port is
            // fixed, so the API under test must call this same port for messages to land in this
            // outbox.
            process = Process.Start(new ProcessStartInfo("python3", $"\"{Path.Combine(TestApi.Root, "stubs", "outside_services.py")}\" --port 8092 --outbox \"{Outbox}\"") { UseShellExecute = false });
            // Polls up to 100 times at 100 ms each, about ten seconds, until a TCP connect
            // succeeds. If that never happens the constructor still returns, and the tests then
            // fail on missing messages.
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    // A successful connect is only a readiness probe; the connection is closed at
                    // once.
                    using (new TcpClient("127.0.0.1", 8092)) { return; }
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>
        /// Returns an empty array before the first message, so "before" counts start at zero on a
        /// fresh outbox.
        /// </summary>
        public string[] Messages() => File.Exists(Outbox) ? File.ReadAllLines(Outbox) : new string[0];

        public void Dispose()
        {
            // The process is stopped first so it no longer holds or writes the outbox when the
            // file is deleted.
            process.Kill();
            File.Delete(Outbox);
        }
    }

    public class OutsideServicesTests : IClassFixture<OutsideServices>
    {
        private readonly OutsideServices services;

        public OutsideServicesTests(OutsideServices services)
        {
            this.services = services;
        }

        [Fact]
        public void SmsGoesThroughTheGatewayUnlessItRefuses()
        {
            using (var api = new TestApi())
            {
                int before = services.Messages().Length;
                // The query is URL-encoded: %2B is the plus of the phone number, and %20 and %3A
                // are a space and a colon. They are expected back decoded in the outbox line
                // checked below.
                Assert.True(api.Get<bool>("SendSMS?PhoneNumber=%2B905551112233&MessageBody=Your%20turn%3A%20R12"));
                // An empty phone number must be refused with false and must add no message, which
                // the count check two lines down confirms.
                Assert.False(api.Get<bool>("SendSMS?PhoneNumber=&MessageBody=nobody"));
                // Assert.Single needs exactly one sms line in the whole outbox, so this holds only
                // while no other test of this class sends an SMS.
                var sent = Assert.Single(services.Messages(), m => m.Contains("\"sms\""));
                Assert.Equal(before + 1, services.Messages().Length);
                Assert.Contains("\"recipient\": \"+905551112233\", \"text\": \"Your turn: R12\"", sent);
            }
        }

        [Fact]
        public void EndingATicketPushesTheSavedMessageToTheCustomersDevice()
        {
            using (var api = new TestApi())
            {
                api.Sql(@"INSERT INTO qmCustomer (CustomerID, Name, DeviceToken, DeviceToken2) VALUES (1, 'Ayse', 'token-1', NULL), (2, 'Mehmet', NULL, NULL), (3, 'Elif', '', 'token-2');
                          INSERT INTO qmTicket (TicketID, BranchID, ServiceID, TicketNumber, PrintTime, CallingTime, CalledTerminalID, CustomerID) VALUES
                          (1, 1, 1, 1, @p0, @p0, 1, 1), (2, 1, 1, 2, @p0, @p0, 1, 2), (3, 1, 1, 3, @p0, @p0, 1, 1), (4, 1, 1, 4, @p0, @p0, 1, 3)", DateTime.Now);
                // Stores the server key, sender, title and content that ended tickets push later.
                // The sender 4711 is expected in the push as id=4711.
                Assert.True(api.Post<bool>("SaveMobileConfig?ServerKey=key-1&SenderID=4711&Title=Thanks&Content=Please%20rate%20us"));
                // Ticket 3 ends before MobileFeedbackOn is set, so its customer's token-1 gets no
                // push. That is why only two pushes are expected in total.
                Assert.True(api.Put<bool>("EndTicket?TicketID=3&MobileTicketingEnabled=true&DeviceToken="));
                api.Sql("UPDATE qmConfig SET MobileFeedbackOn = 1");
                Assert.True(api.Put<bool>("EndTicket?TicketID=1&MobileTicketingEnabled=true&DeviceToken="));
                // Customer 2 has no token in either column, so this ticket ends without a push.
                Assert.True(api.Put<bool>("EndTicket?TicketID=2&MobileTicketingEnabled=true&DeviceToken="));
                // Customer 3's first token is an empty string and the second is token-2, so the
                // push is expected to go to the second token.
                Assert.True(api.Put<bool>("EndTicket?TicketID=4&MobileTicketingEnabled=true&DeviceToken="));
                // An unknown ticket answers false and stamps nothing, which keeps the ended count
                // at four.
                Assert.False(api.Put<bool>("EndTicket?TicketID=99&MobileTicketingEnabled=true&DeviceToken="));
                Assert.Equal("4", api.Scalar("SELECT COUNT(*) FROM qmTicket WHERE EndTime IS NOT NULL"));
                // The pushes are expected in the order of the EndTicket calls: ticket 1 first,
                // then ticket 4.
                var pushes = services.Messages().Where(m => m.Contains("\"push\"")).ToArray();
                Assert.Equal(2, pushes.Length);
                Assert.Contains("\"to\": \"token-1\", \"key\": \"key-1\", \"sender\": \"id=4711\", \"title\": \"Thanks\", \"body\": \"Please rate us\"", pushes[0]);
                Assert.Contains("\"to\": \"token-2\"", pushes[1]);
            }
        }
    }
}
