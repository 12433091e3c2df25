/*
 * Drives the ticket life cycle through the in-memory API: kiosk, mobile, dedicated and appointment
 * printing, macro-driven calling, manual calls, parking, transfers, no-shows, resets, waiting
 * averages, terminal history and number rollover. Two tests call QMagicDataService directly
 * instead. Each test starts from Start, which loads the Rows fixture into a fresh database. Most
 * tests print tickets and then check which one a terminal is given, so the expectations depend on
 * the order of the Print and CallNext calls.
 */
using Dorrabex.QMagic.WebApi.Helpers;
using Dorrabex.QMagic.WebApi.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Dorrabex.QMagic.WebApi.Tests
{
    /// <summary>Jobs 5 to 14 and 16 to 18: printing, calling, parking, transfers, no-shows, resets, history.</summary>
    public class TicketFlowTests
    {
        // Service 1 is a day service with a prefixed segment (R) and a numbered one (VIP, 500-599,
        // first by priority); service 2 is a 24-hour service with one segment numbered 1-3.
        // Macro 1 takes transfers to this desk, service transfers to segment 1, then FIFO over
        // segments 1 and 2; macro 2 alternates segment 1 twice and segment 3 once.
        private const string Rows = @"
INSERT INTO qmBranch (BranchID, BranchName) VALUES (1, 'Central');
INSERT INTO qmService (ServiceID, Is24Hours, ServiceName, ServicePrefix, WorkTimeStart, WorkTimeFinish) VALUES (1, 0, 'Accounts', 'A', '00:00:00', '23:59:59'), (2, 1, 'Cards', 'C', NULL, NULL);
INSERT INTO qmSegment (SegmentID, SegmentName, SegmentPrefix, SegmentPriority, ServiceID, TicketStartNumber, TicketFinishNumber) VALUES (1, 'Retail', 'R', 2, 1, 1, 499), (2, 'VIP', NULL, 1, 1, 500, 599), (3, 'Cards', 'C', 1, 2, 1, 3);
INSERT INTO qmMacro (MacroID, MacroName, XMLField) VALUES
 (1, 'Desk', '<macro><line type=""TT""><argument>0</argument></line><line type=""ST""><st><service>1</service><segment>1</segment></st></line><line type=""FIFO""><fifo><service>1</service><segment>1</segment></fifo><fifo><service>1</service><segment>2</segment></fifo></line></macro>'),
 (2, 'Advance', '<macro><line type=""Advance""><ad><service>1</service><segment>1</segment><count>2</count></ad><ad><service>2</service><segment>3</segment><count>1</count></ad></line></macro>');
INSERT INTO qmTerminal (TerminalID, BranchID, TerminalName, MacroID, TransferRuleGroupID) VALUES (1, 1, 'Desk 1', 1, 1), (2, 1, 'Desk 2', 1, 1), (3, 1, 'Desk 3', 2, 1);
INSERT INTO qmTransferRule (TransferRuleGroupID, TransferID, IsTerminal) VALUES (1, 2, 1), (1, 1, 0);
INSERT INTO qmCustomer (CustomerID, Name, UniqueID) VALUES (1, 'Ayse', 'U-1');
INSERT INTO qmAppointment (AppointmentID, CheckInTime) VALUES (1, 30);";

        /// <summary>
        /// Each call creates a new database, so no test sees another test's tickets.
        /// </summary>
        private static TestApi Start()
        {
            var api = new TestApi();
            api.Sql(Rows);
            return api;
        }

        /// <summary>
        /// Prints at branch 1 and returns the ticket the API built: its number and prefix, or a
        /// PAUSE placeholder when the service is not open.
        /// </summary>
        private static qmTicket Print(TestApi api, int service, int segment) => api.Post<qmTicket>($"PrintNextTicket?serviceId={service}&segmentId={segment}&branchId=1");

        private static int[] Ids(IEnumerable<qmTicket> tickets) => tickets.Select(t => t.TicketID).ToArray();

        /// <summary>
        /// Calls as user 1, the clerk that TestApi seeds. A returned TicketID of 0 means nothing
        /// was waiting for that terminal.
        /// </summary>
        private static qmTicket CallNext(TestApi api, int terminal) => api.Get<qmTicket>($"CallNextTicket?TerminalID={terminal}&LoginUserID=1");

        [Fact]
        public void KioskPrintsTheNextTicketAndCountsTheQueue()
        {
            using (var api = Start())
            {
                var first = Print(api, 1, 1);
                var second = api.Post<qmTicket>("PrintNextTicket?serviceId=1&segmentId=1&branchId=1&atrId=7&customerID=1");
                // Both prints go to segment 1, whose range starts at 1, so on a day with no
                // earlier tickets the numbers are 1 and then 2.
                Assert.Equal(new int?[] { 1, 2 }, new[] { first.TicketNumber, second.TicketNumber });
                Assert.Equal("R", second.TicketPrefix);
                // atrId and customerID must both be stored on the row; the query matches the
                // ticket and the customer together.
                Assert.Equal("7", api.Scalar("SELECT AutoTransferRuleID FROM qmTicket WHERE TicketID = @p0 AND CustomerID = 1", second.TicketID));
                // The VIP segment has a NULL prefix, so its ticket takes the service prefix A
                // instead.
                Assert.Equal("A", Print(api, 1, 2).TicketPrefix);
                Assert.Equal(1, api.Get<int>("GetWaitingQueue?ServiceID=1&SegmentID=1&BranchID=1"));
                Assert.Equal(0, api.Get<int>("GetWaitingQueue?ServiceID=1&SegmentID=2&BranchID=1"));
                Assert.Equal("0/2", api.Get<string>("GetServiceLoad?ServiceID=1&SegmentID=1"));
                Assert.Equal("Accounts", api.Get<string>("GetServiceName?ServiceID=1"));
                // An unknown service answers with a message string and a success status, not an
                // error.
                Assert.Equal("Service not found.", api.Get<string>("GetServiceName?ServiceID=9"));
                // Kiosks printing at the same moment get different numbers.
                var together = Enumerable.Range(0, 6).Select(_ => Task.Run(() => Print(api, 1, 1).TicketNumber)).ToArray();
                // Six parallel prints must all get different numbers; a duplicate would drop the
                // Distinct count below six.
                Assert.Equal(6, Task.WhenAll(together).Result.Distinct().Count());
            }
        }

        [Fact]
        public void MobileTicketIsStoredForTheCustomer()
        {
            using (var api = Start())
            {
                // The empty ATRID must still be accepted; the check is that the ticket row records
                // customer 1.
                var ticket = api.Post<qmTicket>("PrintMobileTicket?ServiceID=1&SegmentID=1&BranchID=1&CustomerID=1&ATRID=");
                Assert.Equal(1, ticket.TicketNumber);
                Assert.Equal("1", api.Scalar("SELECT CustomerID FROM qmTicket WHERE TicketID = @p0", ticket.TicketID));
            }
        }

        [Fact]
        public void DedicatedTicketKeepsTheChosenNumberAndFindsItsSegment()
        {
            using (var api = Start())
            {
                // The number 77 is kept as given, outside the running sequence, and the R prefix,
                // customer and rule 7 are stored with it.
                var ticket = api.Post<qmTicket>("PrintDedicatedTicket?serviceId=1&segmentId=1&branchId=1&atrId=7&customerID=1&ticketPrefix=R&ticketNumber=77");
                Assert.Equal("77|1|7", api.Scalar("SELECT TicketNumber || '|' || CustomerID || '|' || AutoTransferRuleID FROM qmTicket WHERE TicketID = @p0 AND TicketPrefix = 'R'", ticket.TicketID));
                // With an empty ticketPrefix on the VIP segment, which has no prefix of its own,
                // the stored prefix comes back as a single space.
                Assert.Equal(" ", api.Post<qmTicket>("PrintDedicatedTicket?serviceId=1&segmentId=2&branchId=1&atrId=&customerID=&ticketPrefix=&ticketNumber=501").TicketPrefix);
                // The segment is found from prefix and number. R 77 falls in segment 1's range of
                // 1-499, and C 3 falls in segment 3's range of 1-3.
                Assert.Equal(1, api.Get<qmSegment>("DedicateSegment?Prefix=R&TicketNumber=77").SegmentID);
                Assert.Equal(3, api.Get<qmSegment>("DedicateSegment?Prefix=C&TicketNumber=3").SegmentID);
            }
        }

        [Fact]
        public void AppointmentTicketsAreListedThenPrinted()
        {
            using (var api = Start())
            {
                // Tickets 1 and 2 have print times 20 seconds ahead and ticket 3 has one 20
                // seconds past. All three are unprinted and belong to appointment 1.
                api.Sql(@"INSERT INTO qmTicket (TicketID, BranchID, ServiceID, SegmentID, CustomerID, AppointmentID, TicketPrefix, TicketNumber, IsPrinted, PrintTime)
                          VALUES (1, 1, 1, 1, 1, 1, 'R', 90, 0, @p0), (2, 1, 1, 1, 1, 1, 'R', 91, 0, @p0), (3, 1, 1, 1, 1, 1, 'R', 92, 0, @p1)",
                        DateTime.Now.AddSeconds(20), DateTime.Now.AddSeconds(-20));
                // Only tickets with a future print time are listed, so ticket 3 is left out.
                Assert.Equal(new[] { 1, 2 }, Ids(api.Get<List<qmTicket>>("GetAppointmentsByCustomerID?CustomerID=1")));
                // The customer's newest ticket of the appointment is printed.
                Assert.Equal(3, api.Post<qmTicket>("PrintAppointmentTicket?AppointmentID=1&UniqueID=U-1").TicketID);
                // Printing by TicketID sets IsPrinted on ticket 1, which drops it from the
                // customer's list below.
                Assert.True(api.Post<qmTicket>("PrintAppointmentTicketByTicketID?TicketID=1").IsPrinted);
                Assert.Equal(new[] { 2 }, Ids(api.Get<List<qmTicket>>("GetAppointmentsByCustomerID?CustomerID=1")));
                // An unknown ticket returns an empty ticket with ID 0 instead of an error status.
                Assert.Equal(0, api.Post<qmTicket>("PrintAppointmentTicketByTicketID?TicketID=99").TicketID);
            }
        }

        [Fact]
        public void TerminalCallsByItsMacroAndTheCalledTicketLeavesTheQueue()
        {
            using (var api = Start())
            {
                var r1 = Print(api, 1, 1);
                var r2 = Print(api, 1, 1);
                var vip = Print(api, 1, 2);
                // XMLField holds the macro's call rules as raw XML text.
                Assert.Contains("FIFO", api.Get<qmMacro>("GetMacro?MacroID=1").XMLField);
                // A segment's waiting tickets are listed in print order.
                Assert.Equal(new[] { r1.TicketID, r2.TicketID }, Ids(api.Get<List<qmTicket>>("GetListTicket?ServiceID=1&SegmentID=1")));
                // FIFO serves the segment of higher priority first, then by print time.
                Assert.Equal(new[] { vip.TicketID, r1.TicketID, r2.TicketID }, Ids(api.Get<List<qmTicket>>("ServiceMacroNextTicket?TerminalID=1&MacroID=")));
                // CallNext takes the head of that order and records the calling terminal on the
                // ticket.
                var called = CallNext(api, 1);
                Assert.Equal(vip.TicketID, called.TicketID);
                Assert.Equal(1, called.CalledTerminalID);
                // Once called, the VIP ticket no longer counts as waiting in segment 2.
                Assert.Empty(api.Get<List<qmTicket>>("GetListTicket?ServiceID=1&SegmentID=2"));
                // Terminal 2 uses the same macro 1, so it continues with the same queue.
                Assert.Equal(r1.TicketID, CallNext(api, 2).TicketID);
                Assert.Equal(r2.TicketID, CallNext(api, 1).TicketID);
                // With the queue empty, an empty ticket with ID 0 comes back.
                Assert.Equal(0, CallNext(api, 1).TicketID);
            }
        }

        [Fact]
        public void AdvanceMacroServesEachSegmentByItsQuota()
        {
            using (var api = Start())
            {
                // Three segment-1 tickets, then two segment-3 tickets. Macro 2 takes two from
                // segment 1, then one from segment 3.
                var r = new[] { Print(api, 1, 1), Print(api, 1, 1), Print(api, 1, 1) };
                var c = new[] { Print(api, 2, 3), Print(api, 2, 3) };
                // The order follows the quotas round by round: r0 and r1 for segment 1, c0 for
                // segment 3, then r2 and c1 in the next round.
                Assert.Equal(new[] { r[0].TicketID, r[1].TicketID, c[0].TicketID, r[2].TicketID, c[1].TicketID },
                             Ids(api.Get<List<qmTicket>>("ServiceMacroNextTicket?TerminalID=3&MacroID=")));
                // Two segment-1 calls at this desk use up its quota, so segment 3 comes next.
                Assert.True(api.Put<bool>($"ManualCall?TicketID={r[0].TicketID}&TerminalID=3&LoginUserID=1"));
                Assert.True(api.Put<bool>($"ManualCall?TicketID={r[1].TicketID}&TerminalID=3&LoginUserID=1"));
                // With segment 1's quota used up, c0 is called ahead of the older r2.
                Assert.Equal(c[0].TicketID, CallNext(api, 3).TicketID);
            }
        }

        [Fact]
        public void MacroListsEachWaitingTicketOnceAndEndsWithEveryLine()
        {
            using (var api = Start())
            {
                // Macro 3 names segment 1 in both a FIFO line and an Advance line; r0 and r1 must
                // still appear only once each.
                api.Sql(@"INSERT INTO qmMacro (MacroID, MacroName, XMLField) VALUES (3, 'Mixed', '<macro><line type=""FIFO""><fifo><service>1</service><segment>1</segment></fifo></line><line type=""Advance""><ad><service>1</service><segment>1</segment><count>1</count></ad></line><line type=""Advance""><ad><service>2</service><segment>3</segment><count>1</count></ad></line></macro>');
                          INSERT INTO qmTerminal (TerminalID, BranchID, TerminalName, MacroID) VALUES (4, 1, 'Desk 4', 3)");
                var r = new[] { Print(api, 1, 1), Print(api, 1, 1) };
                var c = Print(api, 2, 3);
                // The request runs on a worker task, so a listing that does not return fails after
                // 30 seconds instead of blocking the run.
                var order = Task.Run(() => api.Get<List<qmTicket>>("ServiceMacroNextTicket?TerminalID=4&MacroID="));
                Assert.True(order.Wait(TimeSpan.FromSeconds(30)), "no call order within 30 s");
                // The FIFO line yields the two segment-1 tickets. The Advance lines then add only
                // segment 3's ticket, because segment 1's tickets are already listed.
                Assert.Equal(new[] { r[0].TicketID, r[1].TicketID, c.TicketID }, Ids(order.Result));
            }
        }

        [Fact]
        public void DataServiceCallTakesTheFirstMacroLineThatYieldsATicket()
        {
            using (var api = Start())
            {
                // Transfers for desk 2, a deleted appointment, appointment 1, an empty FIFO, then Advance.
                api.Sql(@"INSERT INTO qmMacro (MacroID, MacroName, XMLField) VALUES (4, 'Walk', '<macro><line type=""TT""><argument>2</argument></line><line type=""APPOINTMENT""><argument>7</argument></line><line type=""APPOINTMENT""><argument>1</argument></line><line type=""FIFO""><fifo><service>1</service><segment>2</segment></fifo></line><line type=""Advance""><ad><service>1</service><segment>1</segment><count>1</count></ad><ad><service>2</service><segment>3</segment><count>1</count></ad></line></macro>');
                          INSERT INTO qmTerminal (TerminalID, BranchID, TerminalName, MacroID) VALUES (4, 1, 'Desk 4', 4);
                          INSERT INTO qmTransfer (TicketID, TerminalID, TransferTerminalID) VALUES (99, 1, 2);
                          INSERT INTO qmTicket (TicketID, BranchID, ServiceID, SegmentID, TicketPrefix, TicketNumber, PrintTime, CallingTime, CalledTerminalID, AppointmentID, IsPrinted) VALUES
                          (1, 1, 2, 3, 'C', 1, @p0, NULL, NULL, 1, 1), (2, 1, 1, 1, NULL, 1, @p1, @p1, 1, NULL, NULL),
                          (3, 1, 1, 1, 'R', 2, @p0, NULL, NULL, NULL, NULL), (4, 1, 2, 3, 'C', 2, @p1, NULL, NULL, NULL, NULL)",
                        DateTime.Now.AddSeconds(-10), DateTime.Now.AddMinutes(-5));
                // Used directly without HTTP; it reads the database that DataDirectory points to,
                // which TestApi set above.
                var service = new QMagicDataService();
                // The TT line finds the transfer to terminal 2, but its ticket 99 does not exist,
                // so the search moves on. Appointment 7 has no tickets, so appointment 1 yields
                // ticket 1.
                Assert.Equal(1, service.CallNextTicket(4, 1).TicketID);
                // The transfer for the missing ticket is still marked called by that first search.
                Assert.Equal("True", api.Scalar("SELECT TransferCalled FROM qmTransfer"));
                // The last two calls (ticket 2 by its number range, ticket 1) use up both quotas,
                // so the oldest waiting ticket of any pair comes next.
                Assert.Equal(4, service.CallNextTicket(4, 1).TicketID);
            }
        }

        [Fact]
        public void DataServiceCallClosesTheTransferredTicketItServed()
        {
            using (var api = Start())
            {
                // Ticket 1 has already ended. Ticket 2 was called at terminal 2 and transferred to
                // terminal 1, which macro 1's TT line (argument 0) picks up.
                api.Sql(@"INSERT INTO qmTicket (TicketID, BranchID, ServiceID, SegmentID, TicketPrefix, TicketNumber, PrintTime, CallingTime, CalledTerminalID, EndTime) VALUES
                          (1, 1, 1, 1, 'R', 1, @p0, @p0, 1, @p0), (2, 1, 1, 1, 'R', 2, @p0, @p0, 2, NULL);
                          INSERT INTO qmTransfer (TicketID, TerminalID, TransferTerminalID) VALUES (2, 2, 1)", DateTime.Now.AddMinutes(-5));
                var culture = Thread.CurrentThread.CurrentCulture;
                // en-US is set only around the first call and restored in finally, even if the
                // assertion fails, so later code runs under the earlier culture.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
                try
                {
                    Assert.Equal(2, new QMagicDataService().CallNextTicket(1, 1).TicketID);
                }
                finally
                {
                    Thread.CurrentThread.CurrentCulture = culture;
                }
                // With nothing left, the data service returns a ticket numbered 9999, unlike the
                // API's empty ticket with ID 0.
                Assert.Equal(9999, new QMagicDataService().CallNextTicket(1, 1).TicketNumber);
                // Serving the transferred ticket is expected to fill its EndTime.
                Assert.NotEqual("", api.Scalar("SELECT EndTime FROM qmTicket WHERE TicketID = 2"));
            }
        }

        [Fact]
        public void ManualCallStampsTheChosenTicket()
        {
            using (var api = Start())
            {
                Print(api, 1, 1);
                var chosen = Print(api, 1, 1);
                // A manual call at terminal 2 takes the second ticket out of print order.
                Assert.True(api.Put<bool>($"ManualCall?TicketID={chosen.TicketID}&TerminalID=2&LoginUserID=1"));
                var ticket = api.Get<qmTicket>($"GetTicket?TicketID={chosen.TicketID}");
                Assert.Equal(2, ticket.CalledTerminalID);
                Assert.NotNull(ticket.CallingTime);
                // The called ticket leaves the waiting list, so only the first one remains.
                Assert.Single(api.Get<List<qmTicket>>("GetListTicket?ServiceID=1&SegmentID=1"));
            }
        }

        [Fact]
        public void ParkedTicketIsListedUntilCalledBack()
        {
            using (var api = Start())
            {
                var ticket = Print(api, 1, 1);
                // Parking applies to a called ticket, so the ticket is first called manually at
                // terminal 1.
                api.Put<bool>($"ManualCall?TicketID={ticket.TicketID}&TerminalID=1&LoginUserID=1");
                Assert.True(api.Post<bool>($"ParkTicket?TicketID={ticket.TicketID}&TerminalID=1"));
                Assert.Equal(new[] { ticket.TicketID }, Ids(api.Get<List<qmTicket>>("MyParkedTickets?TerminalID=1")));
                // Parked tickets are listed only for the terminal that parked them.
                Assert.Equal(new[] { ticket.TicketID }, Ids(api.Get<List<qmTicket>>("GetParkedTicketList?TerminalID=1")));
                Assert.Empty(api.Get<List<qmTicket>>("GetParkedTicketList?TerminalID=2"));
                Assert.True(api.Put<bool>($"CallFromPark?TicketID={ticket.TicketID}&TerminalID=1"));
                Assert.Empty(api.Get<List<qmTicket>>("GetParkedTicketList?TerminalID=1"));
                // A second recall answers false because the ticket is no longer parked.
                Assert.False(api.Put<bool>($"CallFromPark?TicketID={ticket.TicketID}&TerminalID=1"));
                // Parked, recalled, then parked again: the last park still lists it.
                api.Sql("INSERT INTO qmTicketHistory (TicketID, TerminalID, TakedAction, ActionTime) VALUES (@p0, 2, 'Park', @p1), (@p0, 2, 'Called From Park', @p2), (@p0, 2, 'Park', @p3)",
                        ticket.TicketID, DateTime.Now.AddSeconds(-30), DateTime.Now.AddSeconds(-20), DateTime.Now.AddSeconds(-10));
                // The history rows are 30, 20 and 10 seconds old, so the latest action by time is
                // the second Park.
                Assert.Equal(new[] { ticket.TicketID }, Ids(api.Get<List<qmTicket>>("MyParkedTickets?TerminalID=2")));
            }
        }

        [Fact]
        public void TicketTransferredToATerminalIsCalledThereBeforeTheQueue()
        {
            using (var api = Start())
            {
                var waiting = Print(api, 1, 1);
                var moved = Print(api, 1, 2);
                // Terminal 2 calls the VIP ticket first, because segment 2 has the higher
                // priority, and the retail ticket keeps waiting.
                Assert.Equal(moved.TicketID, CallNext(api, 2).TicketID);
                // The row with IsTerminal set makes terminal 2 the only terminal target of rule
                // group 1.
                Assert.Equal(new[] { 2 }, api.Get<List<qmTerminal>>("GetTerminalTransferList?TransferRuleGroupID=1").Select(t => t.TerminalID));
                // Transferring from terminal 2 to terminal 1 ends the ticket's visit at terminal
                // 2, as the EndTime check shows.
                Assert.True(api.Post<bool>($"TransferToTerminal?TicketID={moved.TicketID}&TerminalID=2&TransferTerminalID=1"));
                Assert.NotNull(api.Get<qmTicket>($"GetTicket?TicketID={moved.TicketID}").EndTime);
                // Macro 1's TT line gives terminal 1 the transferred ticket ahead of the older
                // waiting one, and marks the transfer row as called.
                Assert.Equal(moved.TicketID, CallNext(api, 1).TicketID);
                Assert.Equal("True", api.Scalar("SELECT TransferCalled FROM qmTransfer WHERE TicketID = @p0", moved.TicketID));
                Assert.Equal(waiting.TicketID, CallNext(api, 1).TicketID);
            }
        }

        [Fact]
        public void TicketTransferredToAServiceIsCalledThereBeforeTheQueue()
        {
            using (var api = Start())
            {
                var moved = Print(api, 1, 2);
                // Terminal 2 serves the VIP ticket first, before the retail ticket is even
                // printed.
                Assert.Equal(moved.TicketID, CallNext(api, 2).TicketID);
                var waiting = Print(api, 1, 1);
                // The row with IsTerminal 0 makes segment 1 the only service target of rule group
                // 1.
                Assert.Equal(new[] { 1 }, api.Get<List<qmSegment>>("GetServiceTransferList?TransferRuleGroupID=1").Select(s => s.SegmentID));
                // An earlier transfer to a terminal, already called, does not hold the service transfer back.
                Assert.True(api.Post<bool>($"TransferToTerminal?TicketID={moved.TicketID}&TerminalID=2&TransferTerminalID=1"));
                // Terminal 1 takes it from the terminal transfer, which marks that transfer as
                // called.
                Assert.Equal(moved.TicketID, CallNext(api, 1).TicketID);
                Assert.True(api.Post<bool>($"TransferToService?TicketID={moved.TicketID}&TerminalID=1&SegmentID=1"));
                // Macro 1's ST line on terminal 2 takes the ticket transferred to segment 1 ahead
                // of the retail ticket waiting there.
                Assert.Equal(moved.TicketID, CallNext(api, 2).TicketID);
                // The service transfer row records terminal 2 as the one that called it.
                Assert.Equal("2", api.Scalar("SELECT CalledTerminalID FROM qmTransferService WHERE TicketID = @p0 AND TransferCalled = 1", moved.TicketID));
                Assert.Equal(waiting.TicketID, CallNext(api, 2).TicketID);
            }
        }

        [Fact]
        public void NoShowEndsTheTicket()
        {
            using (var api = Start())
            {
                var ticket = Print(api, 1, 1);
                // A no-show is flagged and given an EndTime, so it is closed rather than left
                // waiting.
                Assert.True(api.Put<bool>($"TicketNoShow?TicketID={ticket.TicketID}"));
                var stored = api.Get<qmTicket>($"GetTicket?TicketID={ticket.TicketID}");
                Assert.True(stored.NoShow);
                Assert.NotNull(stored.EndTime);
            }
        }

        [Fact]
        public void ResetCancelsTheServicesWaitingTicketsAndStoresItsAverageWait()
        {
            using (var api = Start())
            {
                // This ticket was printed 10 minutes ago and called 6 minutes ago, so it waited 4
                // minutes. It is the only called ticket of service 1.
                api.Sql("INSERT INTO qmTicket (BranchID, ServiceID, SegmentID, TicketPrefix, TicketNumber, PrintTime, CallingTime, CalledTerminalID) VALUES (1, 1, 1, 'R', 1, @p0, @p1, 1)",
                        DateTime.Now.AddMinutes(-10), DateTime.Now.AddMinutes(-6));
                var waiting = Print(api, 1, 1);
                var other = Print(api, 2, 3);
                Assert.True(api.Put<bool>("ResetTickets?TicketID=1"));
                // Only service 1's waiting ticket gets the cancel note; the service 2 ticket is
                // left untouched.
                Assert.Equal("CANCELLED BY SYSTEM", api.Get<qmTicket>($"GetTicket?TicketID={waiting.TicketID}").TicketNote);
                Assert.Null(api.Get<qmTicket>($"GetTicket?TicketID={other.TicketID}").TicketNote);
                // AvgWaitingTime is stored as text; its first eight characters hold the 4-minute
                // average as hh:mm:ss.
                Assert.Equal("00:04:00", api.Scalar("SELECT substr(AvgWaitingTime, 1, 8) FROM qmService WHERE ServiceID = 1"));
            }
        }

        [Fact]
        public void WaitingTimesAreAveragedOnTheSegment()
        {
            using (var api = Start())
            {
                // Waits of 2 and 6 minutes average to 4. The uncalled third ticket is skipped;
                // counting it as zero would give 8 divided by 3.
                api.Sql(@"INSERT INTO qmTicket (BranchID, ServiceID, SegmentID, TicketPrefix, TicketNumber, PrintTime, CallingTime) VALUES
                          (1, 1, 1, 'R', 1, '2026-01-05 10:00:00', '2026-01-05 10:02:00'), (1, 1, 1, 'R', 2, '2026-01-05 10:00:00', '2026-01-05 10:06:00'), (1, 1, 1, 'R', 3, '2026-01-05 10:00:00', NULL)");
                // The average is both returned and written to the segment row.
                Assert.Equal(TimeSpan.FromMinutes(4), api.Get<TimeSpan>("CalculateWaitingTimes?SegmentID=1"));
                Assert.Equal("00:04:00", api.Scalar("SELECT substr(AvgWaitingTime, 1, 8) FROM qmSegment WHERE SegmentID = 1"));
            }
        }

        [Fact]
        public void TerminalHistoryShowsItsLatestCallsFirst()
        {
            using (var api = Start())
            {
                for (int i = 1; i <= 12; i++)
                {
                    // Ticket i is called i minutes after one hour ago, so ticket 12 is the latest
                    // call and ticket 1 the earliest.
                    api.Sql("INSERT INTO qmTicket (TicketID, BranchID, ServiceID, SegmentID, TicketPrefix, TicketNumber, PrintTime, CallingTime, CalledTerminalID) VALUES (@p0, 1, 1, 1, 'R', @p0, @p1, @p2, 1)",
                            i, DateTime.Now.AddHours(-2), DateTime.Now.AddHours(-1).AddMinutes(i));
                }
                // Only the ten latest calls come back, newest first: tickets 12 down to 3.
                Assert.Equal(Enumerable.Range(3, 10).Reverse().ToArray(), Ids(api.Get<List<qmTicket>>("GetLastTenTicketFromTerminal?TerminalID=1")));
                Assert.Equal(12, api.Get<qmTicket>("GetLastCalledTicketByTerminal?TerminalID=1").TicketID);
                // A terminal with no calls gives an empty ticket with ID 0.
                Assert.Equal(0, api.Get<qmTicket>("GetLastCalledTicketByTerminal?TerminalID=2").TicketID);
                // The history list has no cap of ten; all twelve calls come back, newest first.
                Assert.Equal(Enumerable.Range(1, 12).Reverse().ToArray(), Ids(api.Get<List<qmTicket>>("GetMyHistoryList?TerminalID=1")));
                Assert.Equal(5, api.Get<qmTicket>("GetTicket?TicketID=5").TicketNumber);
            }
        }

        [Fact]
        public void NumberingStartsEachDayForDayServicesAndRunsOnFor24Hours()
        {
            using (var api = Start())
            {
                // Yesterday's tickets: 41 in segment 1 and 1 in segment 3.
                api.Sql("INSERT INTO qmTicket (BranchID, ServiceID, SegmentID, TicketPrefix, TicketNumber, PrintTime) VALUES (1, 1, 1, 'R', 41, @p0), (1, 2, 3, 'C', 1, @p0)", DateTime.Now.AddDays(-1));
                // The day service ignores yesterday's 41 and restarts at segment 1's start number.
                Assert.Equal(1, Print(api, 1, 1).TicketNumber);
                Assert.Equal(2, Print(api, 1, 1).TicketNumber);
                // The 24-hour segment runs 1 to 3, then wraps to its start.
                Assert.Equal(new int?[] { 2, 3, 1 }, new[] { Print(api, 2, 3), Print(api, 2, 3), Print(api, 2, 3) }.Select(t => t.TicketNumber));
            }
        }

        [Fact]
        public void PassedResetTimeStartsNumberingOver()
        {
            using (var api = Start())
            {
                // ResetTime 00:00:02 falls between the earlier ticket at 00:00:01 today and the
                // current time, so the earlier 41 no longer counts.
                api.Sql("UPDATE qmService SET ResetTime = '00:00:02' WHERE ServiceID = 1");
                api.Sql("INSERT INTO qmTicket (BranchID, ServiceID, SegmentID, TicketPrefix, TicketNumber, PrintTime) VALUES (1, 1, 1, 'R', 41, @p0)", DateTime.Today.AddSeconds(1));
                Assert.Equal(1, Print(api, 1, 1).TicketNumber);
                Assert.Equal(2, Print(api, 1, 1).TicketNumber);
            }
        }

        [Fact]
        public void PauseAndClosedHoursGiveAnUnstoredPlaceholder()
        {
            using (var api = Start())
            {
                // This UPDATE has no WHERE and pauses both services for the whole day, yet the
                // 24-hour service 2 keeps printing.
                api.Sql("UPDATE qmService SET PauseStart = '00:00:00', PauseEnd = '23:59:59'");
                Assert.Equal("PAUSE", Print(api, 1, 1).TicketPrefix);
                Assert.Equal("PAUSE", api.Post<qmTicket>("PrintMobileTicket?ServiceID=1&SegmentID=1&BranchID=1&CustomerID=1&ATRID=").TicketPrefix);
                Assert.Equal("C", Print(api, 2, 3).TicketPrefix);
                // A work window of a single second at 23:59:59 leaves the day service closed at
                // almost any time the test runs.
                api.Sql("UPDATE qmService SET PauseStart = NULL, PauseEnd = NULL, WorkTimeStart = '23:59:59', WorkTimeFinish = '23:59:59'");
                var closed = Print(api, 1, 1);
                Assert.Equal("PAUSE", closed.TicketPrefix);
                // The closed placeholder carries the number 0.
                Assert.Equal(0, closed.TicketNumber);
                // Placeholders are never stored, so the only row is the ticket that service 2
                // printed.
                Assert.Equal("1", api.Scalar("SELECT COUNT(*) FROM qmTicket"));
            }
        }
    }
}
