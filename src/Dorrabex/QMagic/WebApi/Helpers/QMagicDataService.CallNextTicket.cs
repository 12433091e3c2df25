/*
 * Picks the next customer for a service desk and marks that customer as called. CallNextTicket
 * first closes the ticket last called at the desk, plus the latest called desk transfer and
 * service transfer there, by stamping EndTime. It then walks the `line` elements of the desk's
 * macro XML in order. Each line names one strategy (APPOINTMENT, TT, ST, FIFO or Advance), and the
 * loop stops at the first line that yields a ticket. Finally it records the calling time, desk and
 * user on that ticket's row, or returns a 9999 "NO CUSTOMER" placeholder.
 */
using Dorrabex.QMagic.WebApi.Models;
using Dorrabex.QMagic.WebApi.XTO;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Web;
using System.Xml.Linq;

namespace Dorrabex.QMagic.WebApi.Helpers
{
    public partial class QMagicDataService : IQMagicDataService
    {
        /// <summary>
        /// Each database step opens its own QMagicEntities context and saves at once. So closing
        /// earlier tickets and flagging transfers as called stay in the database even if no ticket
        /// is returned or a later step throws.
        /// </summary>
        public qmTicket CallNextTicket(int TerminalID, int LoginUserID)
        {
            //Close Finished Tickets
            using (QMagicEntities dbcontext = new QMagicEntities())
            {
                // The ticket called last at this desk counts as its current customer. Only a
                // ticket with no EndTime is closed, so calling again after the ticket is already
                // ended changes nothing.
                var LastCustomer = dbcontext.qmTicket.Where(x => x.CalledTerminalID == TerminalID).OrderByDescending(x => x.CallingTime).FirstOrDefault();
                if (LastCustomer != null)
                {
                    if (LastCustomer.EndTime == null)
                    {
                        LastCustomer.EndTime = DateTime.Now;
                        // Setting the entry to Modified makes SaveChanges write every column of
                        // the row, not only EndTime.
                        dbcontext.Entry(LastCustomer).State = System.Data.Entity.EntityState.Modified;
                        dbcontext.SaveChanges();
                    }               

                }
                // Transferred tickets served at this desk are closed as well.
                {
                    //TT
                    var LastTT = dbcontext.qmTransfer.Where(x => x.TransferTerminalID == TerminalID).Where(x=>x.TransferCalled == true).OrderByDescending(x => x.TransferID).FirstOrDefault();
                    if (LastTT != null)
                    {
                        // Find looks up by primary key and returns null for a missing row, so a
                        // transfer whose ticket no longer exists is skipped.
                        var LastCusTrans = dbcontext.qmTicket.Find(LastTT.TicketID);
                        if (LastCusTrans != null)
                        {
                            if (LastCusTrans.EndTime == null)
                            {
                                LastCusTrans.EndTime = DateTime.Now;                                
                                dbcontext.Entry(LastCusTrans).State = System.Data.Entity.EntityState.Modified;
                                dbcontext.SaveChanges();
                            }

                        }
                    }

                    //ST
                    var LastST = dbcontext.qmTransferService.Where(x => x.CalledTerminalID == TerminalID).Where(x => x.TransferCalled == true).OrderByDescending(x => x.TransferServiceID).FirstOrDefault();
                    // Service transfers are matched on CalledTerminalID, which the ST branch below
                    // sets to the calling desk. Desk transfers are matched on TransferTerminalID,
                    // so one taken from another desk's queue through a nonzero TT argument is not
                    // closed here.
                    if (LastST != null)
                    {
                        var LastCusTrans = dbcontext.qmTicket.Find(LastST.TicketID);
                        if (LastCusTrans != null)
                        {
                            if (LastCusTrans.EndTime == null)
                            {
                                LastCusTrans.EndTime = DateTime.Now;
                                dbcontext.Entry(LastCusTrans).State = System.Data.Entity.EntityState.Modified;
                                dbcontext.SaveChanges();
                            }
                        }
                    }
                }
            }

            // Only the macro's XMLField is read. Its `line` elements are tried in document order,
            // and break ends the loop at the first one that produces a ticket.
            var Macro = GetMacroByTerminal(TerminalID);

            // APPOINTMENT, TT and ST lines fill this object field by field and judge success by
            // TicketID != 0, so it must start with TicketID 0. FIFO and Advance lines replace it
            // with a fetched ticket or with null.
            qmTicket returnTicket = new qmTicket();


            // Every line needs a type attribute, and APPOINTMENT and TT lines need an argument
            // element. A missing node throws NullReferenceException, and non-numeric text makes
            // Convert.ToInt32 throw FormatException.
            foreach (XElement item in XElement.Parse(Macro.XMLField).Elements("line"))
            {
                if (item.Attribute("type").Value == "APPOINTMENT")
                {
                    var appointmentid = Convert.ToInt32(item.Element("argument").Value);

                    using (QMagicEntities dbc = new QMagicEntities())
                    {
                        qmAppointment appointment = dbc.qmAppointment.Find(appointmentid);
                        // continue moves on to the next macro line; leaving the using block
                        // disposes the context first.
                        if (appointment == null) continue;

                        DateTime now = DateTime.Now;
                        // A ticket printed up to 59 seconds after now still qualifies.
                        TimeSpan difference = TimeSpan.Parse("00:00:59");

                        // Candidates are this appointment's printed tickets from today's local
                        // calendar date that no desk and no user has called yet. They must also
                        // not be marked as no-show and must not carry the cancellation note.
                        var appointmentTickets = dbc.qmTicket.Where(x => x.AppointmentID == appointment.AppointmentID).Where(x => x.PrintTime.Day == now.Day).Where(x => x.PrintTime.Month == now.Month).Where(x => x.PrintTime.Year == now.Year).Where(x => x.IsPrinted == true).Where(x => x.CalledTerminalID == null).Where(x => x.CalledUserID == null).Where(x => x.NoShow != true).Where(x => x.TicketNote != "CANCELLED BY APPOINTMENT SERVICE").ToList();

                        // A new ticket has PrintTime DateTime.MinValue, so its offset from now is
                        // hugely negative and any real candidate beats it. The check below relies
                        // on a real ticket having a nonzero BranchID.
                        qmTicket selectedTicket = new qmTicket();


                        foreach (qmTicket aticket in appointmentTickets)
                        {
                            TimeSpan selectedOffset = selectedTicket.PrintTime - now;
                            TimeSpan candidateOffset = aticket.PrintTime - now;

                            // Keeps the latest PrintTime that is earlier than now plus 59 seconds,
                            // whatever the list order. Example at 10:00:00 with tickets printed
                            // 09:30, 09:55 and 10:05: 09:30 (-30 min) beats the start value and
                            // 09:55 (-5 min) beats -30 min. 10:05 (+5 min) is not under 59 s, so
                            // 09:55 is chosen.
                            if (candidateOffset < difference && candidateOffset > selectedOffset)
                            {
                                selectedTicket = aticket;
                            }
                        }

                        if (selectedTicket != null)
                        {
                            if (selectedTicket.BranchID != 0)
                            {
                                returnTicket.BranchID = selectedTicket.BranchID;
                                returnTicket.CalledTerminalID = selectedTicket.CalledTerminalID;
                                returnTicket.CalledUserID = LoginUserID;
                                if (returnTicket.CallingTime == null)
                                {
                                    returnTicket.CallingTime = selectedTicket.CallingTime;
                                }
                                // These values go onto a detached copy. The row update after the
                                // loop reads only TicketID from it, so EndTime is never saved. The
                                // caller receives this copy, not the updated row.
                                returnTicket.EndTime = DateTime.Now;
                                returnTicket.NoShow = selectedTicket.NoShow;
                                returnTicket.PrintTime = selectedTicket.PrintTime;
                                returnTicket.ServiceID = selectedTicket.ServiceID;
                                returnTicket.TicketID = selectedTicket.TicketID;
                                returnTicket.TicketNumber = selectedTicket.TicketNumber;
                                returnTicket.TicketPrefix = selectedTicket.TicketPrefix;
                            }

                        }
                    }
                    // A nonzero TicketID means this line produced a ticket. Otherwise the loop
                    // goes on to the next macro line with returnTicket unchanged.
                    if (returnTicket != null && returnTicket.TicketID != 0)
                    {
                        break;
                    }
                }

                // The TT argument names the desk whose transfer queue is read, and 0 stands for
                // the calling desk itself.
                if (item.Attribute("type").Value == "TT")
                {
                    int TTID = Convert.ToInt32(item.Element("argument").Value);

                    if(TTID==0)
                    {
                        using (QMagicEntities dbcontext = new QMagicEntities())
                        {
                            // TransferCalled == null marks a transfer as still waiting. No
                            // ordering is applied, so the database decides which waiting transfer
                            // comes first.
                            var selectedtt = dbcontext.qmTransfer.Where(x => x.TransferTerminalID == TerminalID).Where(y => y.TransferCalled == null).FirstOrDefault();

                            if (selectedtt != null)
                            {
                                selectedtt.TransferCalled = true;
                                // TransferCallTime keeps hour and minute only.
                                selectedtt.TransferCallTime = new TimeSpan(DateTime.Now.Hour, DateTime.Now.Minute, 0);
                                dbcontext.Entry(selectedtt).State = System.Data.Entity.EntityState.Modified;
                                dbcontext.SaveChanges();
                                // The called flag is saved before the ticket is looked up, so a
                                // transfer whose ticket is missing is still used up and this line
                                // then yields nothing.
                                qmTicket ticket = dbcontext.qmTicket.Find((int)selectedtt.TicketID);

                                if (ticket != null)
                                {
                                    returnTicket.BranchID = ticket.BranchID;
                                    returnTicket.CalledTerminalID = ticket.CalledTerminalID;
                                    returnTicket.CalledUserID = LoginUserID;
                                    if (returnTicket.CallingTime == null)
                                    {
                                        returnTicket.CallingTime = ticket.CallingTime;
                                    }
                                    returnTicket.EndTime = DateTime.Now;
                                    returnTicket.NoShow = ticket.NoShow;
                                    returnTicket.PrintTime = ticket.PrintTime;
                                    returnTicket.ServiceID = ticket.ServiceID;
                                    returnTicket.TicketID = ticket.TicketID;
                                    returnTicket.TicketNumber = ticket.TicketNumber;
                                    returnTicket.TicketPrefix = ticket.TicketPrefix;
                                }
                            }

                        }
                    }
                    //Normal TT
                    else
                    {
                        using (QMagicEntities dbcontext = new QMagicEntities())
                        {
                            // Same as the branch above, but the queue read is that of desk TTID,
                            // and SaveChanges runs only after the copy is made.
                            var selectedtt = dbcontext.qmTransfer.Where(x => x.TransferTerminalID == TTID).Where(y => y.TransferCalled == null).FirstOrDefault();

                            if (selectedtt != null)
                            {
                                selectedtt.TransferCalled = true;
                                selectedtt.TransferCallTime = new TimeSpan(DateTime.Now.Hour, DateTime.Now.Minute, 0);
                                dbcontext.Entry(selectedtt).State = System.Data.Entity.EntityState.Modified;
                                qmTicket ticket = dbcontext.qmTicket.Find((int)selectedtt.TicketID);

                                if (ticket != null)
                                {
                                    returnTicket.BranchID = ticket.BranchID;
                                    returnTicket.CalledTerminalID = ticket.CalledTerminalID;
                                    returnTicket.CalledUserID = LoginUserID;
                                    if (returnTicket.CallingTime == null)
                                    {
                                        returnTicket.CallingTime = ticket.CallingTime;
                                    }
                                    returnTicket.EndTime = DateTime.Now;
                                    returnTicket.NoShow = ticket.NoShow;
                                    returnTicket.PrintTime = ticket.PrintTime;
                                    returnTicket.ServiceID = ticket.ServiceID;
                                    returnTicket.TicketID = ticket.TicketID;
                                    returnTicket.TicketNumber = ticket.TicketNumber;
                                    returnTicket.TicketPrefix = ticket.TicketPrefix;
                                }

                                // The transfer flag is persisted even when its ticket is gone.
                                dbcontext.SaveChanges();
                            }

                        }
                    }

                    if (returnTicket != null && returnTicket.TicketID != 0)
                    {

                        break;
                    }
                }

                // Each `st` child is tried in order, and the query below filters on its segment
                // value.
                if (item.Attribute("type").Value == "ST")
                {
                    foreach (XElement st in item.Elements("st"))
                    {
                        int serviceid = Convert.ToInt32(st.Element("service").Value);
                        int segmentid = Convert.ToInt32(st.Element("segment").Value);

                        using (QMagicEntities dbcontext = new QMagicEntities())
                        {
                            // As with desk transfers, a null TransferCalled means still waiting,
                            // and the database decides the order.
                            var selectedtt = dbcontext.qmTransferService.Where(x => x.TransferSegmentID == segmentid).Where(y => y.TransferCalled == null).FirstOrDefault();

                            if (selectedtt != null)
                            {
                                selectedtt.TransferCalled = true;
                                selectedtt.TransferCallTime = new TimeSpan(DateTime.Now.Hour, DateTime.Now.Minute, 0);
                                // Recording the calling desk here lets the closing step at the
                                // start of the next call find this transfer and end its ticket.
                                selectedtt.CalledTerminalID = TerminalID;
                                dbcontext.Entry(selectedtt).State = System.Data.Entity.EntityState.Modified;
                                qmTicket ticket = dbcontext.qmTicket.Find((int)selectedtt.TicketID);

                                if (ticket != null)
                                {
                                    returnTicket.BranchID = ticket.BranchID;
                                    returnTicket.CalledTerminalID = ticket.CalledTerminalID;
                                    returnTicket.CalledUserID = LoginUserID;
                                    if (returnTicket.CallingTime == null)
                                    {
                                        returnTicket.CallingTime = ticket.CallingTime;
                                    }
                                    returnTicket.EndTime = DateTime.Now;
                                    returnTicket.NoShow = ticket.NoShow;
                                    returnTicket.PrintTime = ticket.PrintTime;
                                    returnTicket.ServiceID = ticket.ServiceID;
                                    returnTicket.TicketID = ticket.TicketID;
                                    returnTicket.TicketNumber = ticket.TicketNumber;
                                    returnTicket.TicketPrefix = ticket.TicketPrefix;
                                }

                                dbcontext.SaveChanges();
                                // Leaves the `st` loop after the first transfer taken, even if its
                                // ticket was not found. The TicketID check below then decides
                                // whether to try the next macro line.
                                break;
                            }

                        }
                    }
                    if (returnTicket != null && returnTicket.TicketID != 0)
                    {

                        break;
                    }


                }

                // The earliest-printed ticket over all the `fifo` service and segment pairs wins.
                // Example: oldest waiting tickets printed at 09:10 for one pair and 09:05 for
                // another give the 09:05 ticket.
                if (item.Attribute("type").Value == "FIFO")
                {
                    var fifotickets = new List<qmTicket>();

                    foreach (XElement fifo in item.Elements("fifo"))
                    {
                        int serviceid = Convert.ToInt32(fifo.Element("service").Value);
                        int segmentid = Convert.ToInt32(fifo.Element("segment").Value);
                        qmTicket waitingTicket = GetOldestWaitingTicket(serviceid, segmentid);
                        // GetOldestWaitingTicket signals "nothing waiting" with TicketID 0 rather than null.
                        if (waitingTicket.TicketID != 0)
                        {
                            fifotickets.Add(waitingTicket);
                        }

                    }

                    // When no pair has a waiting ticket, this sets returnTicket to null and the
                    // loop moves on to the next line.
                    returnTicket = fifotickets.Distinct().OrderBy(x => x.PrintTime).Take(1).FirstOrDefault();

                    if (returnTicket != null)
                    {
                        break;
                    }
                }

                // Each `ad` entry gives a service, a segment and a count, used as a quota over the
                // most recent calls.
                if (item.Attribute("type").Value == "Advance")
                {
                    List<AdvanceItem> advanceItems = new List<AdvanceItem>();

                    int TotalAd = 0;
                    foreach (XElement ad in item.Elements("ad"))
                    {
                        int serviceid = Convert.ToInt32(ad.Element("service").Value);
                        int segmentid = Convert.ToInt32(ad.Element("segment").Value);
                        int callcount = Convert.ToInt32(ad.Element("count").Value);

                        // TotalAd, the sum of all counts, sets how many recent calls are looked
                        // back over.
                        TotalAd += callcount;
                        AdvanceItem adv = new AdvanceItem()
                        {
                            ServiceID = serviceid,
                            SegmentID = segmentid,
                            CallCount = callcount
                        };
                        advanceItems.Add(adv);
                    }

                    using (QMagicEntities dbc = new QMagicEntities())
                    {
                        // Reads the most recently called tickets across all desks, not just this
                        // one, newest first. With TotalAd 0 the list is empty.
                        var lastCalledTickets = dbc.qmTicket
                            .Where(x => x.CallingTime != null)
                            .Where(y => y.CalledTerminalID != null)
                            .OrderByDescending(z => z.CallingTime)
                            .Take(TotalAd).ToList();

                        foreach (qmTicket calledTicket in lastCalledTickets)
                        {
                            // Each called ticket's segment is derived from its service, number and
                            // prefix so it can be matched to an `ad` entry. Tickets that match no
                            // entry are ignored.
                            int targetsegmentid = GetTicketSegmentID(Convert.ToInt32(calledTicket.ServiceID), Convert.ToInt32(calledTicket.TicketNumber), calledTicket.TicketPrefix);

                            var adSelected = advanceItems.Where(x => x.ServiceID == calledTicket.ServiceID).Where(y => y.SegmentID == targetsegmentid).FirstOrDefault();
                            if (adSelected != null)
                            {
                                // Counts can drop below zero, and AdvanceItem is a class, so this
                                // changes the item held in advanceItems. Example with counts A 2
                                // and B 1 (TotalAd 3): recent calls A, B, B leave A at 1 and B at
                                // -1, so A is served next. Recent calls A, A, B leave both at 0.
                                adSelected.CallCount -= 1;
                            }

                        }

                    }

                    // The first entry in macro order that has quota left and a waiting ticket
                    // wins.
                    foreach (AdvanceItem advanceItem in advanceItems)
                    {
                        if (advanceItem.CallCount > 0)
                        {
                            qmTicket waitingTicket = GetOldestWaitingTicket(advanceItem.ServiceID, advanceItem.SegmentID);
                            if (waitingTicket.TicketID != 0)
                            {
                                returnTicket = waitingTicket;
                                break;
                            }
                        }
                    }
                    // returnTicket here may still be the object from an earlier macro line, or null
                    // after an earlier FIFO line.
                    if (returnTicket != null && returnTicket.TicketID != 0)
                    {
                        break;
                    }

                    // If every quota is used up, or no entry with quota left has anyone waiting,
                    // the oldest waiting ticket across all entries is taken, by PrintTime.
                    var nextFifo = new List<qmTicket>();
                    foreach (AdvanceItem advanceItem in advanceItems)
                    {
                        qmTicket waitingTicket = GetOldestWaitingTicket(advanceItem.ServiceID, advanceItem.SegmentID);
                        if (waitingTicket.TicketID != 0)
                        {
                            nextFifo.Add(waitingTicket);
                        }
                    }

                    // Every pair is compared before the oldest is chosen.
                    returnTicket = nextFifo.OrderBy(x => x.PrintTime).Take(1).FirstOrDefault();
                    if (returnTicket != null)
                    {
                        break;
                    }

                }

            }

            // The chosen ticket is re-read by TicketID in a fresh context and stamped as called.
            using (QMagicEntities dbC = new QMagicEntities())
            {
                if (returnTicket != null)
                {
                    // If no line matched, returnTicket may still be the empty object created
                    // before the loop, with TicketID 0. When Find returns null, the placeholder
                    // below is used.
                    qmTicket selectedticket = dbC.qmTicket.Find(returnTicket.TicketID);
                    if (selectedticket != null)
                    {
                        // Calling time and desk are set only on the first call, so a transferred
                        // ticket keeps its original values, while CalledUserID always becomes the
                        // current user.
                        if (selectedticket.CallingTime == null) { selectedticket.CallingTime = DateTime.Now; }
                        if (selectedticket.CalledTerminalID == null) { selectedticket.CalledTerminalID = TerminalID; }
                        selectedticket.CalledUserID = LoginUserID;

                        dbC.Entry(selectedticket).State = System.Data.Entity.EntityState.Modified;
                        dbC.SaveChanges();
                    }
                    else
                    {
                        returnTicket = new qmTicket();
                        returnTicket.TicketNumber = 9999;
                        returnTicket.TicketPrefix = "NO CUSTOMER";
                    }
                }
                else
                {
                    // TicketNumber 9999 with prefix NO CUSTOMER is what callers receive when no
                    // ticket was selected.
                    returnTicket = new qmTicket();
                    returnTicket.TicketNumber = 9999;
                    returnTicket.TicketPrefix = "NO CUSTOMER";
                }
            }

            // Related entities are cleared so the returned ticket carries none of them.
            returnTicket.qmBranch = null;
            returnTicket.qmService = null;
            returnTicket.qmSurveyFill = null;
            returnTicket.qmTerminal = null;
            returnTicket.qmTicketHistory = null;
            returnTicket.qmTransferService = null;
            return returnTicket;

        }
    }
}
