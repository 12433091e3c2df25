/*
 * Calls the next waiting ticket for a terminal inside one database transaction and returns a
 * detached copy of it. The terminal's MacroID is passed to
 * QMagicDataService.ServiceMacroNextTicket, and the first ticket it returns is the one called. If
 * that ticket has an uncalled transfer row, only that row is marked as called; otherwise the
 * ticket itself is stamped with the calling time, terminal and user. When nothing is waiting, a
 * ticket with TicketID 0 is returned instead of null.
 */
using Dorrabex.QMagic.WebApi.Helpers;
using Dorrabex.QMagic.WebApi.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    /// <summary>
    /// Web API Controllers
    /// </summary>
    public class CallNextTicketController : BaseApiController
    {
        [HttpGet]
        //TerminalID - terminalin ID'si
        public qmTicket CallNextTicket(int TerminalID, int LoginUserID)
        {
            List<qmTicket> ticketList = new List<qmTicket>();
            qmTerminal terminal = new qmTerminal();
            QMagicDataService qMagicDataService = new QMagicDataService();
            qmTicket CallTicket = new qmTicket();
            using (QMagicEntities db = new QMagicEntities())
            using (var transaction = db.Database.BeginTransaction())
            {
                try
                {
                    // Find returns null for an unknown TerminalID, so reading MacroID on the next
                    // line throws; the catch below then rolls back and rethrows.
                    terminal = db.qmTerminal.Find(TerminalID);
                    ticketList = qMagicDataService.ServiceMacroNextTicket(TerminalID, Convert.ToInt32(terminal.MacroID));
                    if (ticketList.Count <= 0)
                    {
                        CallTicket.TicketID = 0;
                    }
                    // The list order set by ServiceMacroNextTicket decides which ticket is called;
                    // an empty list gives null here, which leads to the TicketID 0 reply below.
                    CallTicket = ticketList.FirstOrDefault();

                    if (CallTicket != null)
                    {
                        // A transfer row counts as pending while TransferCalled is null or false.
                        // When either kind is pending, the ticket row is left as it is and only
                        // the transfer is marked; qmTransfer is handled before qmTransferService
                        // when both exist.
                        qmTransfer pendingTransfer = db.qmTransfer.Where(x => x.TicketID == CallTicket.TicketID && (x.TransferCalled == null || x.TransferCalled == false)).FirstOrDefault();
                        qmTransferService pendingTransferService = db.qmTransferService.Where(x => x.TicketID == CallTicket.TicketID && (x.TransferCalled == null || x.TransferCalled == false)).FirstOrDefault();
                        if (pendingTransfer != null || pendingTransferService != null)
                        {
                            if (pendingTransfer != null)
                            {
                                var transfer = db.qmTransfer.Where(x => x.TicketID == CallTicket.TicketID && (x.TransferCalled == null || x.TransferCalled == false)).OrderByDescending(x => x.TicketID).FirstOrDefault();
                                if (transfer.TransferCalled == null || transfer.TransferCalled == false)
                                {
                                    transfer.TransferCalled = true;
                                    // Only the time of day is kept, to the second: a call at
                                    // 14:05:09.730 stores 14:05:09.
                                    transfer.TransferCallTime = new TimeSpan(DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
                                    db.Entry(transfer).State = System.Data.Entity.EntityState.Modified;
                                    db.SaveChanges();
                                    transaction.Commit();

                                }
                                else
                                {
                                    transaction.Rollback();
                                }
                            }
                            else if (pendingTransferService != null)
                            {
                                var transfer = db.qmTransferService.Where(x => x.TicketID == CallTicket.TicketID && (x.TransferCalled == null || x.TransferCalled == false)).OrderByDescending(x => x.TicketID).FirstOrDefault();
                                if (transfer.TransferCalled == null || transfer.TransferCalled == false)
                                {
                                    transfer.TransferCalled = true;
                                    transfer.TransferCallTime = new TimeSpan(DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
                                    // Unlike the qmTransfer branch, this one also records which
                                    // terminal took the transferred ticket.
                                    transfer.CalledTerminalID = TerminalID;
                                    db.Entry(transfer).State = System.Data.Entity.EntityState.Modified;
                                    db.SaveChanges();
                                    transaction.Commit();

                                }
                                else
                                {
                                    transaction.Rollback();
                                }
                            }
                        }
                        else
                        {

                            // Plain call with no pending transfer: the ticket gets the calling
                            // time, terminal and user, and IsPrinted is set to true before the
                            // save is committed.
                            CallTicket.CallingTime = DateTime.Now;
                            CallTicket.CalledTerminalID = TerminalID;
                            CallTicket.CalledUserID = LoginUserID;
                            CallTicket.IsPrinted = true;
                            db.Entry(CallTicket).State = System.Data.Entity.EntityState.Modified;
                            db.SaveChanges();

                            transaction.Commit();
                        }
                    }
                    //fiş alınmazsa------
                    else
                    {
                        // Nothing to call: a blank ticket with TicketID 0 tells the caller the
                        // queue was empty, and no change is saved.
                        CallTicket = new qmTicket();
                        CallTicket.TicketID = 0;
                    }

                }
                catch (Exception)
                {
                    // Any failure, including an unknown terminal, undoes the transaction's work
                    // and passes the exception on to the Web API pipeline.
                    transaction.Rollback();
                    throw;
                }
            }
            // The reply is a new qmTicket holding only these fields, so the entity tracked by the
            // now-disposed context is not returned itself.
            qmTicket sendTicket = new qmTicket();
            sendTicket.AppointmentID = CallTicket.AppointmentID;
            sendTicket.AutoTransferRuleID = CallTicket.AutoTransferRuleID;
            sendTicket.TicketPrefix = CallTicket.TicketPrefix;
            sendTicket.TicketID = CallTicket.TicketID;
            sendTicket.TicketNumber = CallTicket.TicketNumber;
            sendTicket.TicketNote = CallTicket.TicketNote;
            sendTicket.BranchID = CallTicket.BranchID;
            sendTicket.CalledTerminalID = CallTicket.CalledTerminalID;
            sendTicket.CalledUserID = CallTicket.CalledUserID;
            sendTicket.CallingTime = CallTicket.CallingTime;
            sendTicket.CustomerID = CallTicket.CustomerID;
            sendTicket.EndTime = CallTicket.EndTime;
            sendTicket.IsPrinted = CallTicket.IsPrinted;
            sendTicket.NoShow = CallTicket.NoShow;
            sendTicket.PrintTime = CallTicket.PrintTime;
            sendTicket.SegmentID = CallTicket.SegmentID;
            sendTicket.ServiceID = CallTicket.ServiceID;
            return sendTicket;
        }
    }
}
