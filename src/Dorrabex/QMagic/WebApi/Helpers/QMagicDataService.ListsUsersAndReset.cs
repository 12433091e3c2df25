/*
 * Reads and updates queue-system rows (segments, terminals, tickets, connections, users, branches,
 * displays, signage) through a QMagicEntities context. Every method opens its own context and
 * disposes it before returning, so no state is shared between calls except the database itself.
 * Read methods copy each tracked entity field by field into a new instance, so callers get plain
 * objects holding only the fields named in each copy. The user edit methods load the tracked
 * entity, change a few fields and save. ResetTickets cancels a service's waiting tickets, deletes
 * that service's history and pending transfer rows, then recomputes the service's average waiting
 * time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorrabex.QMagic.WebApi.Models;

namespace Dorrabex.QMagic.WebApi.Helpers
{
    public partial class QMagicDataService : IQMagicDataService
    {
        /// <summary>
        /// Takes the group's rules whose IsTerminal is false and reads each rule's TransferID as a
        /// qmSegment key, one Find per rule, so the result has one entry per matching rule in query
        /// order. Each copy carries only the seven fields set below, and every other qmSegment
        /// property stays at its default.
        /// </summary>
        public List<qmSegment> GetServiceTransferList(int TransferRuleGroupID)
        {
            List<qmSegment> lst = new List<qmSegment>();
            using (var ctx = new QMagicEntities())
            {
                //Get service transfer list of transfer rule group
                List<qmTransferRule> tl = (from row in ctx.qmTransferRule where row.TransferRuleGroupID == TransferRuleGroupID where row.IsTerminal == false select row).ToList<qmTransferRule>();
                foreach (qmTransferRule tr in tl)
                {
                    qmSegment tmp = new qmSegment();
                    qmSegment seg = ctx.qmSegment.Find(tr.TransferID);
                    tmp.SegmentID = seg.SegmentID;
                    tmp.SegmentName = seg.SegmentName;
                    tmp.SegmentPrefix = seg.SegmentPrefix;
                    tmp.SegmentPriority = seg.SegmentPriority;
                    tmp.ServiceID = seg.ServiceID;
                    tmp.TicketFinishNumber = seg.TicketFinishNumber;
                    tmp.TicketStartNumber = seg.TicketStartNumber;
                    lst.Add(tmp);
                }
                return lst;
            }
        }

        /// <summary>
        /// Mirrors GetServiceTransferList for rules with IsTerminal true, where TransferID is read
        /// as a qmTerminal key. The copy leaves out the status IDs that GetTerminalsOfBranch does
        /// copy, so those fields are at their defaults here.
        /// </summary>
        public List<qmTerminal> GetTerminalTransferList(int TransferRuleGroupID)
        {
            List<qmTerminal> lst = new List<qmTerminal>();
            using (var ctx = new QMagicEntities())
            {
                //Get transfer list of terminal group
                List<qmTransferRule> tl = (from row in ctx.qmTransferRule where row.TransferRuleGroupID == TransferRuleGroupID where row.IsTerminal == true select row).ToList<qmTransferRule>();
                foreach (qmTransferRule tr in tl)
                {
                    qmTerminal tmp = new qmTerminal();
                    qmTerminal trm = ctx.qmTerminal.Find(tr.TransferID);
                    tmp.AutoTransferTerminalID = trm.AutoTransferTerminalID;
                    tmp.BranchID = trm.BranchID;
                    tmp.IPAddress = trm.IPAddress;
                    tmp.MacroID = trm.MacroID;
                    tmp.Floor = trm.Floor;
                    tmp.TerminalID = trm.TerminalID;
                    tmp.TerminalLocation = trm.TerminalLocation;
                    tmp.TerminalName = trm.TerminalName;
                    tmp.TerminalNumber = trm.TerminalNumber;
                    tmp.TransferRuleGroupID = trm.TransferRuleGroupID;
                    lst.Add(tmp);
                }
                return lst;
            }
        }

        /// <summary>
        /// Returns at most the 50 tickets this terminal called, newest CallingTime first. Take(50)
        /// is part of the query, so the limit is applied in the database.
        /// </summary>
        public List<qmTicket> GetMyHistoryList(int TerminalID)
        {
            List<qmTicket> lst = new List<qmTicket>();
            using (var ctx = new QMagicEntities())
            {
                //Get tickets of terminal
                List<qmTicket> qmtl = (from row in ctx.qmTicket where row.CalledTerminalID == TerminalID orderby row.CallingTime descending select row).Take(50).ToList<qmTicket>();
                foreach (qmTicket thist in qmtl)
                {
                    qmTicket tmp = new qmTicket();
                    // Find checks the context's tracked entities before querying, and every ticket
                    // from the query above is already tracked, so this returns the same instance
                    // as thist.
                    qmTicket tick = ctx.qmTicket.Find(thist.TicketID);
                    tmp.BranchID = tick.BranchID;
                    tmp.CalledTerminalID = tick.CalledTerminalID;
                    tmp.CallingTime = tick.CallingTime;
                    tmp.EndTime = tick.EndTime;
                    tmp.NoShow = tick.NoShow;
                    tmp.PrintTime = tick.PrintTime;
                    tmp.ServiceID = tick.ServiceID;
                    tmp.TicketID = tick.TicketID;
                    tmp.TicketNote = tick.TicketNote;
                    tmp.TicketNumber = tick.TicketNumber;
                    tmp.TicketPrefix = tick.TicketPrefix;

                    lst.Add(tmp);
                }
                return lst;
            }
        }

        /// <summary>
        /// Lists every row of qmTerminalConnection with no filter. Each copy keeps only the four
        /// connection fields.
        /// </summary>
        public List<qmTerminalConnection> OnlineTerminalList()
        {
            List<qmTerminalConnection> lst = new List<qmTerminalConnection>();
            using (var ctx = new QMagicEntities())
            {
                //Get all terminal connections
                List<qmTerminalConnection> tl = ctx.qmTerminalConnection.ToList<qmTerminalConnection>();
                foreach (qmTerminalConnection itrm in tl)
                {
                    qmTerminalConnection trm = ctx.qmTerminalConnection.Find(itrm.TerminalConnectionID);
                    qmTerminalConnection ntr = new qmTerminalConnection();
                    ntr.ConnectionID = trm.ConnectionID;
                    ntr.TerminalConnectionID = trm.TerminalConnectionID;
                    ntr.TerminalID = trm.TerminalID;
                    ntr.UserID = trm.UserID;
                    lst.Add(ntr);
                }
            }
            return lst;
        }

        /// <summary>
        /// A missing user does not give null. The caller gets a new qmUser with every property at
        /// its default, so it must test a field such as UserID to tell "not found" apart. The copy
        /// includes Password.
        /// </summary>
        public qmUser GetUser(int UserID)
        {
            using (var ctx = new QMagicEntities())
            {
                qmUser usr = ctx.qmUser.Find(UserID);
                qmUser newusr = new qmUser();
                if (usr == null) return newusr;
                newusr.CorporateNumber = usr.CorporateNumber;
                newusr.CreatedUserID = usr.CreatedUserID;
                newusr.CreationDate = usr.CreationDate;
                newusr.FullName = usr.FullName;
                newusr.Gender = usr.Gender;
                newusr.Password = usr.Password;
                newusr.ProfilePicture = usr.ProfilePicture;
                newusr.UserID = usr.UserID;
                newusr.Username = usr.Username;
                newusr.UserRoleID = usr.UserRoleID;
                return newusr;
            }
        }

        /// <summary>
        /// Only FullName, CorporateNumber and Gender are taken from NewUser, and any other value it
        /// carries is ignored. UserID is used only to locate the row.
        /// </summary>
        public bool EditUserInformation(qmUser NewUser)
        {
            using (var ctx = new QMagicEntities())
            {
                qmUser User = ctx.qmUser.Find(NewUser.UserID);
                if (User == null) return false;
                User.FullName = NewUser.FullName;
                User.CorporateNumber = NewUser.CorporateNumber;
                User.Gender = NewUser.Gender;
                // Marking the entry Modified makes every mapped column part of the update. Columns
                // other than the three above are rewritten with the values just loaded.
                ctx.Entry(User).State = System.Data.Entity.EntityState.Modified;
                // SaveChanges returns the number of entries written, and only this one entity is
                // tracked as changed. So 1 means success, and any other count gives false, the
                // same as a missing user.
                int i = ctx.SaveChanges();
                if (i == 1)
                {
                    return true;
                }
                else return false;
            }
        }

        /// <summary>
        /// Same load, change and save pattern as EditUserInformation, but only Password changes.
        /// The string is stored exactly as passed in.
        /// </summary>
        public bool EditUserPassword(int UserID, string NewPassword)
        {
            using (var ctx = new QMagicEntities())
            {
                qmUser User = ctx.qmUser.Find(UserID);
                if (User == null) return false;
                User.Password = NewPassword;
                ctx.Entry(User).State = System.Data.Entity.EntityState.Modified;
                int i = ctx.SaveChanges();
                if (i == 1)
                {
                    return true;
                }
                else return false;
            }
        }

        /// <summary>
        /// Gathers every affected row before changing anything, then cancels waiting tickets,
        /// deletes history, deletes pending transfers and deletes pending service transfers, in
        /// that order. Each row is saved with its own SaveChanges, so an exception partway leaves
        /// the earlier changes in the database.
        /// </summary>
        public bool ResetTickets(int ServiceID)
        {
            using (var ctx = new QMagicEntities())
            {
                // A ticket counts as waiting when it has neither a calling terminal nor a calling
                // time.
                List<qmTicket> tl = (from row in ctx.qmTicket where row.ServiceID == ServiceID && row.CalledTerminalID == null && row.CallingTime == null select row).ToList<qmTicket>();
                // Loads the whole history table and filters it in memory, with one Find per row to
                // learn each ticket's service.
                List<qmTicketHistory> qhist = ctx.qmTicketHistory.ToList<qmTicketHistory>();
                List<qmTicketHistory> thlist = new List<qmTicketHistory>();

                foreach (qmTicketHistory qmh in qhist)
                {
                    qmTicket tick = ctx.qmTicket.Find(qmh.TicketID);
                    // History is collected for every ticket of the service, whether or not it was
                    // called, not only for the waiting tickets in tl.
                    if (tick.ServiceID == ServiceID)
                    {
                        thlist.Add(qmh);
                    }
                }

                // Only transfers whose TransferCalled is still null are deleted, and only when
                // their ticket belongs to this service.
                List<qmTransfer> qmtr = (from row in ctx.qmTransfer where (row.TransferCalled == null) select row).ToList<qmTransfer>();
                List<qmTransfer> tList = new List<qmTransfer>();
                foreach (qmTransfer qt in qmtr)
                {
                    qmTicket tick = ctx.qmTicket.Find(qt.TicketID);
                    if (tick.ServiceID == ServiceID)
                    {
                        tList.Add(qt);
                    }
                }

                // Same rule as above, applied to service transfers.
                List<qmTransferService> qmts = (from row in ctx.qmTransferService where (row.TransferCalled == null) select row).ToList<qmTransferService>();
                List<qmTransferService> tsList = new List<qmTransferService>();
                foreach (qmTransferService qt in qmts)
                {
                    qmTicket tick = ctx.qmTicket.Find(qt.TicketID);
                    if (tick.ServiceID == ServiceID)
                    {
                        tsList.Add(qt);
                    }
                }

                foreach (qmTicket ttl in tl)
                {
                    qmTicket waitingTicket = ctx.qmTicket.Find(ttl.TicketID);
                    // Filling CallingTime moves the ticket out of the waiting set queried above.
                    // CalledTerminalID stays null, so the average below, which requires a calling
                    // terminal, leaves these cancelled tickets out.
                    waitingTicket.CallingTime = DateTime.Now;
                    waitingTicket.EndTime = DateTime.Now;
                    waitingTicket.TicketNote = "CANCELLED BY SYSTEM";
                    ctx.Entry(waitingTicket).State = System.Data.Entity.EntityState.Modified;
                    ctx.SaveChanges();
                }

                foreach (qmTicketHistory qh in thlist)
                {
                    qmTicketHistory th = ctx.qmTicketHistory.Find(qh.TicketHistoryID);
                    ctx.qmTicketHistory.Remove(th);
                    ctx.SaveChanges();
                }

                foreach (qmTransfer qt in tList)
                {
                    qmTransfer tf = ctx.qmTransfer.Find(qt.TransferID);
                    ctx.qmTransfer.Remove(tf);
                    ctx.SaveChanges();
                }

                foreach (qmTransferService qt in tsList)
                {
                    qmTransferService tf = ctx.qmTransferService.Find(qt.TransferServiceID);
                    ctx.qmTransferService.Remove(tf);
                    ctx.SaveChanges();
                }
                // Takes up to 100 called tickets of the service. There is no ordering, so which
                // 100 are averaged is up to the database.
                var firstTickets = ctx.qmTicket.Where(x => x.ServiceID == ServiceID).Where(x => x.CalledTerminalID != null).Where(x => x.CallingTime != null).Take(100).ToList<qmTicket>();
                TimeSpan tspan = new TimeSpan(0);
                foreach (var ticket in firstTickets)
                {
                    // The where clauses guarantee CallingTime is not null here. The wait is the
                    // time from printing to calling.
                    var wts = Convert.ToDateTime(ticket.CallingTime) - ticket.PrintTime;
                    tspan += wts;
                }
                if (firstTickets.Count > 0)
                {
                    // Integer division of ticks. For example, waits of 2, 4 and 9 minutes add up
                    // to 15 minutes, and 15 divided by 3 gives 5 minutes.
                    tspan = new TimeSpan(tspan.Ticks / firstTickets.Count);
                }
                // With no called tickets the sum stays zero. A zero or negative mean leaves the
                // service's stored AvgWaitingTime unchanged.
                if (tspan.Ticks > 0)
                {
                    var service = ctx.qmService.Find(ServiceID);
                    service.AvgWaitingTime = tspan;
                    ctx.Entry(service).State = System.Data.Entity.EntityState.Modified;
                    ctx.SaveChanges();
                }
                // Returns true whenever the method finishes. Failures surface only as exceptions.
                return true;
            }
        }

        /// <summary>
        /// Lists every branch, copying seven fields into each new qmBranch.
        /// </summary>
        public List<qmBranch> ListBranches()
        {
            List<qmBranch> lst = new List<qmBranch>();
            using (var ctx = new QMagicEntities())
            {
                //Get all branches
                List<qmBranch> branches = ctx.qmBranch.ToList<qmBranch>();
                foreach (qmBranch branch in branches)
                {
                    qmBranch copy = new qmBranch()
                    {
                        BranchCode = branch.BranchCode,
                        BranchID = branch.BranchID,
                        BranchName = branch.BranchName,
                        CentralBranchID = branch.CentralBranchID,
                        CreationDate = branch.CreationDate,
                        IPAddress = branch.IPAddress,
                        PortNumber = branch.PortNumber
                    };
                    lst.Add(copy);
                }
            }
            return lst;
        }

        /// <summary>
        /// Rows must match both TerminalID and InterfaceID. InterfaceID is used as a filter but is
        /// not copied, so every copy has its default value there.
        /// </summary>
        public List<qmCounterDisplay> TerminalRelatedCounterDisplays(int TerminalID, int InterfaceID)
        {
            List<qmCounterDisplay> lst = new List<qmCounterDisplay>();
            using (var ctx = new QMagicEntities())
            {
                //Get counter displays of terminal
                List<qmCounterDisplay> displays = (from row in ctx.qmCounterDisplay where row.TerminalID == TerminalID && row.InterfaceID == InterfaceID select row).ToList<qmCounterDisplay>();
                foreach (qmCounterDisplay display in displays)
                {
                    qmCounterDisplay copy = new qmCounterDisplay()
                    {
                        ArabicTime = display.ArabicTime,
                        TerminalID = display.TerminalID,
                        ArrowDirection = display.ArrowDirection,
                        Contrast = display.Contrast,
                        CounterDisplayID = display.CounterDisplayID,
                        DimmingTime = display.DimmingTime,
                        DisplayID = display.DisplayID,
                        FakeID = display.FakeID,
                        FlashCount = display.FlashCount,
                        ImageMethod = display.ImageMethod,
                        LogoIMG = display.LogoIMG,
                        Model = display.Model,
                        Protocol = display.Protocol,
                        RightToLeft = display.RightToLeft,
                        ScrollMessage = display.ScrollMessage,
                        ScrollMessageTime = display.ScrollMessageTime,
                        ShowServiceCode = display.ShowServiceCode,
                        ShowTerminalNo = display.ShowTerminalNo,
                        StandartFont = display.StandartFont,
                    };
                    lst.Add(copy);
                }
            }
            return lst;
        }

        /// <summary>
        /// Unlike GetTerminalTransferList, this copy also carries the six status IDs.
        /// </summary>
        public List<qmTerminal> GetTerminalsOfBranch(int BranchID)
        {
            List<qmTerminal> lst = new List<qmTerminal>();
            using (var ctx = new QMagicEntities())
            {
                //Get terminals of branch
                List<qmTerminal> trm = (from row in ctx.qmTerminal where row.BranchID == BranchID select row).ToList<qmTerminal>();
                foreach (qmTerminal itrm in trm)
                {
                    qmTerminal trmnew = new qmTerminal()
                    {
                        AutoTransferTerminalID = itrm.AutoTransferTerminalID,
                        BranchID = itrm.BranchID,
                        IPAddress = itrm.IPAddress,
                        MacroID = itrm.MacroID,
                        Floor = itrm.Floor,
                        TerminalID = itrm.TerminalID,
                        TerminalLocation = itrm.TerminalLocation,
                        TerminalName = itrm.TerminalName,
                        TerminalNumber = itrm.TerminalNumber,
                        TransferRuleGroupID = itrm.TransferRuleGroupID,
                        CloseStatusID = itrm.CloseStatusID,
                        NextCallStatusID = itrm.NextCallStatusID,
                        NoShowStatusID = itrm.NoShowStatusID,
                        ParkStatusID = itrm.ParkStatusID,
                        RecallStatusID = itrm.RecallStatusID,
                        TransferStatusID = itrm.TransferStatusID
                    };
                    lst.Add(trmnew);
                }
            }
            return lst;
        }

        /// <summary>
        /// Walks from the branch's terminals to their qmMDResponsibility rows and then to the main
        /// displays those rows name. Results come back in first-seen order: by terminal, then by
        /// responsibility.
        /// </summary>
        public List<qmMainDisplay> GetMainDisplaysOfBranch(int BranchID)
        {
            List<qmMainDisplay> lstmdisplays = new List<qmMainDisplay>();
            using (var ctx = new QMagicEntities())
            {
                //Get terminals of branch
                List<qmTerminal> trm = (from row in ctx.qmTerminal where row.BranchID == BranchID select row).ToList<qmTerminal>();
                foreach (qmTerminal itrm in trm)
                {
                    List<qmMDResponsibility> qmdr = (from r in ctx.qmMDResponsibility where r.TerminalID == itrm.TerminalID select r).ToList<qmMDResponsibility>();
                    foreach (qmMDResponsibility qd in qmdr)
                    {
                        qmMainDisplay md = ctx.qmMainDisplay.Find(qd.MainDisplayID);
                        //Create main display and insert to list if not exists in the list
                        if (lstmdisplays.Where(x => x.MainDisplayID == md.MainDisplayID).Count() == 0)
                        {
                            lstmdisplays.Add(new qmMainDisplay()
                            {
                                ArabicTime = md.ArabicTime,
                                ArrowDirection = md.ArrowDirection,
                                Contrast = md.Contrast,
                                DimmingTime = md.DimmingTime,
                                FlashCount = md.FlashCount,
                                ImageMethod = md.ImageMethod,
                                LogoIMG = md.LogoIMG,
                                MainDisplayID = md.MainDisplayID,
                                Model = md.Model,
                                Protocol = md.Protocol,
                                RightToLeft = md.RightToLeft,
                                RowID = md.RowID,
                                RowPiece = md.RowPiece,
                                ScrollMessage = md.ScrollMessage,
                                ScrollMessageTime = md.ScrollMessageTime,
                                ShowServiceCode = md.ShowServiceCode,
                                ShowTerminalNo = md.ShowTerminalNo,
                                StandardFont = md.StandardFont
                            });
                        }
                    }
                }
            }
            return lstmdisplays.Distinct().ToList<qmMainDisplay>();
        }

        /// <summary>
        /// Matches on the exact IPAddress string. If several rows share it, FirstOrDefault with no
        /// ordering returns whichever one the database yields first.
        /// </summary>
        public qmDigitalSignage DetermineDigitalSignageByIP(string IPAddress)
        {
            qmDigitalSignage digisign = new qmDigitalSignage();
            using (var ctx = new QMagicEntities())
            {
                qmDigitalSignage qmdigital = (from row in ctx.qmDigitalSignage where row.IPAddress == IPAddress select row).FirstOrDefault<qmDigitalSignage>();
                if(qmdigital != null)
                {
                    digisign.BranchID = qmdigital.BranchID;
                    digisign.DigitalSignageID = qmdigital.DigitalSignageID;
                    digisign.DigitalSignageLocation = qmdigital.DigitalSignageLocation;
                    digisign.DigitalSignageName = qmdigital.DigitalSignageName;
                    digisign.IPAddress = qmdigital.IPAddress;
                    digisign.PortNumber = qmdigital.PortNumber;
                    digisign.ScreenDesignID = qmdigital.ScreenDesignID;
                    digisign.QoSLock = qmdigital.QoSLock;
                }
                else
                {
                    // When no row matches, the caller gets an object filled with the fixed values
                    // 999, "Not Found" and "n/a" instead of null, so callers must check those
                    // fields.
                    digisign.DigitalSignageID = 999;
                    digisign.DigitalSignageName = "Not Found";
                    digisign.BranchID = 999;
                    digisign.DigitalSignageLocation = "Not Found";
                    digisign.IPAddress = "Not Found";
                    digisign.PortNumber = 999;
                    digisign.ScreenDesignID = 999;
                    digisign.QoSLock = "n/a";
                }
            }
            return digisign;
        }
    }
}
