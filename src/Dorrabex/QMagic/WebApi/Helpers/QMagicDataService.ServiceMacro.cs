/*
 * Builds the ordered list of tickets a terminal should call next, following the rule lines stored
 * as XML on a macro, and also offers ticket and terminal lookups. ServiceMacroNextTicket reads the
 * macro's lines twice. The first pass gathers one candidate list per rule type. The second pass
 * appends those lists in the order the lines appear, then drops repeated tickets, caps the result
 * and copies each ticket. GetListTicket supplies the waiting tickets of a service/segment pair to
 * the FIFO and Advance rules, and it opens its own context for each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Dorrabex.QMagic.WebApi.Models;
using System.Data.Entity;
using System.Xml.Linq;
using Dorrabex.QMagic.WebApi.XTO;

namespace Dorrabex.QMagic.WebApi.Helpers
{
    public partial class QMagicDataService : IQMagicDataService
    {
        /// <summary>
        /// Returns up to 200 detached ticket copies in call order for TerminalID, or null if any
        /// step throws. When MacroID is null the macro is resolved from the terminal; otherwise the
        /// given macro is used. A MacroID that finds no macro leaves macro null, so reading its XML
        /// throws and the method returns null.
        /// </summary>
        public List<qmTicket> ServiceMacroNextTicket(int TerminalID, int? MacroID)
        {
            var macro = new qmMacro();
            var terminal = new qmTerminal();
            var list = new List<qmTicket>();
            var ttList = new List<qmTicket>();
            var advanceTickets = new List<qmTicket>();
            var appointmentTickets = new List<qmTicket>();
            var stList = new List<qmTicket>();
            var fifoCandidates= new List<qmTicket>();
            var fifoList= new List<qmTicket>();
            int count = 0;
            using (var context = new QMagicEntities())
            {
                // With lazy loading off, navigation properties are not loaded on access, and the
                // copies built at the end carry scalar fields only.
                context.Configuration.LazyLoadingEnabled = false;
                // The reads made through this context share one transaction, which is committed
                // once the list is built. Any exception, including a malformed XML field, a
                // missing attribute or a non-numeric argument, lands in the catch block.
                using(var transaction = context.Database.BeginTransaction())
                {
                    try
                    {
                        if (MacroID == null)
                        {
                            macro = GetMacroByTerminal(TerminalID);
                            terminal = GetTerminal(TerminalID);
                        }
                        else
                        {
                            macro = context.qmMacro.Find(MacroID);
                            terminal = GetTerminal(TerminalID);
                        }
                        // Each line needs a "type" attribute, matched case-sensitively against
                        // "APPOINTMENT", "TT", "ST", "FIFO" and "Advance". A line of any other
                        // type adds nothing.
                        foreach (XElement xElement in XElement.Parse(macro.XMLField).Elements("line"))
                        {

                            if (xElement.Attribute("type").Value == "APPOINTMENT")
                            {
                                // The argument names an appointment; an id with no appointment row
                                // is skipped rather than treated as an error.
                                int appID = Convert.ToInt32(xElement.Element("argument").Value);
                                var app = context.qmAppointment.Find(appID);
                                if (app == null) continue;
                                
                                // The date is compared field by field against the server's local
                                // clock. A ticket printed yesterday at 23:59 therefore does not
                                // match after midnight.
                                var now = DateTime.Now;
                                // Candidates are this branch's printed tickets for the appointment
                                // that are not yet called by any terminal or user. Tickets marked
                                // no-show or carrying the appointment-cancellation note are
                                // excluded.
                                var toCall = context.qmTicket.Where(x => x.AppointmentID == app.AppointmentID && x.BranchID == terminal.BranchID && x.PrintTime.Day ==now.Day && x.PrintTime.Month == now.Month && x.PrintTime.Year==now.Year
                                && x.IsPrinted == true && x.CalledTerminalID == null && x.CalledUserID == null
                                && x.NoShow != true && x.TicketNote != "CANCELLED BY APPOINTMENT SERVICE");
                                if (toCall.Count() > 0)
                                {
                                    appointmentTickets.AddRange(toCall);
                                }
                            }
                            if (xElement.Attribute("type").Value == "TT")
                            {
                                int TTID = Convert.ToInt32(xElement.Element("argument").Value);
                                // An argument of 0 means transfers addressed to this terminal. Any
                                // other value is taken as the id of the terminal whose pending
                                // transfers are read.
                                if (TTID == 0)
                                {
                                    var tRequests = context.qmTransfer.Where(x => x.TransferTerminalID == TerminalID
                                    && x.TransferCalled == null).Take(10);

                                    if (tRequests.Count() > 0)
                                    {
                                        foreach (var item in tRequests)
                                        {
                                            // A transfer row whose ticket is missing or belongs to
                                            // another branch contributes nothing.
                                            var tick = context.qmTicket.Find(item.TicketID);
                                            if (tick != null && tick.BranchID == terminal.BranchID)
                                                ttList.Add(tick);
                                        }

                                    }
                                }
                                else
                                {

                                    var tRequests = context.qmTransfer.Where(x => x.TransferTerminalID == TTID
                                    && x.TransferCalled == null).Take(10);

                                    if (tRequests.Count() > 0)
                                    {
                                        foreach (var item in tRequests)
                                        {
                                            var tick = context.qmTicket.Find(item.TicketID);
                                            if (tick != null && tick.BranchID == terminal.BranchID)
                                                ttList.Add(tick);
                                        }

                                    }
                                }
                            }
                            if (xElement.Attribute("type").Value == "ST")
                            {
                                foreach (XElement item in xElement.Elements("st"))
                                {
                                    int serviceID = Convert.ToInt32(item.Element("service").Value);
                                    int segmentid = Convert.ToInt32(item.Element("segment").Value);
                                    // A transfer counts as pending while TransferCalled is null or
                                    // false. Only the segment is matched, and at most 10 rows are
                                    // read per entry.
                                    var tRequests = context.qmTransferService.Where(x => x.TransferSegmentID == segmentid
                                    && ( x.TransferCalled == null || x.TransferCalled == false )).Take(10);
                                    if (tRequests.Count() > 0)
                                    {
                                        foreach (var transferService in tRequests)
                                        {
                                            var tick = context.qmTicket.Find(transferService.TicketID);
                                            if (tick != null && tick.BranchID == terminal.BranchID)
                                            {
                                                stList.Add(tick);
                                            }
                                        }
                                    }
                                }
                            }

                            if (xElement.Attribute("type").Value == "FIFO")
                            {
                                // fifoCandidates is reset for each FIFO line, but fifoList keeps
                                // growing, so several FIFO lines add up in fifoList.
                                fifoCandidates.Clear();
                                var lineTickets = new List<qmTicket>();
                                var fifoSegments = new List<qmSegment>();
                                foreach (XElement item in xElement.Elements("fifo"))
                                {
                                    int serviceID = Convert.ToInt32(item.Element("service").Value);
                                    int segmentid = Convert.ToInt32(item.Element("segment").Value);
                                    // The segment rows are collected so the tickets can be
                                    // regrouped by segment priority after all entries are read.
                                    fifoSegments.Add(context.qmSegment.Find(segmentid));

                                    // GetListTicket does not filter by branch, so the branch check
                                    // happens in the regrouping below.
                                    var waitingTickets = GetListTicket(serviceID, segmentid);
                                    if (waitingTickets.Count() > 0)
                                    {
                                        lineTickets.AddRange(waitingTickets.OrderBy(x => x.PrintTime));

                                    }
                                }
                                fifoCandidates.AddRange(lineTickets);
                                // Segments are ordered by ascending SegmentPriority, and within
                                // each segment tickets are ordered by PrintTime. For example, with
                                // segment 5 at priority 1 and segment 3 at priority 2, every
                                // segment 5 ticket comes before any segment 3 ticket. A segment
                                // listed twice in one line appends its tickets twice; the final
                                // grouping keeps the first copy.
                                fifoSegments = fifoSegments.OrderBy(x => x.SegmentPriority).ToList();
                                foreach (var segment in fifoSegments)
                                {
                                    var segmentTickets = fifoCandidates.Where(x => x.SegmentID == segment.SegmentID && x.BranchID ==terminal.BranchID).OrderBy(x => x.PrintTime).ToList();
                                    fifoList.AddRange(segmentTickets);
                                }
                            }

                            if (xElement.Attribute("type").Value == "Advance")
                            {
                                var sequence = new List<AdvanceItem>();

                                foreach (XElement item in xElement.Elements("ad"))
                                {
                                    int serviceID = Convert.ToInt32(item.Element("service").Value);
                                    int segmentid = Convert.ToInt32(item.Element("segment").Value);
                                    int callCount = Convert.ToInt32( item.Element("count").Value );

                                    // count accumulates across every Advance line read so far. It
                                    // later limits how many of this terminal's recent calls are
                                    // examined.
                                    count += callCount;

                                    var tempItem = new AdvanceItem()
                                    {
                                        ServiceID = serviceID,
                                        SegmentID = segmentid,
                                        CallCount = callCount
                                    };
                                    sequence.Add(tempItem);

                                }

                                // The most recent calls made from this terminal are matched to
                                // entries, and each match lowers that entry's CallCount by one.
                                var callList = context.qmTicket.Where(x => x.CallingTime != null && x.CalledTerminalID == terminal.TerminalID)
                                                               .OrderByDescending(z => z.TicketID).Take(count).ToList();

                                foreach(var item in callList)
                                {
                                    var tempItem = sequence.FirstOrDefault( x => x.ServiceID == item.ServiceID && x.SegmentID == item.SegmentID);
                                    if( tempItem != null )
                                    {
                                        tempItem.CallCount = (tempItem.CallCount - 1);
                                    }
                                }

                                foreach(var advance in sequence)
                                {
                                    // All waiting tickets of each entry are gathered, limited to
                                    // this terminal's branch. The quotas are applied only in the
                                    // second pass.
                                    var tempTickets = GetListTicket(advance.ServiceID,advance.SegmentID);
                                    foreach (var item in tempTickets)
                                    {
                                        // advanceTickets is one list shared by all Advance lines,
                                        // so a later Advance line in the second pass draws from
                                        // the same pool.
                                        if (item.BranchID == terminal.BranchID)
                                            advanceTickets.Add(item);
                                    }
                                }

                            }




                        }

                        // Nulls would otherwise reach the copy loop below.
                        appointmentTickets.RemoveAll(item => item == null);
                        stList.RemoveAll(item => item == null);
                        ttList.RemoveAll(item => item == null);
                        fifoList.RemoveAll(item => item == null);
                        advanceTickets.RemoveAll(item => item == null);

                        // Second pass: the XML is parsed again so lists are appended in the same
                        // line order as the rules. A type that appears twice appends its whole
                        // list twice; the grouping below then drops repeated tickets.
                        foreach (XElement xElement in XElement.Parse(macro.XMLField).Elements("line"))
                        {

                            // The else-if chain matches exactly one type per line, so each line
                            // appends at most one list.
                            if (xElement.Attribute("type").Value == "APPOINTMENT")
                            {
                                list.AddRange(appointmentTickets);
                            }
                            else if (xElement.Attribute("type").Value == "TT")
                            {
                                list.AddRange(ttList);
                            }
                            else if (xElement.Attribute("type").Value == "ST")
                            {
                                list.AddRange(stList);
                            }
                            else if (xElement.Attribute("type").Value == "FIFO")
                            {
                                list.AddRange(fifoList);
                            }
                            else if (xElement.Attribute("type").Value == "Advance")
                            {
                                // i counts entries processed over all rounds of this line, which
                                // makes the first round the only one that deducts recent calls.
                                int i = 0;
                                int emptyRounds = 0;
                                // Each round takes up to the remaining quota per service/segment
                                // entry and removes those tickets from advanceTickets. The rounds
                                // continue until advanceTickets is empty, which interleaves the
                                // entries in weighted turns, or until a round at full quota takes
                                // nothing: the tickets left then belong to another line or to an
                                // entry with no quota.
                                while (advanceTickets.Count > 0)
                                {
                                    // left records the pool size at the start of the round so the
                                    // check after the round can tell whether anything was taken.
                                    int left = advanceTickets.Count;
                                    foreach (XElement item in xElement.Elements("ad"))
                                    {
                                        int serviceID = Convert.ToInt32(item.Element("service").Value);
                                        int segmentid = Convert.ToInt32(item.Element("segment").Value);
                                        int callCount = Convert.ToInt32(item.Element("count").Value);

                                        // i grows with every entry processed across rounds, so
                                        // after the first round the recent-call deduction is
                                        // skipped and the full quota from the XML applies.
                                        if (i < xElement.Elements("ad").Count())
                                        {

                                            // Only the first round reads recent calls, ordered by
                                            // CallingTime and limited to count. For each recent
                                            // call matching this entry's service and segment, the
                                            // quota drops by one.
                                            var callList = context.qmTicket.Where(x => x.CallingTime != null && x.CalledTerminalID == terminal.TerminalID)
                                                               .OrderByDescending(z => z.CallingTime).Take(count).ToList();
                                            
                                            foreach (var tick in callList)
                                            {
                                                if (tick.ServiceID == serviceID && tick.SegmentID == segmentid)
                                                {
                                                    callCount--;
                                                }  
                                            }
                                        }


                                        // Take with a quota of zero or below returns nothing, so
                                        // an entry whose recent calls exceed its count gives no
                                        // tickets this round. Example: entry A has count 2 and
                                        // entry B count 1, with 5 A and 2 B tickets waiting, and
                                        // one recent A call. Round one takes 1 A and 1 B, round
                                        // two takes 2 A and 1 B, round three takes 2 A, and the
                                        // pool is then empty.
                                        var tempList = advanceTickets.Where(x => x.ServiceID == serviceID && x.SegmentID == segmentid).Take(callCount).ToList();
                                        foreach (var listitem in tempList)
                                        {
                                            advanceTickets.Remove(listitem);
                                        }

                                        list.AddRange(tempList);

                                        i++;
                                    }
                                    // emptyRounds is never reset, so the second round overall that
                                    // removes nothing ends the loop. If the first, deducted round
                                    // takes nothing, one more round at full quota is still tried.
                                    // Tickets left in the pool are not added.
                                    if (advanceTickets.Count == left && ++emptyRounds > 1)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                        // The commit happens before the list is trimmed and copied. Those steps
                        // read only objects already in memory.
                        transaction.Commit();

                        // Each ticket keeps its first place, whichever context loaded it, then the
                        // call list is capped at 200 tickets.
                        list = list.GroupBy(x => x.TicketID).Select(x => x.First()).Take(200).ToList();

                        // The copies are new objects holding only the listed scalar fields, so the
                        // result does not depend on the context that is disposed when the method
                        // returns.
                        var result = new List<qmTicket>();
                        foreach (var tic in list)
                        {
                            result.Add(new qmTicket()
                            {
                                AppointmentID = tic.AppointmentID,
                                AutoTransferRuleID = tic.AutoTransferRuleID,
                                CalledTerminalID = tic.CalledTerminalID,
                                CallingTime = tic.CallingTime,
                                BranchID = tic.BranchID,
                                CalledUserID = tic.CalledUserID,
                                CustomerID = tic.CustomerID,
                                EndTime = tic.EndTime,
                                IsPrinted = tic.IsPrinted,
                                NoShow = tic.NoShow,
                                PrintTime = tic.PrintTime,
                                SegmentID = tic.SegmentID,
                                ServiceID = tic.ServiceID,
                                TicketID = tic.TicketID,
                                TicketNote = tic.TicketNote,
                                TicketNumber = tic.TicketNumber,
                                TicketPrefix = tic.TicketPrefix
                            });
                        }
                        return result;
                    }

                    catch (Exception)
                    {
                        transaction.Rollback();
                        // Callers receive null on failure, not an empty list, and must check for
                        // it before iterating.
                        return null;
                    }
                }

            }
            
        }


        /// <summary>
        /// Returns the not-yet-called tickets of a service/segment pair, oldest PrintTime first,
        /// using a context separate from the caller's transaction. SegmentID must name an existing
        /// segment, because the segment's fields are read unconditionally. No branch or date filter
        /// is applied here, so callers add their own branch check.
        /// </summary>
        public List<qmTicket> GetListTicket(int ServiceID, int SegmentID)
        {
            var result = new List<qmTicket>();
            using (QMagicEntities context = new QMagicEntities())
            {
                var service = context.qmService.Find(ServiceID);
                var segment = context.qmSegment.Find(SegmentID);

                List<qmTicket> ticketList = new List<qmTicket>();
                // A segment with a prefix selects tickets by exact TicketPrefix. Without a prefix
                // it selects by an inclusive number range: with a start of 100 and a finish of
                // 199, tickets 100 through 199 match. A ticket counts as waiting only while both
                // CallingTime and CalledTerminalID are null.
                if (segment.SegmentPrefix != null)
                    ticketList = context.qmTicket.Where(x => x.ServiceID == ServiceID && x.TicketPrefix == segment.SegmentPrefix && x.CallingTime == null && x.CalledTerminalID == null)
                                    .OrderBy(t => t.PrintTime)
                                    .ToList();
                else
                    ticketList = context.qmTicket.Where(x => x.ServiceID == ServiceID && x.TicketNumber >=segment.TicketStartNumber && x.TicketNumber <=segment.TicketFinishNumber && x.CallingTime == null && x.CalledTerminalID == null)
                                   .OrderBy(t => t.PrintTime)
                                   .ToList();
                result = ticketList;
                
            }
            return result;
        }

        /// <summary>
        /// Returns a detached copy of the first terminal whose IPAddress equals IP exactly, or an
        /// empty terminal when none has it. Only the listed scalar fields are copied.
        /// </summary>
        public qmTerminal DeterminateTerminalByIP(string IP)
        {
            var result = new qmTerminal();
            using (QMagicEntities context = new QMagicEntities())
            {
                var term = context.qmTerminal.Where(x => x.IPAddress == IP).FirstOrDefault();
                if (term == null) return result;

                // Copying into a fresh instance lets the result be used after the context below is
                // disposed.
                result.AutoTransferTerminalID = term.AutoTransferTerminalID;
                result.BranchID = term.BranchID;
                result.IPAddress = term.IPAddress;
                result.MacroID = term.MacroID;
                result.Floor = term.Floor;
                result.TerminalID = term.TerminalID;
                result.TerminalLocation = term.TerminalLocation;
                result.TerminalName = term.TerminalName;
                result.TerminalNumber = term.TerminalNumber;
                result.TransferRuleGroupID = term.TransferRuleGroupID;
            }
            return result;
        }


        /// <summary>
        /// Lists the tickets parked at a terminal whose park entry has not yet been marked as
        /// called. Each one is returned as a scalar-only copy, with at most 100 entries.
        /// </summary>
        public List<qmTicket> GetParkedTicketList(int TerminalID)
        {
            using (QMagicEntities context = new QMagicEntities())
            {
                context.Configuration.LazyLoadingEnabled = false;
                // With proxies and lazy loading off, the entities loaded here are plain objects
                // whose related data stays unloaded.
                context.Configuration.ProxyCreationEnabled = false;
                // Each matching history row yields one ticket, so a ticket parked several times
                // without being called appears once per row.
                var parkList = context.qmTicketHistory.Where(x => x.TakedAction == "Park" && x.TerminalID == TerminalID && (x.IsCalled == null || x.IsCalled == false)).ToList();
                var result = new List<qmTicket>();
                foreach (qmTicketHistory item in parkList)
                {
                    // Each history row's TicketID must resolve to a ticket, because its fields are
                    // read without a null check.
                    var tic = context.qmTicket.Find(item.TicketID);
                    result.Add(new qmTicket()
                    {
                        BranchID = tic.BranchID,
                        CalledTerminalID = tic.CalledTerminalID,
                        CallingTime = tic.CallingTime,
                        NoShow = tic.NoShow,
                        PrintTime = tic.PrintTime,
                        ServiceID = tic.ServiceID,
                        TicketID = tic.TicketID,
                        TicketNumber = tic.TicketNumber,
                        TicketPrefix = tic.TicketPrefix
                    });
                }

                // The 100-entry cap is applied after every parked ticket has been loaded and
                // copied, in the order the history query returned them.
                return result.Take(100).ToList();
            }
        }
    }
}
