/*
 * Issues queue tickets, reads service, segment and macro settings, and records what happens to
 * tickets, opening a new Entity Framework context in each call. PrintNextTicket picks the next
 * number for a service, segment and branch under a static lock and stores the ticket.
 * PrintMobileTicket builds on it, and PrintDedicatedTicket stores a number chosen by the caller.
 * The read methods return new objects with copied fields rather than the tracked entities. The
 * transfer methods read the ticket's CallingTime, so the ticket must have been called before they
 * run.
 */
using Dorrabex.QMagic.WebApi.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace Dorrabex.QMagic.WebApi.Helpers
{
    public partial class QMagicDataService : IQMagicDataService
    {
        /// <summary>
        /// Static, so one lock object is shared by every instance in the process; PrintNextTicket
        /// takes it around both its read and its insert.
        /// </summary>
        private static readonly object TicketNumbering = new object();

        /// <summary>
        /// Returns the first IPv4 address in the DNS entry for this host's own name, in the order
        /// the resolver lists them; IPv6 entries are skipped.
        /// </summary>
        public static string GetLocalIPAddress()
        {
            var host = Dns.GetHostEntry(Dns.GetHostName());
            foreach (var ip in host.AddressList)
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    return ip.ToString();
                }
            }
            // Reached only when the host entry lists no IPv4 address at all.
            throw new Exception("Fatal Error : Local IP Address Not Found!");
        }

        /// <summary>
        /// Returns true when this machine counts as the HQ host according to the HQIP setting in
        /// the configuration row with ConfigID 1.
        /// </summary>
        public bool WhoAmI()
        {
            QMagicEntities Db = new QMagicEntities();

            qmConfig Config = Db.qmConfig.Where(x => x.ConfigID == 1).SingleOrDefault();
            // The context is disposed right after the single read, so only the loaded Config
            // values are used below.
            Db.Dispose();
            string LocalIP = GetLocalIPAddress();
            // Matches on an exact IP, on an empty HQIP (any host then qualifies), or on HQIP
            // containing the local address as a substring, so one setting can hold several
            // addresses.
            if (LocalIP == Config.HQIP || Config.HQIP == "" || Config.HQIP.Contains(LocalIP))
            {
                return true;
            }


            return false;
        }
        /// <summary>
        /// Stores one chat message stamped with the server's local time and returns the same
        /// object, which holds any store-generated key once SaveChanges has run.
        /// </summary>
        public qmChat SaveConversation(int SenderUserID, int SenderTerminalID, int ReceiverUserID, int ReceiverTerminalID, string Message)
        {
            using (var db = new QMagicEntities())
            {
                qmChat chat = new qmChat { ReceiverTerminalID = ReceiverTerminalID, Message = Message, ReceiverUserID = ReceiverUserID, SenderTerminalID = SenderTerminalID, SenderUserID = SenderUserID, SendDate = DateTime.Now };
                db.Entry(chat).State = System.Data.Entity.EntityState.Added;
                db.SaveChanges();
                return chat;
            }
        }
        /// <summary>
        /// The ticket is already saved by PrintNextTicket. This second save attaches it to a new
        /// context as Modified to store CustomerID again. A PAUSE placeholder has no stored row,
        /// so it is returned unsaved.
        /// </summary>
        public qmTicket PrintMobileTicket(int ServiceID, int SegmentID, int BranchID, int CustomerID, int? ATRID)
        {
            using (var db = new QMagicEntities())
            {
                // The customer ID is passed here as well, so the ticket is first inserted with it
                // already set.
                qmTicket newTicket = PrintNextTicket(ServiceID, SegmentID, BranchID, ATRID, CustomerID);
                newTicket.CustomerID = CustomerID;
                // PrintNextTicket returns a "PAUSE" ticket outside working hours and never inserts
                // it, so marking it Modified would update a row that does not exist.
                if (newTicket.TicketPrefix != "PAUSE")
                {
                    db.Entry(newTicket).State = System.Data.Entity.EntityState.Modified;
                    db.SaveChanges();
                }
                return newTicket;
            }
        }

        /// <summary>
        /// Stores a ticket with the prefix and number given by the caller. It runs without the
        /// numbering lock and does not look at earlier tickets, so ranges and duplicates are not
        /// checked here.
        /// </summary>
        public qmTicket PrintDedicatedTicket(int ServiceID, int SegmentID, int BranchID, int? ATRID, int? CustomerID, string Prefix, int Number)
        {
            qmTicket newTicket = new qmTicket();
            using (var db = new QMagicEntities())
            {
                newTicket.BranchID = BranchID;
                newTicket.IsPrinted = true;
                newTicket.PrintTime = DateTime.Now;
                newTicket.SegmentID = SegmentID;
                newTicket.ServiceID = ServiceID;
                newTicket.TicketNumber = Number;
                // A null prefix is stored as a single space.
                newTicket.TicketPrefix = Prefix == null ? " " : Prefix;
                newTicket.NoShow = false;
                newTicket.AutoTransferRuleID = ATRID;
                newTicket.CustomerID = CustomerID;
                db.qmTicket.Add(newTicket);
                db.SaveChanges();
            }

            return newTicket;
        }
        /// <summary>
        /// Issues and stores the next ticket number for a service, segment and branch. Numbering is
        /// read in one context and the insert happens in a second one, under a lock so that two
        /// concurrent callers cannot read the same last ticket.
        /// </summary>
        public qmTicket PrintNextTicket(int ServiceID, int SegmentID, int BranchID, int? ATRID, int? CustomerID)
        {
            qmTicket newTicket = new qmTicket();
            newTicket.IsPrinted = true;
            // Set before the lock; every path below leaves CustomerID as given, including the
            // PAUSE placeholder.
            newTicket.CustomerID = CustomerID;
            lock (TicketNumbering)
            {
                using (var db = new QMagicEntities())
                {
                    // Find returns null for an unknown ID, and the properties read below need
                    // service, segment and branch to be present.
                    var service = db.qmService.Find(ServiceID);
                    var segment = db.qmSegment.Find(SegmentID);
                    var branch = db.qmBranch.Find(BranchID);
                    TimeSpan nowTime;
                    // Builds the current time to whole seconds, e.g. 9, 5 and 7 give the text
                    // "9:5:7", which parses as 09:05:07 and is compared with the service's
                    // TimeSpan settings.
                    TimeSpan.TryParse(DateTime.Now.Hour + ":" + DateTime.Now.Minute + ":" + DateTime.Now.Second, out nowTime);
                    // With && binding tighter than ||, the service is closed when now is strictly
                    // inside the pause window, before WorkTimeStart or after WorkTimeFinish, and
                    // Is24Hours overrides all three. Example: a pause of 12:00 to 13:00 makes
                    // 12:30 closed, while exactly 12:00 is still open.
                    if ((nowTime > service.PauseStart && nowTime < service.PauseEnd || nowTime < service.WorkTimeStart || nowTime > service.WorkTimeFinish) && !service.Is24Hours)
                    {
                        // The placeholder gets branch 1 and number 0 whatever BranchID was passed,
                        // and its SegmentID is never set.
                        newTicket.BranchID = 1;
                        newTicket.ServiceID = service.ServiceID;
                        newTicket.TicketNumber = 0;
                        newTicket.TicketPrefix = "PAUSE";
                        newTicket.PrintTime = DateTime.Now;
                    }
                    else
                    {
                        qmTicket lastTicket;
                        if (!service.Is24Hours)
                        {
                            // Latest ticket printed today for the same service, branch and
                            // segment, with the highest TicketID taken as the latest.
                            lastTicket = db.qmTicket.Where(x => x.ServiceID == service.ServiceID && x.BranchID == branch.BranchID && x.SegmentID == segment.SegmentID && x.PrintTime.Year == DateTime.Now.Year && x.PrintTime.Month == DateTime.Now.Month && x.PrintTime.Day == DateTime.Now.Day).OrderByDescending(y => y.TicketID).FirstOrDefault();
                        }
                        else
                        {
                            // A 24-hour service ignores the date, so numbering carries on across
                            // midnight.
                            lastTicket = db.qmTicket.Where(x => x.ServiceID == service.ServiceID && x.BranchID == branch.BranchID && x.SegmentID == segment.SegmentID).OrderByDescending(y => y.TicketID).FirstOrDefault();
                        }
                        if (lastTicket != null)
                        {
                            if (!service.Is24Hours) {
                                // Branch and service set here are overwritten by the arguments
                                // before the insert below.
                                newTicket.BranchID = lastTicket.BranchID;
                                newTicket.ServiceID = service.ServiceID;
                                TimeSpan currentPrintTime;
                                TimeSpan.TryParse(lastTicket.PrintTime.Hour + ":" + lastTicket.PrintTime.Minute + ":" + lastTicket.PrintTime.Second, out currentPrintTime);
                                // Numbering restarts when now is past a reset time and the last
                                // ticket was printed before it. Example: ResetTime 14:00, last
                                // ticket at 13:50, now 14:05 gives TicketStartNumber; a later
                                // ticket at 14:10 sees 14:05 as the last print time and goes on
                                // counting.
                                if (nowTime > service.ResetTime && currentPrintTime < service.ResetTime || nowTime > service.Reset2Time && currentPrintTime < service.Reset2Time)
                                    newTicket.TicketNumber = segment.TicketStartNumber;
                                else if (lastTicket.TicketNumber >= segment.TicketFinishNumber)
                                    newTicket.TicketNumber = segment.TicketStartNumber;
                                else
                                    newTicket.TicketNumber = lastTicket.TicketNumber + 1;
                            }
                            else
                            {
                                // Wraps at the segment's finish number. Example: start 100, finish
                                // 199, last 199 gives 100; last 150 gives 151.
                                if (lastTicket.TicketNumber >= segment.TicketFinishNumber)
                                    newTicket.TicketNumber = segment.TicketStartNumber;
                                else
                                    newTicket.TicketNumber = lastTicket.TicketNumber + 1;

                            }
                            // Keeps the previous ticket's prefix so the sequence stays under one
                            // prefix, falling back to the service prefix. This branch does not
                            // look at the segment prefix.
                            if (lastTicket.TicketPrefix != null)
                            {
                                newTicket.TicketPrefix = lastTicket.TicketPrefix;
                            }
                            else
                            {
                                newTicket.TicketPrefix = service.ServicePrefix;
                            }
                            newTicket.PrintTime = DateTime.Now;

                        }
                        else
                        {
                            // First ticket of the day (or ever, for 24-hour services) in this
                            // segment starts at TicketStartNumber, with the segment prefix
                            // preferred over the service prefix.
                            newTicket.BranchID = BranchID;
                            newTicket.ServiceID = service.ServiceID;
                            newTicket.SegmentID = segment.SegmentID;
                            newTicket.TicketNumber = segment.TicketStartNumber;
                            if (segment.SegmentPrefix != null)
                            {
                                newTicket.TicketPrefix = segment.SegmentPrefix;
                            }
                            else
                            {
                                newTicket.TicketPrefix = service.ServicePrefix;
                            }
                            newTicket.PrintTime = DateTime.Now;
                        }
                    }
                }

                // The insert uses a second context. The ticket built above was never attached to
                // the first one, so it can be added here as new.
                using (var db = new QMagicEntities())
                {
                    // A PAUSE ticket is returned without being stored, so its TicketID stays at
                    // the default.
                    if (newTicket.TicketPrefix != "PAUSE")
                    {
                        // The caller's IDs and auto-transfer rule are written last, replacing
                        // values copied from the last ticket.
                        newTicket.SegmentID = SegmentID;
                        newTicket.ServiceID = ServiceID;
                        newTicket.BranchID = BranchID;
                        newTicket.AutoTransferRuleID = ATRID;
                        db.qmTicket.Add(newTicket);
                        db.SaveChanges();
                    }
                }
            }
            return newTicket;
        }
        /// <summary>
        /// Returns copies with only the listed fields set; the pause times and Is24Hours are not
        /// copied and keep their default values.
        /// </summary>
        public List<qmService> GetAllServices()
        {
            List<qmService> serviceList = new List<qmService>();
            List<qmService> services;
            using (var db = new QMagicEntities())
            {
                // Turning lazy loading off keeps the query from loading related entities while the
                // results are read.
                db.Configuration.LazyLoadingEnabled = false;
                services = db.qmService.ToList();
            }

            foreach (var item in services)
            {
                serviceList.Add(new qmService() { Repeatable = item.Repeatable, ServiceCode = item.ServiceCode, ServiceID = item.ServiceID, ServiceName = item.ServiceName, ServicePrefix = item.ServicePrefix, ScreenDesignID = item.ScreenDesignID, TicketFinishNumber = item.TicketFinishNumber, TicketStartNumber = item.TicketStartNumber, WorkTimeFinish = item.WorkTimeFinish, WorkTimeStart = item.WorkTimeStart, ResetTime = item.ResetTime, Reset2Time = item.Reset2Time });
            }
            return serviceList;

        }
        public List<qmSegment> GetAllSegments()
        {
            List<qmSegment> segmentList = new List<qmSegment>();
            List<qmSegment> segments;
            using (var db = new QMagicEntities())
            {
                db.Configuration.LazyLoadingEnabled = false;
                segments = db.qmSegment.ToList();
            }

            foreach (var item in segments)
            {
                segmentList.Add(new qmSegment() { SegmentID = item.SegmentID, SegmentName = item.SegmentName, SegmentPrefix = item.SegmentPrefix, SegmentPriority = item.SegmentPriority, TicketFinishNumber = item.TicketFinishNumber, TicketStartNumber = item.TicketStartNumber, ServiceID = item.ServiceID });
            }
            return segmentList;
        }
        /// <summary>
        /// SegmentID must exist, since the fields of the Find result are read without a null check.
        /// </summary>
        public qmSegment GetSegment(int SegmentID)
        {
            using (var db = new QMagicEntities())
            {
                qmSegment result = new qmSegment();

                var seg = db.qmSegment.Find(SegmentID);
                result.SegmentID = seg.SegmentID;
                result.SegmentName = seg.SegmentName;
                result.SegmentPrefix = seg.SegmentPrefix;
                result.SegmentPriority = seg.SegmentPriority;
                result.ServiceID = seg.ServiceID;
                result.TicketFinishNumber = seg.TicketFinishNumber;
                result.TicketStartNumber = seg.TicketStartNumber;
                return result;
            }

        }
        public qmSegment DedicateSegment(string Prefix, int TicketNumber)
        {
            using (var db = new QMagicEntities())
            {
                qmSegment result = new qmSegment();
                // Picks the first segment whose prefix matches and whose start-to-finish range
                // includes the number. The bounds are inclusive. With none, an empty segment is
                // returned.
                var seg = db.qmSegment.Where(x => x.SegmentPrefix == Prefix).Where(x => x.TicketStartNumber <= TicketNumber).Where(x => x.TicketFinishNumber >= TicketNumber).FirstOrDefault();
                if (seg == null) return result;
                result.SegmentID = seg.SegmentID;
                result.SegmentName = seg.SegmentName;
                result.SegmentPrefix = seg.SegmentPrefix;
                result.SegmentPriority = seg.SegmentPriority;
                result.ServiceID = seg.ServiceID;
                result.TicketFinishNumber = seg.TicketFinishNumber;
                result.TicketStartNumber = seg.TicketStartNumber;
                return result;
            }

        }

        /// <summary>
        /// Copies the macro's ID, name and XML into a new object; MacroID must exist.
        /// </summary>
        public qmMacro GetMacro(int MacroID)
        {
            using (var db = new QMagicEntities())
            {
                qmMacro m = new qmMacro();
                var macro = db.qmMacro.Find(MacroID);
                m.MacroID = macro.MacroID;
                m.MacroName = macro.MacroName;
                m.XMLField = macro.XMLField;
                return m;
            }
        }
        /// <summary>
        /// An unknown ID returns the text "Service not found." instead of a name, so callers cannot
        /// tell the two apart by type.
        /// </summary>
        public string GetServiceName(int ServiceID)
        {
            using (var db = new QMagicEntities())
            {
                var s = db.qmService.Find(ServiceID);
                if (s != null)
                {
                    return s.ServiceName;
                }
                return "Service not found.";
            }
        }
        public int GetWaitingQueue(int ServiceID, int SegmentID, int BranchID)
        {
            using (var db = new QMagicEntities())
            {
                var service = db.qmService.Find(ServiceID);
                var segment = db.qmSegment.Find(SegmentID);
                var branch = db.qmBranch.Find(BranchID);
                List<qmTicket> waitingTickets = new List<qmTicket>();

                // Counts today's tickets that have not been called and are not tied to an
                // appointment, matched by the segment prefix.
                if (segment.SegmentPrefix != null)
                {
                    waitingTickets = db.qmTicket.Where(x => x.ServiceID == service.ServiceID).Where(k => k.BranchID == branch.BranchID).Where(z => z.TicketPrefix == segment.SegmentPrefix).Where(t => t.PrintTime.Year == DateTime.Now.Year && t.PrintTime.Month == DateTime.Now.Month && t.PrintTime.Day == DateTime.Now.Day).Where(u => u.CallingTime == null).Where(x => x.AppointmentID == null).OrderByDescending(y => y.TicketID).ToList();
                }
                else
                {
                    // Without a segment prefix, tickets carry the service prefix and are matched by
                    // it together with the segment's number range.
                    waitingTickets = db.qmTicket.Where(x => x.ServiceID == service.ServiceID).Where(k => k.BranchID == branch.BranchID).Where(z => z.TicketPrefix == service.ServicePrefix).Where(k => k.TicketNumber >= segment.TicketStartNumber).Where(t => t.TicketNumber <= segment.TicketFinishNumber).Where(t => t.PrintTime.Year == DateTime.Now.Year && t.PrintTime.Month == DateTime.Now.Month && t.PrintTime.Day == DateTime.Now.Day).Where(u => u.CallingTime == null).Where(x => x.AppointmentID == null).OrderByDescending(y => y.TicketID).ToList();
                }

                // The count is reduced by one, e.g. three waiting tickets give 2 and none gives
                // -1.
                return waitingTickets.Count() - 1;
            }
        }
        /// <summary>
        /// Adds one "Park" history row and returns true only when SaveChanges reports exactly one
        /// changed row; the ticket row itself is not changed.
        /// </summary>
        public bool ParkTicket(int _TicketID, int _TerminalID)
        {
            int result = 0;
            using (var db = new QMagicEntities())
            {

                db.qmTicketHistory.Add(new qmTicketHistory()
                {
                    TicketID = _TicketID,
                    ActionTime = DateTime.Now,
                    TakedAction = "Park",
                    TerminalID = _TerminalID

                });
                result = db.SaveChanges();
            }
            if (result == 1)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Records a transfer to another terminal and then closes the current ticket by setting
        /// EndTime.
        /// </summary>
        public bool TransferToTerminal(int _TicketID, int _TerminalID, int _TransferTerminalID)
        {
            int result = 0;
            using (var db = new QMagicEntities())
            {
                var ticket = db.qmTicket.Find(_TicketID);
                qmTransfer transfer = new qmTransfer();
                transfer.TicketID = ticket.TicketID;
                transfer.TerminalID = _TerminalID;
                transfer.TransferTerminalID = _TransferTerminalID;
                // CallingTime.Value throws if the ticket was never called, and Find returning null
                // for an unknown TicketID also stops the method here.
                transfer.FirstCallTime = ticket.CallingTime.Value.TimeOfDay;
                transfer.TransferTime = DateTime.Now.TimeOfDay;
                db.qmTransfer.Add(transfer);
                db.Entry(transfer).State = System.Data.Entity.EntityState.Added;
                // The returned bool depends only on this first save; the second save, which sets
                // EndTime, does not change it.
                result = db.SaveChanges();
                ticket.EndTime = DateTime.Now;
                db.Entry(ticket).State = System.Data.Entity.EntityState.Modified;
                db.SaveChanges();
            }
            if (result == 1)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Same steps as TransferToTerminal, except that the target is a segment stored in
        /// qmTransferService.
        /// </summary>
        public bool TransferToService(int _TicketID, int _TerminalID, int _SegmentID)
        {
            int result = 0;
            using (var db = new QMagicEntities())
            {
                var ticket = db.qmTicket.Find(_TicketID);
                qmTransferService transfer = new qmTransferService();
                // Requires a called ticket, as CallingTime.Value throws when CallingTime is null.
                transfer.FirstCallTime = ticket.CallingTime.Value.TimeOfDay;
                transfer.TransferSegmentID = _SegmentID;
                transfer.TerminalID = _TerminalID;
                transfer.TicketID = ticket.TicketID;
                transfer.TransferTime = DateTime.Now.TimeOfDay;
                db.qmTransferService.Add(transfer);
                db.Entry(transfer).State = System.Data.Entity.EntityState.Added;
                result = db.SaveChanges();
                ticket.EndTime = DateTime.Now;
                db.Entry(ticket).State = System.Data.Entity.EntityState.Modified;
                db.SaveChanges();
            }
            if (result == 1)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Marks the ticket as a no-show and ends it now; true means SaveChanges reported exactly
        /// one changed row.
        /// </summary>
        public bool TicketNoShow(int _TicketID)
        {
            int result = 0;
            using (var db = new QMagicEntities())
            {
                qmTicket t = db.qmTicket.Find(_TicketID);
                t.NoShow = true;
                t.EndTime = DateTime.Now;
                db.Entry(t).State = System.Data.Entity.EntityState.Modified;
                result = db.SaveChanges();
            }
            if (result == 1)
            {
                return true;
            }
            return false;
        }
    }
}
