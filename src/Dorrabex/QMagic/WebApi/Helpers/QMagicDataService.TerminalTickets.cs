/*
 * Looks up tickets and settings for a queue terminal: today's parked tickets that this terminal
 * has not recalled, the last ticket it called, the oldest uncalled ticket in a service segment,
 * the terminal's macro and the segment a ticket belongs to. Each method opens and disposes its own
 * QMagicEntities context, so no state is shared between calls beyond the database. The ticket
 * methods return new qmTicket objects filled field by field, not the entities the context loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorrabex.QMagic.WebApi.Models;

namespace Dorrabex.QMagic.WebApi.Helpers
{
    public partial class QMagicDataService : IQMagicDataService
    {
        public List<qmTicket> MyParkedTickets(int _TerminalID)
        {
            using (var ctx = new QMagicEntities())
            {
                ctx.Configuration.LazyLoadingEnabled = false;
                ctx.Configuration.ProxyCreationEnabled = false;
                // The Year, Month and Day checks keep only parks on the current local date. A park
                // at 09:15 today is kept; one at 23:59 yesterday is not.
                var parkTickets = ctx.qmTicketHistory.Where(x => x.TakedAction == "Park").Where(y => y.TerminalID == _TerminalID).Where(t => t.ActionTime.Year == DateTime.Now.Year && t.ActionTime.Month == DateTime.Now.Month && t.ActionTime.Day == DateTime.Now.Day).ToList();
                var myParkTicketList = new List<qmTicket>();
                // Each park row is checked on its own. With a park at 10:00, a recall at 10:30 and
                // a second park at 11:00, the 10:00 row is dropped because the 10:30 recall
                // follows it. The 11:00 row is kept, so the ticket is listed once.
                foreach (var ticket in parkTickets)
                {
                    var thisticket = ctx.qmTicket.Find(ticket.TicketID);
                    // A "Called From Park" row for this terminal at or after this park drops the
                    // ticket. A recall from another terminal does not.
                    var CalledFromPark = ctx.qmTicketHistory.Where(x => x.TakedAction == "Called From Park").Where(y => y.TerminalID == _TerminalID).Where(z => z.TicketID == thisticket.TicketID && z.ActionTime >= ticket.ActionTime).FirstOrDefault();
                    if (CalledFromPark == null)
                    {
                        // Only these nine fields are copied. CustomerID, SegmentID, TicketNote and
                        // the other columns keep their default values in the returned list.
                        myParkTicketList.Add(new qmTicket()
                        {
                            BranchID = thisticket.BranchID,
                            CalledTerminalID = thisticket.CalledTerminalID,
                            CallingTime = thisticket.CallingTime,
                            NoShow = thisticket.NoShow,
                            PrintTime = thisticket.PrintTime,
                            ServiceID = thisticket.ServiceID,
                            TicketID = thisticket.TicketID,
                            TicketNumber = thisticket.TicketNumber,
                            TicketPrefix = thisticket.TicketPrefix,
                        });
                    }
                }
                return myParkTicketList;
            }
        }

        public qmTicket GetLastCalledTicketByTerminal(int TerminalID)
        {
            // If the terminal has called nothing, this empty qmTicket is returned instead of null,
            // so callers see a TicketID of 0.
            var returnTicket = new qmTicket();
            using (var ctx = new QMagicEntities())
            {
                // "Last" means the highest TicketID among tickets called at this terminal.
                // CallingTime plays no part in the choice.
                var _Ticket = ctx.qmTicket.Where(x => x.CalledTerminalID == TerminalID).OrderByDescending(y => y.TicketID).FirstOrDefault();
                if (_Ticket != null)
                {
                    returnTicket.BranchID = _Ticket.BranchID;
                    returnTicket.CalledTerminalID = _Ticket.CalledTerminalID;
                    returnTicket.CallingTime = _Ticket.CallingTime;
                    returnTicket.NoShow = _Ticket.NoShow;
                    returnTicket.PrintTime = _Ticket.PrintTime;
                    returnTicket.ServiceID = _Ticket.ServiceID;
                    returnTicket.TicketID = _Ticket.TicketID;
                    returnTicket.TicketNumber = _Ticket.TicketNumber;
                    returnTicket.TicketPrefix = _Ticket.TicketPrefix;

                    // This method copies more fields than MyParkedTickets does, including
                    // customer, segment and note.
                    returnTicket.AppointmentID = _Ticket.AppointmentID;
                    returnTicket.AutoTransferRuleID = _Ticket.AutoTransferRuleID;
                    returnTicket.CalledUserID = _Ticket.CalledUserID;
                    returnTicket.CustomerID = _Ticket.CustomerID;
                    returnTicket.EndTime = _Ticket.EndTime;
                    returnTicket.SegmentID = _Ticket.SegmentID;
                    returnTicket.TicketNote = _Ticket.TicketNote;
                }
            }

            return returnTicket;
        }

        /// <summary>
        /// Finds the first-printed ticket of a service that has no CallingTime and no
        /// CalledTerminalID, filtered to one segment. Like GetLastCalledTicketByTerminal, it
        /// returns an empty qmTicket when no ticket matches.
        /// </summary>
        private qmTicket GetOldestWaitingTicket(int ServiceID , int SegmentID)
        {
            var returnTicket = new qmTicket();
            using (var ctx = new QMagicEntities())
            {
               var service = ctx.qmService.Find(ServiceID);
               var segment = ctx.qmSegment.Find(SegmentID);
                qmTicket _Ticket;
                // A segment that has a prefix is matched by the ticket prefix alone. A segment
                // without one is matched by its number range instead.
                if (segment.SegmentPrefix != null)
                {
                    _Ticket = ctx.qmTicket.Where(x => x.ServiceID == ServiceID).Where(y => y.TicketPrefix == segment.SegmentPrefix).Where(t => t.CallingTime == null).Where(k => k.CalledTerminalID == null).OrderBy(l => l.PrintTime).FirstOrDefault();
                }    
                else
                {
                    // Both range bounds are inclusive. For a segment from 100 to 199, tickets 100
                    // and 199 both match and 200 does not.
                    _Ticket = ctx.qmTicket.Where(x => x.ServiceID == ServiceID).Where(y => y.TicketNumber >= segment.TicketStartNumber).Where(z => z.TicketNumber <= segment.TicketFinishNumber).Where(t => t.CallingTime == null).Where(k => k.CalledTerminalID == null).OrderBy(l => l.PrintTime).FirstOrDefault();
                }
               
                if (_Ticket != null)
                {
                    returnTicket.BranchID = _Ticket.BranchID;
                    returnTicket.CalledTerminalID = _Ticket.CalledTerminalID;
                    returnTicket.CallingTime = _Ticket.CallingTime;
                    returnTicket.NoShow = _Ticket.NoShow;
                    returnTicket.PrintTime = _Ticket.PrintTime;
                    returnTicket.ServiceID = _Ticket.ServiceID;
                    returnTicket.TicketID = _Ticket.TicketID;
                    returnTicket.TicketNumber = _Ticket.TicketNumber;
                    returnTicket.TicketPrefix = _Ticket.TicketPrefix;

                    returnTicket.AppointmentID = _Ticket.AppointmentID;
                    returnTicket.AutoTransferRuleID = _Ticket.AutoTransferRuleID;
                    returnTicket.CalledUserID = _Ticket.CalledUserID;
                    returnTicket.CustomerID = _Ticket.CustomerID;
                    returnTicket.EndTime = _Ticket.EndTime;
                    returnTicket.SegmentID = _Ticket.SegmentID;
                    returnTicket.TicketNote = _Ticket.TicketNote;
                }
            }
            return returnTicket;
        }
        private qmMacro GetMacroByTerminal(int TerminalID)
        {
            using (var ctx = new QMagicEntities())
            {
                // Reads the terminal's MacroID and then looks up the macro with that key.
                var terminal = ctx.qmTerminal.Find(TerminalID);
                var macro = ctx.qmMacro.Find(terminal.MacroID);
                return macro;
            }

        }

        /// <summary>
        /// Maps a ticket to its segment within one service, the same relation
        /// GetOldestWaitingTicket uses to filter tickets.
        /// </summary>
        private int GetTicketSegmentID(int ServiceID , int TicketNumber , string TicketPrefix)
        {
            qmSegment segment;
            using (var ctx = new QMagicEntities())
            {
                // A prefix match within the service is tried first. A number range is consulted
                // only when the ticket has no prefix or no segment carries it.
                segment = ctx.qmSegment.Where(x => TicketPrefix != null && x.SegmentPrefix == TicketPrefix).Where(y => y.ServiceID == ServiceID).FirstOrDefault();
                if (segment == null)
                {
                    // Example: a ticket with no prefix and number 150 in a service with a 100 to
                    // 199 segment gets that segment. If several ranges overlap, the first row the
                    // query returns wins.
                    segment = ctx.qmSegment.Where(x => x.TicketStartNumber <= TicketNumber).Where(t => t.TicketFinishNumber >= TicketNumber).Where(y=>y.ServiceID==ServiceID).FirstOrDefault();
                }
              
            }
            return segment.SegmentID;
        }
    }
}
