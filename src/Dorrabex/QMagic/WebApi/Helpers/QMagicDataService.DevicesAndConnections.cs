/*
 * Reads and updates the queue system's device, connection, ticket and screen-design rows, with
 * each method opening its own QMagicEntities context and disposing it before it returns. Most
 * lookups copy the wanted fields into new model objects rather than returning the loaded entities,
 * so callers get plain values with no tracking or related rows. Kiosk connections live in
 * qmConnection keyed by token, while terminal connections live in qmTerminalConnection keyed by
 * connection ID. OpenTerminalConnection keeps a terminal to one connection row, and the close
 * methods delete rows. Methods share no state between calls, and a miss yields an empty object, a
 * placeholder name, null or false depending on the method.
 */
using Dorrabex.QMagic.WebApi.Models;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Web;
using System.Web.Http.Filters;

namespace Dorrabex.QMagic.WebApi.Helpers
{
    public partial class QMagicDataService : IQMagicDataService
    {
        /// <summary>
        /// Marks a ticket as called: it stamps the calling time, terminal and user on the ticket,
        /// then sets TransferCalled on every qmTransferService and qmTransfer row for that ticket.
        /// Each row is saved with its own SaveChanges, so an exception partway leaves the earlier
        /// rows already committed, and the catch then returns false. An unknown TicketID skips the
        /// ticket update but still runs both transfer updates and returns true.
        /// </summary>
        public bool ManualCall(int TicketID, int TerminalID, int LoginUserID)
        {
            try
            {
                using (QMagicEntities db = new QMagicEntities())
                {
                    Models.qmTicket ticket = db.qmTicket.Find(TicketID);
                    if (ticket != null)
                    {
                        ticket.CallingTime = DateTime.Now;
                        ticket.CalledTerminalID = TerminalID;
                        ticket.CalledUserID = LoginUserID;

                        // Setting the state to Modified flags every column as changed, so the
                        // UPDATE writes the whole ticket row and not only the three fields set
                        // above.
                        db.Entry(ticket).State = EntityState.Modified;
                        db.SaveChanges();
                    }
                    // The transfer rows are loaded by TicketID alone, so this step runs whether or
                    // not the ticket itself was found.
                    List<Models.qmTransferService> transfersService = db.qmTransferService.Where(x => x.TicketID == TicketID).ToList();
                    foreach (var transferService in transfersService)
                    {
                        if (transferService != null)
                        {
                            transferService.TransferCalled = true;
                            db.Entry(transferService).State = EntityState.Modified;
                            db.SaveChanges();
                        }
                    }
                    List<Models.qmTransfer> transfers = db.qmTransfer.Where(x => x.TicketID == TicketID).ToList();
                    foreach (var tran in transfers)
                    {
                        if (tran != null)
                        {
                            tran.TransferCalled = true;
                            db.Entry(tran).State = EntityState.Modified;
                            db.SaveChanges();
                        }
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Looks up the screen design assigned to the kiosk at this IP address. With no matching
        /// kiosk or design, the returned design carries the placeholder name "404 Not Found".
        /// </summary>
        public Models.qmScreenDesign GetKioskScreenDesign(string IPAddress)
        {
            // A fresh object is built and returned so the caller gets only the four copied fields
            // and nothing tied to the disposed context.
            Models.qmScreenDesign screendesign = new Models.qmScreenDesign();
            using (QMagicEntities db = new QMagicEntities())
            {
                Models.qmKiosk kiosk = db.qmKiosk.Where(x => x.IPAddress == IPAddress).FirstOrDefault();
                Models.qmScreenDesign design = new Models.qmScreenDesign();
                if (kiosk != null)
                {
                    // A null ScreenDesignID becomes 0 here, so the design query then looks for ID
                    // 0. A kiosk without a stored design gets the "404 Not Found" placeholder.
                    int designid = Convert.ToInt32(kiosk.ScreenDesignID);
                    design = db.qmScreenDesign.Where(x => x.ScreenDesignID == designid).FirstOrDefault() ?? new Models.qmScreenDesign { DesignName = "404 Not Found" };
                    // When the placeholder design is used, only its name is set, so DesignSource,
                    // DesignType and ScreenDesignID keep their default values in the result.
                    screendesign.DesignName = design.DesignName;
                    screendesign.DesignSource = design.DesignSource;
                    screendesign.DesignType = design.DesignType;
                    screendesign.ScreenDesignID = design.ScreenDesignID;
                }
                else
                {
                    screendesign.DesignName = "404 Not Found";
                }
            }
            return screendesign;
        }
        /// <summary>
        /// Copies the name, source and type of the design found by primary key. ScreenDesignID is
        /// not copied, so the returned object keeps its default ID instead of ScreenID.
        /// </summary>
        public Models.qmScreenDesign GetKioskScreenById(int ScreenID)
        {
            Models.qmScreenDesign screendesign = new Models.qmScreenDesign();
            using (QMagicEntities db = new QMagicEntities())
            {
                Models.qmScreenDesign design = db.qmScreenDesign.Find(ScreenID);
                screendesign.DesignName = design.DesignName;
                screendesign.DesignSource = design.DesignSource;
                screendesign.DesignType = design.DesignType;
            }
            return screendesign;
        }
        /// <summary>
        /// Finds the kiosk by IP address, copies its fields and records the caller's connection
        /// token against it in qmConnection. An unknown IP returns an empty kiosk and writes
        /// nothing, so a reconnecting kiosk must match a stored IP for its token to be saved.
        /// </summary>
        public Models.qmKiosk GetKioskByIPAddress(string IPAddress, string ConnectionToken)
        {
            Models.qmKiosk selectedKiosk = new Models.qmKiosk();
            using (QMagicEntities db = new QMagicEntities())
            {
                Models.qmKiosk kiosk = db.qmKiosk.Where(x => x.IPAddress == IPAddress).FirstOrDefault();
                if (kiosk != null)
                {
                    selectedKiosk.BranchID = kiosk.BranchID;
                    selectedKiosk.IPAddress = kiosk.IPAddress;
                    selectedKiosk.KioskID = kiosk.KioskID;
                    selectedKiosk.KioskLocation = kiosk.KioskLocation;
                    selectedKiosk.KioskName = kiosk.KioskName;
                    selectedKiosk.PortNumber = kiosk.PortNumber;
                    selectedKiosk.ScreenDesignID = kiosk.ScreenDesignID;
                    selectedKiosk.QoSLock = kiosk.QoSLock;
                    // A row matches on either the new token or the kiosk's ID. For example, kiosk
                    // 5 reconnecting with token T2 while its row still holds T1 is found through
                    // DeviceID, and T1 is overwritten, so the kiosk keeps a single row. With no
                    // ordering, which row is taken when several match is not fixed by the query.
                    Models.qmConnection connection = db.qmConnection.Where(x => x.Token == ConnectionToken || x.DeviceID == kiosk.KioskID).FirstOrDefault();
                    if (connection == null)
                    {
                        Models.qmConnection connectionInsert = new Models.qmConnection();
                        connectionInsert.DeviceID = kiosk.KioskID;
                        // New rows are tagged "Kiosk" in DeviceType. The lookup above does not
                        // filter on this tag.
                        connectionInsert.DeviceType = "Kiosk";
                        connectionInsert.Token = ConnectionToken;
                        db.qmConnection.Add(connectionInsert);
                        db.SaveChanges();
                    }
                    else
                    {
                        connection.Token = ConnectionToken;
                        db.Entry(connection).State = EntityState.Modified;
                        db.SaveChanges();
                    }
                }
            }

            return selectedKiosk;
        }
        /// <summary>
        /// Same lookup and copy as GetKioskByIPAddress, but it never reads or writes qmConnection,
        /// so it can be called without changing any connection state.
        /// </summary>
        public Models.qmKiosk GetOnlyKioskByIPAddress(string IPAddress)
        {
            Models.qmKiosk selectedKiosk = new Models.qmKiosk();
            using (QMagicEntities db = new QMagicEntities())
            {
                Models.qmKiosk kiosk = db.qmKiosk.Where(x => x.IPAddress == IPAddress).FirstOrDefault();
                if (kiosk != null)
                {
                    selectedKiosk.BranchID = kiosk.BranchID;
                    selectedKiosk.IPAddress = kiosk.IPAddress;
                    selectedKiosk.KioskID = kiosk.KioskID;
                    selectedKiosk.KioskLocation = kiosk.KioskLocation;
                    selectedKiosk.KioskName = kiosk.KioskName;
                    selectedKiosk.PortNumber = kiosk.PortNumber;
                    selectedKiosk.ScreenDesignID = kiosk.ScreenDesignID;
                    selectedKiosk.QoSLock = kiosk.QoSLock;
                }
            }
            return selectedKiosk;
        }
        /// <summary>
        /// Returns an empty signage object when no row has this IP. As with the kiosk lookup, the
        /// first match wins if several rows share an address.
        /// </summary>
        public Models.qmDigitalSignage GetDigitalSignageByIP(string IPAddress)
        {
            Models.qmDigitalSignage selectedDigitalSignage = new Models.qmDigitalSignage();
            using (QMagicEntities db = new QMagicEntities())
            {
                Models.qmDigitalSignage digitalsignage = db.qmDigitalSignage.Where(x => x.IPAddress == IPAddress).FirstOrDefault();
                if (digitalsignage != null)
                {
                    selectedDigitalSignage.BranchID = digitalsignage.BranchID;
                    selectedDigitalSignage.DigitalSignageID = digitalsignage.DigitalSignageID;
                    selectedDigitalSignage.DigitalSignageLocation = digitalsignage.DigitalSignageLocation;
                    selectedDigitalSignage.DigitalSignageName = digitalsignage.DigitalSignageName;
                    selectedDigitalSignage.IPAddress = digitalsignage.IPAddress;
                    selectedDigitalSignage.PortNumber = digitalsignage.PortNumber;
                    selectedDigitalSignage.QoSLock = digitalsignage.QoSLock;
                    selectedDigitalSignage.ScreenDesignID = digitalsignage.ScreenDesignID;
                }
            }
            return selectedDigitalSignage;
        }
        /// <summary>
        /// Deletes the qmConnection row holding this token. The result is false both when no row
        /// has the token and when the save does not report exactly one written entry.
        /// </summary>
        public bool CloseKioskConnection(string Token)
        {
            using (QMagicEntities db = new QMagicEntities())
            {
                Models.qmConnection connection = db.qmConnection.Where(x => x.Token == Token).FirstOrDefault();
                if (connection != null)
                {
                    db.qmConnection.Remove(connection);
                    int state = db.SaveChanges();
                    // SaveChanges returns the number of entries it wrote, and a single removal
                    // yields 1, which is the only value treated as success.
                    if (state == 1)
                    {
                        //kiosk baglantisi kapatıldı
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// Returns the segments of a service as new objects with six copied fields. ServiceID and
        /// related rows are not copied, so callers rely on the ServiceID they passed in. An unknown
        /// service gives an empty list.
        /// </summary>
        public List<Models.qmSegment> GetSegmentByService(int ServiceID)
        {
            List<Models.qmSegment> segmentList = new List<Models.qmSegment>();
            using (QMagicEntities db = new QMagicEntities())
            {
                // With lazy loading off, reading the segment properties below cannot trigger extra
                // queries for related rows.
                db.Configuration.LazyLoadingEnabled = false;
                List<Models.qmSegment> segments = db.qmSegment.Where(x => x.ServiceID == ServiceID).ToList();
                foreach (var segment in segments)
                {
                    Models.qmSegment selectedSegment = new Models.qmSegment();
                    selectedSegment.SegmentID = segment.SegmentID;
                    selectedSegment.SegmentName = segment.SegmentName;
                    selectedSegment.SegmentPrefix = segment.SegmentPrefix;
                    selectedSegment.SegmentPriority = segment.SegmentPriority;
                    selectedSegment.TicketFinishNumber = segment.TicketFinishNumber;
                    selectedSegment.TicketStartNumber = segment.TicketStartNumber;
                    segmentList.Add(selectedSegment);
                }
            }
            return segmentList;
        }

        /// <summary>
        /// Closes the open park entry of a ticket at a terminal by marking it called and setting
        /// its end time to now. Returns false when no entry is open.
        /// </summary>
        public bool CallFromPark(int _TicketID, int _TerminalID)
        {
            int rowCount = 0;
            using (QMagicEntities db = new QMagicEntities())
            {
                // An open entry is one whose IsCalled is null or false for this ticket and
                // terminal. If several are open, only the first one returned is closed, and the
                // others stay open for later calls.
                Models.qmTicketHistory parkEntry = 
                    db.qmTicketHistory.Where(x => x.TicketID == _TicketID && x.TerminalID == _TerminalID && (x.IsCalled == null || x.IsCalled == false)).FirstOrDefault();
                if (parkEntry == null) return false;
                parkEntry.IsCalled = true;
                parkEntry.ActionEndTime = DateTime.Now;
                db.Entry(parkEntry).State = EntityState.Modified;
                rowCount = db.SaveChanges();
            }
            // rowCount is 1 when the single history row was written, so any other count is
            // reported as false.
            if(rowCount == 1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Copies the terminal found by primary key, including the status IDs and transfer
        /// settings, into a new object. An unknown ID returns an empty terminal, whose numeric
        /// fields hold their defaults.
        /// </summary>
        public Models.qmTerminal GetTerminal(int TerminalID)
        {
            Models.qmTerminal selectedTerminal = new Models.qmTerminal();
            using (QMagicEntities db = new QMagicEntities())
            {
                Models.qmTerminal terminal = db.qmTerminal.Find(TerminalID);
                if(terminal != null)
                {
                    selectedTerminal.AutoTransferTerminalID = terminal.AutoTransferTerminalID;
                    // The argument is used for TerminalID, which equals the row's key because Find
                    // matched on it.
                    selectedTerminal.TerminalID = TerminalID;
                    selectedTerminal.TerminalName = terminal.TerminalName;
                    selectedTerminal.BranchID = terminal.BranchID;
                    selectedTerminal.CloseStatusID = terminal.CloseStatusID;
                    selectedTerminal.Floor = terminal.Floor;
                    selectedTerminal.IPAddress = terminal.IPAddress;
                    selectedTerminal.MacroID = terminal.MacroID;
                    selectedTerminal.NextCallStatusID = terminal.NextCallStatusID;
                    selectedTerminal.NoShowStatusID = terminal.NoShowStatusID;
                    selectedTerminal.ParkStatusID = terminal.ParkStatusID;
                    selectedTerminal.RecallStatusID = terminal.RecallStatusID;
                    selectedTerminal.TerminalLocation = terminal.TerminalLocation;
                    selectedTerminal.TerminalNumber = terminal.TerminalNumber;
                    selectedTerminal.TransferRuleGroupID = terminal.TransferRuleGroupID;
                    selectedTerminal.TransferStatusID = terminal.TransferStatusID;
                    selectedTerminal.BreakStatusID = terminal.BreakStatusID;
                    selectedTerminal.ExitStatusID = terminal.ExitStatusID;
                    selectedTerminal.ReadyStatusID = terminal.ReadyStatusID;
                }
                
            }        
            return selectedTerminal;
        }
        public Models.qmTicket GetTicket(int TicketID)
        {
            // An ID of 0 returns null without querying the database; an unknown ID returns an
            // empty ticket.
            if (TicketID != 0)
            {
                Models.qmTicket selectedTicket = new Models.qmTicket();
                using (QMagicEntities db = new QMagicEntities())
                {
                    // The fields are read straight from the row Find returns.
                    Models.qmTicket ticket = db.qmTicket.Find(TicketID);
                    if (ticket == null) return selectedTicket;
                    // This copy includes CalledUserID, IsPrinted, SegmentID, AppointmentID,
                    // CustomerID, AutoTransferRuleID and EndTime, which
                    // GetLastTenTicketFromTerminal leaves out of its copies.
                    selectedTicket.BranchID = ticket.BranchID;
                    selectedTicket.CalledTerminalID = ticket.CalledTerminalID;
                    selectedTicket.CallingTime = ticket.CallingTime;
                    selectedTicket.NoShow = ticket.NoShow;
                    selectedTicket.PrintTime = ticket.PrintTime;
                    selectedTicket.ServiceID = ticket.ServiceID;
                    selectedTicket.TicketID = ticket.TicketID;
                    selectedTicket.TicketNumber = ticket.TicketNumber;
                    selectedTicket.TicketPrefix = ticket.TicketPrefix;
                    selectedTicket.AppointmentID = ticket.AppointmentID;
                    selectedTicket.CustomerID = ticket.CustomerID;
                    selectedTicket.AutoTransferRuleID = ticket.AutoTransferRuleID;
                    selectedTicket.CalledUserID = ticket.CalledUserID;
                    selectedTicket.EndTime = ticket.EndTime;
                    selectedTicket.IsPrinted = ticket.IsPrinted;
                    selectedTicket.SegmentID = ticket.SegmentID;
                    selectedTicket.TicketNote = ticket.TicketNote;
                }
                return selectedTicket;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns a detached copy of the first terminal connection with this connection ID, or an
        /// empty connection when none has it.
        /// </summary>
        public Models.qmTerminalConnection GetOpenConnection(string ConnectionID)
        {
            // The empty connection returned on a miss has a null ConnectionID, which callers can
            // test to tell a miss from a hit.
            Models.qmTerminalConnection selectedConnection = new Models.qmTerminalConnection();
            using (QMagicEntities db = new QMagicEntities())
            {
                Models.qmTerminalConnection connection = db.qmTerminalConnection.Where(x => x.ConnectionID == ConnectionID).FirstOrDefault();
                if (connection == null) return selectedConnection;
                selectedConnection.ConnectionID = connection.ConnectionID;
                selectedConnection.TerminalConnectionID = connection.TerminalConnectionID;
                selectedConnection.TerminalID = connection.TerminalID;
                selectedConnection.UserID = connection.UserID;
            }
            return selectedConnection;
        }
        /// <summary>
        /// Deletes the first terminal connection row with this connection ID and returns true once
        /// it is saved. Any exception from the lookup, the removal or the save is caught and
        /// reported as false, and that includes the case where no row matches.
        /// </summary>
        public bool CloseTerminalConnection(string ConnectionID)
        {
            using (QMagicEntities db = new QMagicEntities())
            {
                try
                {

                    // Only the first matching row is removed, so any other rows with the same
                    // ConnectionID remain.
                    Models.qmTerminalConnection selectedConnection = db.qmTerminalConnection.Where(x => x.ConnectionID == ConnectionID).FirstOrDefault();
                    db.qmTerminalConnection.Remove(selectedConnection);
                    db.Entry(selectedConnection).State = System.Data.Entity.EntityState.Deleted;
                    db.SaveChanges();
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }

        }
        /// <summary>
        /// Records a terminal's connection while keeping at most one row per terminal: every
        /// existing row for the terminal is deleted, then a row for the new connection ID and user
        /// is added. For example, terminal 7 holding rows A and B and opening C ends with only C.
        /// </summary>
        public bool OpenTerminalConnection(string ConnectionID, int UserID, int TerminalID)
        {
            using (QMagicEntities db = new QMagicEntities())
            {
                try
                {

                    #region Terminale açılmış diğer bağlantıları temizle
                    // Each deletion is saved on its own, so an exception after some deletes leaves
                    // those rows gone while the new row is never added, and the method returns
                    // false.
                    List<Models.qmTerminalConnection> connections = db.qmTerminalConnection.Where(x => x.TerminalID == TerminalID).ToList();
                    foreach (var item in connections)
                    {
                        db.qmTerminalConnection.Remove(item);
                        db.Entry(item).State = System.Data.Entity.EntityState.Deleted;
                        db.SaveChanges();
                    }
                    #endregion
                    // Only the connection ID, terminal and user are set on the new row, and
                    // TerminalConnectionID is left for the database or the model to supply.
                    Models.qmTerminalConnection selectedConnection = new Models.qmTerminalConnection();
                    selectedConnection.ConnectionID = ConnectionID;
                    selectedConnection.TerminalID = TerminalID;
                    selectedConnection.UserID = UserID;
                    db.qmTerminalConnection.Add(selectedConnection);
                    db.Entry(selectedConnection).State = System.Data.Entity.EntityState.Added;
                    db.SaveChanges();
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }
        /// <summary>
        /// Returns DesignSource of the qmScreenDesign row whose key is TicketDesignID, read inside
        /// the context before it is disposed.
        /// </summary>
        public string GetTicketBMPAddress(int TicketDesignID)
        {
            using(QMagicEntities db = new QMagicEntities())
            {
                Models.qmScreenDesign design = db.qmScreenDesign.Find(TicketDesignID);
                return design.DesignSource;
            }
        }
        /// <summary>
        /// Lists every screen design whose DesignType is 3, copied with dates, name, source, type
        /// and ID. It returns an empty list when there are none.
        /// </summary>
        public List<Models.qmScreenDesign> GetTicketDesigns()
        {
            List<Models.qmScreenDesign> selectedTicketDesigns = new List<Models.qmScreenDesign>();
            using (QMagicEntities db = new QMagicEntities())
            {
                List<Models.qmScreenDesign> ticketDesigns = db.qmScreenDesign.Where(x => x.DesignType == 3).ToList();
                foreach (var item in ticketDesigns)
                {
                    Models.qmScreenDesign selectedTicketDesign = new Models.qmScreenDesign();
                    selectedTicketDesign.CreationDate = item.CreationDate;
                    selectedTicketDesign.DesignName = item.DesignName;
                    selectedTicketDesign.DesignSource = item.DesignSource;
                    selectedTicketDesign.DesignType = item.DesignType;
                    selectedTicketDesign.LastEditDate = item.LastEditDate;
                    selectedTicketDesign.ScreenDesignID = item.ScreenDesignID;
                    selectedTicketDesigns.Add(selectedTicketDesign);
                }
            }
            return selectedTicketDesigns;
        }
        /// <summary>
        /// Finds the displays a terminal is responsible for through its qmMDResponsibility rows,
        /// loading each display by key and copying its settings. A display appears once for each
        /// responsibility row that points to it, so two rows for the same display give two entries.
        /// </summary>
        public List<Models.qmMainDisplay> GetMainDisplaysOfTerminal(int TerminalID)
        {
            List<Models.qmMainDisplay> displayList = new List<Models.qmMainDisplay>();
            using (QMagicEntities db = new QMagicEntities())
            {
                List<Models.qmMDResponsibility> responsibilities = db.qmMDResponsibility.Where(x => x.TerminalID == TerminalID).ToList();
                foreach (var item in responsibilities)
                {
                    Models.qmMainDisplay md = db.qmMainDisplay.Find(item.MainDisplayID);
                    Models.qmMainDisplay selectedMainDisplay = new Models.qmMainDisplay();
                    selectedMainDisplay.ArabicTime = md.ArabicTime;
                    selectedMainDisplay.Contrast = md.Contrast;
                    selectedMainDisplay.FlashCount = md.FlashCount;
                    selectedMainDisplay.ImageMethod = md.ImageMethod;
                    selectedMainDisplay.MainDisplayID = md.MainDisplayID;
                    selectedMainDisplay.Model = md.Model;
                    selectedMainDisplay.Protocol = md.Protocol;
                    selectedMainDisplay.RightToLeft = md.RightToLeft;
                    selectedMainDisplay.RowID = md.RowID;
                    selectedMainDisplay.RowPiece = md.RowPiece;
                    selectedMainDisplay.ScrollMessage = md.ScrollMessage;
                    selectedMainDisplay.StandardFont = md.StandardFont;
                    // This is the display's own ArrowDirection. The per-terminal arrow stored on
                    // the responsibility row is read by GetArrowDirectionOfTerminal instead.
                    selectedMainDisplay.ArrowDirection = md.ArrowDirection;
                    selectedMainDisplay.DimmingTime = md.DimmingTime;
                    selectedMainDisplay.LogoIMG = md.LogoIMG;
                    selectedMainDisplay.ScrollMessageTime = md.ScrollMessageTime;
                    selectedMainDisplay.ShowServiceCode = md.ShowServiceCode;
                    selectedMainDisplay.ShowTerminalNo = md.ShowTerminalNo;
                    displayList.Add(selectedMainDisplay);
                }
            }
            return displayList;
        }
        /// <summary>
        /// Returns a copy of the responsibility row that links this terminal to this display,
        /// including its per-terminal ArrowDirection.
        /// </summary>
        public Models.qmMDResponsibility GetArrowDirectionOfTerminal(int TerminalID, int MainDisplayID)
        {
            Models.qmMDResponsibility arrowDirection = new Models.qmMDResponsibility();
            using(QMagicEntities db = new QMagicEntities())
            {
                // The two chained Where calls combine as an AND, so the row must match both the
                // terminal and the display, and the first match is used.
                Models.qmMDResponsibility selected = db.qmMDResponsibility.Where(x => x.TerminalID == TerminalID).Where(x => x.MainDisplayID == MainDisplayID).FirstOrDefault();
                arrowDirection.ArrowDirection = selected.ArrowDirection;
                arrowDirection.FakeID = selected.FakeID;
                arrowDirection.MainDisplayID = selected.MainDisplayID;
                arrowDirection.MDResponsibilityID = selected.MDResponsibilityID;
                arrowDirection.TerminalID = selected.TerminalID;
            }
            return arrowDirection;
        }
        /// <summary>
        /// Returns the ten tickets called last at this terminal, the latest call first.
        /// </summary>
        public List<Models.qmTicket> GetLastTenTicketFromTerminal(int TerminalID)
        {
            List<Models.qmTicket> selectedTickets = new List<Models.qmTicket>();
            using (QMagicEntities db = new QMagicEntities())
            {
                // Filtering, ordering and Take(10) all run in the database query, so at most ten
                // rows are read. A terminal with fewer called tickets gives a shorter list, and
                // one with none gives an empty list.
                List<Models.qmTicket> tickets = db.qmTicket.Where(x => x.CalledTerminalID == TerminalID).OrderByDescending(x => x.CallingTime).Take(10).ToList();
                foreach (var ticket in tickets)
                {
                    // Each copy holds ten fields, and it leaves out CalledUserID, IsPrinted,
                    // SegmentID and the other fields that GetTicket copies.
                    Models.qmTicket selectedTicket = new Models.qmTicket();
                    selectedTicket.BranchID = ticket.BranchID;
                    selectedTicket.CalledTerminalID = ticket.CalledTerminalID;
                    selectedTicket.CallingTime = ticket.CallingTime;
                    selectedTicket.NoShow = ticket.NoShow;
                    selectedTicket.PrintTime = ticket.PrintTime;
                    selectedTicket.ServiceID = ticket.ServiceID;
                    selectedTicket.TicketID = ticket.TicketID;
                    selectedTicket.TicketNote = ticket.TicketNote;
                    selectedTicket.TicketNumber = ticket.TicketNumber;
                    selectedTicket.TicketPrefix = ticket.TicketPrefix;
                    selectedTickets.Add(selectedTicket);
                }
            }
            return selectedTickets;
        }
    }
}
