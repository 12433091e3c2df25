/*
 * Each test runs the service end to end: a TestApi is seeded with the rows below, its endpoints
 * are called by name, and the answers or the stored rows are checked. Lookups that find nothing
 * answer in several ways that the tests pin down: an object with ID 0, an object with a not-found
 * name, null, or a 404 status. Sequences are compared in order, so each list endpoint's ordering
 * is part of what is checked.
 */
using Dorrabex.QMagic.WebApi.Models;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using Xunit;

namespace Dorrabex.QMagic.WebApi.Tests
{
    /// <summary>Jobs 4 and 19 to 30: users, devices, displays and lookups.</summary>
    public class DeviceTests
    {
        /// <summary>
        /// Branch 1 has terminals 1 and 2, and branch 2 has terminal 3. Service 1 owns segments 1
        /// and 2. Kiosk 2 has no screen design, and main display 3 serves only terminal 3. Designs
        /// 2 and 3 are the ones with DesignType 3.
        /// </summary>
        private const string Rows = @"
INSERT INTO qmBranch (BranchID, BranchCode, BranchName) VALUES (1, 'IST', 'Central'), (2, 'ANK', 'North');
INSERT INTO qmService (ServiceID, Is24Hours, ServiceName) VALUES (1, 0, 'Accounts'), (2, 1, 'Cards');
INSERT INTO qmSegment (SegmentID, SegmentName, SegmentPrefix, ServiceID, TicketStartNumber, TicketFinishNumber) VALUES (1, 'Retail', 'R', 1, 1, 99), (2, 'VIP', 'V', 1, 1, 99), (3, 'Cards', 'C', 2, 1, 99);
INSERT INTO qmTerminal (TerminalID, BranchID, TerminalName, IPAddress) VALUES (1, 1, 'Desk 1', '192.0.2.101'), (2, 1, 'Desk 2', '192.0.2.102'), (3, 2, 'Desk 3', '192.0.2.103');
INSERT INTO qmStatus (StatusID, StatusName, StatusColor) VALUES (1, 'Ready', 'green'), (2, 'Break', 'red');
INSERT INTO qmScreenDesign (ScreenDesignID, DesignName, DesignSource, DesignType) VALUES (1, 'Kiosk', '/kiosk.xml', 1), (2, 'Ticket A', '/a.bmp', 3), (3, 'Ticket B', '/b.bmp', 3);
INSERT INTO qmKiosk (KioskID, BranchID, IPAddress, KioskName, ScreenDesignID) VALUES (1, 1, '192.0.2.50', 'Entrance', 1), (2, 1, '192.0.2.51', 'Upstairs', NULL);
INSERT INTO qmDigitalSignage (DigitalSignageID, BranchID, IPAddress, DigitalSignageName, ScreenDesignID) VALUES (1, 1, '192.0.2.60', 'Lobby', 1), (2, 2, '192.0.2.61', 'Hall', 1);
INSERT INTO qmInterface (InterfaceID, BranchID, InterfaceName) VALUES (1, 1, 'Line 1'), (2, 1, 'Line 2');
INSERT INTO qmMainDisplay (MainDisplayID, Model, ArrowDirection) VALUES (1, 'MD-100', 1), (2, 'MD-200', 2), (3, 'MD-300', 3);
INSERT INTO qmMDResponsibility (MainDisplayID, TerminalID, InterfaceID, ArrowDirection) VALUES (1, 1, 1, 4), (2, 1, 1, 5), (1, 2, 2, 6), (3, 3, 2, 7);
INSERT INTO qmCounterDisplay (TerminalID, InterfaceID, DisplayID) VALUES (1, 1, 21), (2, 1, 22), (1, 2, 23);
INSERT INTO qmCustomer (CustomerID, Name, UniqueID, HCID, Phone) VALUES (1, 'Ayse', 'U-1', 'HC-1', '+900000001'), (2, 'Mehmet', 'U-2', 'HC-2', '+900000002');";

        /// <summary>
        /// Each test calls this first, so the Rows data is in place before any endpoint is hit.
        /// </summary>
        private static TestApi Start()
        {
            var api = new TestApi();
            api.Sql(Rows);
            return api;
        }

        [Fact]
        public void UsersLogInAndEditTheirDetails()
        {
            using (var api = Start())
            {
                // The clerk account with UserID 1 is not in Rows; the test expects it to exist
                // with password secret.
                Assert.Equal(1, api.Get<qmUser>("LoginUser?Username=clerk&Password=secret").UserID);
                // A wrong password yields a user with UserID 0 rather than null, the case
                // BasicAuthenticationHandler treats as a failed login.
                Assert.Equal(0, api.Get<qmUser>("LoginUser?Username=clerk&Password=wrong").UserID);
                Assert.True(api.Call<bool>(HttpMethod.Put, "EditUserInformation", new { UserID = 1, FullName = "Head Clerk", CorporateNumber = "C-9", Gender = "F" }));
                Assert.True(api.Put<bool>("EditUserPassword?UserID=1&NewPassword=changed"));
                // The request carries Basic credentials with the new password, which the handler
                // checks through LoginUser.
                var user = api.WithCredentials("clerk", "changed").GetAsync("GetUser?UserID=1").Result.Content.ReadAsAsync<qmUser>().Result;
                // Password comes back as the exact text that was sent as NewPassword.
                Assert.Equal(new[] { "Head Clerk", "C-9", "F", "changed" }, new[] { user.FullName, user.CorporateNumber, user.Gender, user.Password });
            }
        }

        [Fact]
        public void OpeningATerminalConnectionReplacesItsEarlierOnes()
        {
            using (var api = Start())
            {
                Assert.True(api.Get<bool>("OpenTerminalConnection?ConnectionID=a&UserID=1&TerminalID=1"));
                // This is the same terminal 1 with connection b, so a is dropped and only b and c
                // (terminal 2) are listed.
                Assert.True(api.Get<bool>("OpenTerminalConnection?ConnectionID=b&UserID=1&TerminalID=1"));
                Assert.True(api.Get<bool>("OpenTerminalConnection?ConnectionID=c&UserID=1&TerminalID=2"));
                Assert.Equal(new[] { "b", "c" }, api.Get<List<qmTerminalConnection>>("OnlineTerminalList").Select(c => c.ConnectionID));
                Assert.Equal(1, api.Get<qmTerminalConnection>("GetOpenConnection?ConnectionID=b").TerminalID);
                // An unknown connection gives an empty object rather than null, so its
                // ConnectionID is null.
                Assert.Null(api.Get<qmTerminalConnection>("GetOpenConnection?ConnectionID=none").ConnectionID);
                Assert.True(api.Get<bool>("CloseTerminalConnection?ConnectionID=b"));
                // Closing b again returns false because the first close removed it.
                Assert.False(api.Get<bool>("CloseTerminalConnection?ConnectionID=b"));
                Assert.Equal(new[] { "c" }, api.Get<List<qmTerminalConnection>>("OnlineTerminalList").Select(c => c.ConnectionID));
            }
        }

        [Fact]
        public void TerminalsBranchesAndStatusesAreLookedUp()
        {
            using (var api = Start())
            {
                Assert.Equal("Desk 2", api.Get<qmTerminal>("GetTerminal?TerminalID=2").TerminalName);
                // An unknown terminal ID or IP gives TerminalID 0, unlike GetStatus, which answers
                // 404.
                Assert.Equal(0, api.Get<qmTerminal>("GetTerminal?TerminalID=9").TerminalID);
                Assert.Equal(3, api.Get<qmTerminal>("DeterminateTerminalByIP?IP=192.0.2.103").TerminalID);
                Assert.Equal(0, api.Get<qmTerminal>("DeterminateTerminalByIP?IP=192.0.2.199").TerminalID);
                // Terminal 3 belongs to branch 2, so branch 1 lists terminals 1 and 2.
                Assert.Equal(new[] { 1, 2 }, api.Get<List<qmTerminal>>("GetTerminalsOfBranch?BranchID=1").Select(t => t.TerminalID));
                Assert.Equal(new[] { "IST", "ANK" }, api.Get<List<qmBranch>>("ListBranches").Select(b => b.BranchCode));
                Assert.Equal("North", api.Get<qmBranch>("GetBranch?BranchID=2").BranchName);
                Assert.Equal("red", api.Get<qmStatus>("GetStatus?StatusID=2").StatusColor);
                Assert.Equal(HttpStatusCode.NotFound, api.Send(HttpMethod.Get, "GetStatus?StatusID=9").StatusCode);
            }
        }

        [Fact]
        public void ServicesAndSegmentsAreListed()
        {
            using (var api = Start())
            {
                Assert.Equal(new[] { "Accounts", "Cards" }, api.Get<List<qmService>>("GetAllServices").Select(s => s.ServiceName));
                Assert.Equal(new[] { "R", "V", "C" }, api.Get<List<qmSegment>>("GetAllSegments").Select(s => s.SegmentPrefix));
                Assert.Equal("Cards", api.Get<qmSegment>("GetSegment?SegmentID=3").SegmentName);
                // Segments 1 and 2 belong to service 1, while segment 3 belongs to service 2.
                Assert.Equal(new[] { 1, 2 }, api.Get<List<qmSegment>>("GetSegmentByService?ServiceID=1").Select(s => s.SegmentID));
            }
        }

        [Fact]
        public void KioskReconnectingWithANewTokenKeepsOneConnection()
        {
            using (var api = Start())
            {
                Assert.Equal(1, api.Get<qmKiosk>("GetKioskByIPAddress?IPAddress=192.0.2.50&ConnectionToken=t1").KioskID);
                Assert.Equal("Entrance", api.Get<qmKiosk>("GetKioskByIPAddress?IPAddress=192.0.2.50&ConnectionToken=t2").KioskName);
                // One row holding t2 shows that the t1 connection was replaced rather than joined
                // by a second row.
                Assert.Equal("1|t2", api.Scalar("SELECT COUNT(*) || '|' || MAX(Token) FROM qmConnection"));
                // An unknown IP gives KioskID 0.
                Assert.Equal(0, api.Get<qmKiosk>("GetKioskByIPAddress?IPAddress=10.9.9.9&ConnectionToken=t3").KioskID);
                Assert.Equal(2, api.Get<qmKiosk>("GetOnlyKioskByIPAddress?IPAddress=192.0.2.51").KioskID);
                Assert.Equal("Upstairs", api.Get<qmKiosk>("GetKioskByID?KioskID=2").KioskName);
                Assert.True(api.Get<bool>("CloseKioskConnection?Token=t2"));
                // The first close removed t2, so the second close reports false.
                Assert.False(api.Get<bool>("CloseKioskConnection?Token=t2"));
            }
        }

        [Fact]
        public void KioskScreenDesignsAreFoundOrNamedNotFound()
        {
            using (var api = Start())
            {
                Assert.Equal("/kiosk.xml", api.Get<qmScreenDesign>("GetKioskScreenDesign?IPAddress=192.0.2.50").DesignSource);
                // Both an unknown IP and kiosk 2, whose ScreenDesignID is NULL, give a design
                // named 404 Not Found instead of an HTTP error.
                Assert.Equal("404 Not Found", api.Get<qmScreenDesign>("GetKioskScreenDesign?IPAddress=10.9.9.9").DesignName);
                Assert.Equal("404 Not Found", api.Get<qmScreenDesign>("GetKioskScreenDesign?IPAddress=192.0.2.51").DesignName);
                Assert.Equal("Kiosk", api.Get<qmScreenDesign>("GetKioskScreenById?ScreenID=1").DesignName);
            }
        }

        [Fact]
        public void TicketDesignsAreListed()
        {
            using (var api = Start())
            {
                // Only designs 2 and 3 come back, because design 1 has DesignType 1.
                Assert.Equal(new[] { "Ticket A", "Ticket B" }, api.Get<List<qmScreenDesign>>("GetTicketDesigns").Select(d => d.DesignName));
                Assert.Equal("/a.bmp", api.Get<qmScreenDesign>("GetTicketDesign?DesignID=2").DesignSource);
                // The BMP address is the design's DesignSource, which is /b.bmp for design 3.
                Assert.Equal("/b.bmp", api.Get<string>("GetTicketBMPAddress?TicketDesignID=3"));
            }
        }

        [Fact]
        public void DigitalSignageIsFoundByItsAddress()
        {
            using (var api = Start())
            {
                Assert.Equal("Hall", api.Get<qmDigitalSignage>("GetDigitalSignageByIP?IPAddress=192.0.2.61").DigitalSignageName);
                // The two endpoints report not found differently: GetDigitalSignageByIP gives ID
                // 0, and DetermineDigitalSignageByIP gives the name Not Found.
                Assert.Equal(0, api.Get<qmDigitalSignage>("GetDigitalSignageByIP?IPAddress=10.0.0.1").DigitalSignageID);
                Assert.Equal(1, api.Get<qmDigitalSignage>("DetermineDigitalSignageByIP?IPAddress=192.0.2.60").DigitalSignageID);
                Assert.Equal("Not Found", api.Get<qmDigitalSignage>("DetermineDigitalSignageByIP?IPAddress=10.0.0.1").DigitalSignageName);
            }
        }

        [Fact]
        public void MainDisplaysFollowTheirTerminalsAndBranches()
        {
            using (var api = Start())
            {
                Assert.Equal(new[] { 1, 2, 3 }, api.Get<List<qmMainDisplay>>("GetMainDisplays").Select(d => d.MainDisplayID));
                Assert.Equal("MD-200", api.Get<qmMainDisplay>("GetMainDisplay?MainDisplayID=2").Model);
                // Branch 1's terminals 1 and 2 reach displays 1 and 2 through qmMDResponsibility;
                // display 3 serves only terminal 3, which is in branch 2.
                Assert.Equal(new[] { 1, 2 }, api.Get<List<qmMainDisplay>>("GetMainDisplaysOfBranch?BranchID=1").Select(d => d.MainDisplayID));
                Assert.Equal(new[] { 1, 2 }, api.Get<List<qmMainDisplay>>("GetMainDisplaysOfTerminal?TerminalID=1").Select(d => d.MainDisplayID));
                // The arrow comes from the responsibility row (terminal 1, display 2, arrow 5),
                // not from display 2's own ArrowDirection of 2.
                Assert.Equal(5, api.Get<qmMDResponsibility>("GetArrowDirectionOfTerminal?TerminalID=1&MainDisplayID=2").ArrowDirection);
                // Interface 2 carries the rows with arrows 6 and 7.
                Assert.Equal(new[] { 6, 7 }, api.Get<List<qmMDResponsibility>>("GetMDResponsibilities?InterfaceID=2").Select(r => r.ArrowDirection.Value));
                Assert.Equal(new[] { "Line 1", "Line 2" }, api.Get<List<qmInterface>>("ListInterfaces").Select(i => i.InterfaceName));
            }
        }

        [Fact]
        public void FlashesBeyondTheKeptCountAreRemoved()
        {
            using (var api = Start())
            {
                for (int ticket = 1; ticket <= 6; ticket++)
                {
                    Assert.True(api.Call<bool>(HttpMethod.Post, "SaveMainDisplayFlash", new { MainDisplayID = 1, TerminalID = 2, TicketID = ticket, ArrowDirection = 3 }));
                }
                // This flash goes to display 2, so trimming display 1 must leave it alone; its
                // result is not checked.
                api.Call<bool>(HttpMethod.Post, "SaveMainDisplayFlash", new { MainDisplayID = 2, TerminalID = 2, TicketID = 9, ArrowDirection = 3 });
                // Newest first: the last two tickets flashed on display 1 are 6 and 5.
                Assert.Equal(new[] { 6, 5 }, api.Get<List<qmMainDisplayFlash>>("GetLastFlashedInfo?MainDisplayID=1&GetCount=2").Select(f => f.TicketID));
                // Two more than asked for are kept; the display's older flashes go.
                Assert.Equal("3,4,5,6,9", api.Scalar("SELECT group_concat(TicketID) FROM (SELECT TicketID FROM qmMainDisplayFlash ORDER BY TicketID)"));
            }
        }

        [Fact]
        public void CounterDisplaysAreListedByInterfaceAndTerminal()
        {
            using (var api = Start())
            {
                // Interface 1 has displays 21 and 22, while display 23 sits on interface 2.
                Assert.Equal(new int?[] { 21, 22 }, api.Get<List<qmCounterDisplay>>("GetCounterDisplays?InterfaceID=1").Select(d => d.DisplayID));
                // Both filters apply: terminal 1 also owns display 21, but only display 23 is on
                // interface 2.
                Assert.Equal(new int?[] { 23 }, api.Get<List<qmCounterDisplay>>("TerminalRelatedCounterDisplays?TerminalID=1&InterfaceID=2").Select(d => d.DisplayID));
            }
        }

        [Fact]
        public void ConversationIsSaved()
        {
            using (var api = Start())
            {
                // The values are posted in the query string, so %20 and %3F must decode to a space
                // and a question mark in the stored message.
                var chat = api.Post<qmChat>("SaveConversation?SenderUserID=1&SenderTerminalID=1&ReceiverUserID=2&ReceiverTerminalID=2&Message=Can%20you%20take%20R12%3F");
                // A nonzero ChatID shows that the database-generated key was read back after the
                // insert.
                Assert.NotEqual(0, chat.ChatID);
                Assert.Equal("Can you take R12?|2", api.Scalar("SELECT Message || '|' || ReceiverTerminalID FROM qmChat"));
            }
        }

        [Fact]
        public void CustomersAreFoundAndTheirPhoneChanged()
        {
            using (var api = Start())
            {
                Assert.Equal("Ayse", api.Get<qmCustomer>("GetCustomer?CustomerID=1").Name);
                Assert.Equal(2, api.Get<qmCustomer>("GetCustomerByUniqueID?UniqueID=U-2").CustomerID);
                // GetCustomerByUniqueID answers an unknown ID with CustomerID 0, but FindPatient
                // answers null.
                Assert.Equal(0, api.Get<qmCustomer>("GetCustomerByUniqueID?UniqueID=none").CustomerID);
                // FindPatient matches either the UniqueID (U-1) or the HCID (HC-2).
                Assert.Equal(1, api.Get<qmCustomer>("FindPatient?FindID=U-1").CustomerID);
                Assert.Equal(2, api.Get<qmCustomer>("FindPatient?FindID=HC-2").CustomerID);
                Assert.Null(api.Get<qmCustomer>("FindPatient?FindID=none"));
                // %2B decodes to the leading + that is kept in the stored phone number.
                Assert.True(api.Get<bool>("SetNewPhone?CustomerID=2&NewPhone=%2B905551112233"));
                // Customer 9 does not exist, so no phone is set and false comes back.
                Assert.False(api.Get<bool>("SetNewPhone?CustomerID=9&NewPhone=1"));
                Assert.Equal("+905551112233", api.Get<qmCustomer>("GetCustomer?CustomerID=2").Phone);
            }
        }

        [Fact]
        public void OneTimeCodeIsConfirmedOnlyWhenItMatches()
        {
            using (var api = Start())
            {
                Assert.True(api.Get<bool>("SetOTP?CustomerID=1&OTP=4711"));
                // Setting a code fails for a customer that does not exist.
                Assert.False(api.Get<bool>("SetOTP?CustomerID=9&OTP=4711"));
                Assert.True(api.Get<bool>("ConfirmOTP?CustomerID=1&OTP=4711"));
                // The code must match, so 1111 is refused for customer 1.
                Assert.False(api.Get<bool>("ConfirmOTP?CustomerID=1&OTP=1111"));
                // The same code is refused for customer 2, so codes are checked per customer.
                Assert.False(api.Get<bool>("ConfirmOTP?CustomerID=2&OTP=4711"));
            }
        }
    }
}
