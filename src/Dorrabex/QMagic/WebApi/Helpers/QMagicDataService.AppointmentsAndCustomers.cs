/*
 * Reads and updates queue records, using a new QMagicEntities context in each method and copying
 * found rows into new objects before the context is disposed. The print methods look up a ticket,
 * mark it printed, save it and return a copy with IsPrinted set. The customer lookups return an
 * empty customer when nothing matches, and the branch and design lookups copy the row found by
 * key. GetAppointmentsByCustomerID returns today's unprinted, uncalled appointment tickets that
 * pass a check-in window test. CalculateWaitingTimes averages print-to-call time over recent
 * called tickets and writes the mean back to the segment, so the methods share no state except the
 * database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Dorrabex.QMagic.WebApi.Models;
using Dorrabex.QMagic.WebApi.XTO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using System.Data.Entity;
using Dorrabex.QMagic.WebApi.Infrastructure;

namespace Dorrabex.QMagic.WebApi.Helpers
{
    public partial class QMagicDataService : IQMagicDataService
    {
#region Generic Functions

        /// <summary>
        /// Finds the customer by UniqueID, then that customer's newest ticket (highest TicketID)
        /// for the appointment. If either is missing it returns an empty ticket and saves nothing;
        /// otherwise it flags the stored row as printed.
        /// </summary>
        public qmTicket PrintAppointmentTicket(int AppointmentID, string UniqueID)
        {
            qmTicket ticket = new qmTicket();

            using (QMagicEntities entities = new QMagicEntities())
            {
                qmCustomer customer = entities.qmCustomer.Where(x => x.UniqueID == UniqueID).FirstOrDefault();
                if (customer == null) return ticket;
                qmTicket app = entities.qmTicket.Where(x => x.CustomerID == customer.CustomerID).Where(x => x.AppointmentID == AppointmentID).OrderByDescending(x => x.TicketID).FirstOrDefault();
                if (app == null) return ticket;

                // Builds a new object rather than returning the tracked entity, so the caller gets
                // plain values after the context is disposed; IsPrinted is set to true here to
                // match the update saved below.
                ticket = new qmTicket
                {
                    TicketID = app.TicketID,
                    AppointmentID = app.AppointmentID,
                    AutoTransferRuleID = app.AutoTransferRuleID,
                    BranchID = app.BranchID,
                    CalledTerminalID = app.CalledTerminalID,
                    CalledUserID = app.CalledUserID,
                    CallingTime = app.CallingTime,
                    CustomerID = app.CustomerID,
                    EndTime = app.EndTime,
                    IsPrinted = true,
                    NoShow = app.NoShow,
                    PrintTime = app.PrintTime,
                    SegmentID = app.SegmentID,
                    TicketPrefix = app.TicketPrefix,
                    TicketNumber = app.TicketNumber,
                    TicketNote = app.TicketNote,
                    ServiceID = app.ServiceID
                };

                app.IsPrinted = true;
                // Marking the entry Modified makes SaveChanges write the row even if change
                // tracking did not register the IsPrinted assignment.
                entities.Entry(app).State = EntityState.Modified;
                entities.SaveChanges();
            }

            return ticket;
        }

        /// <summary>
        /// Marks the ticket with this key as printed and returns a copy. Any exception is swallowed
        /// and yields an empty qmTicket; that includes an unknown TicketID, because Find then
        /// returns null and the next line throws.
        /// </summary>
        public qmTicket PrintAppointmentTicketByTicketID(int TicketID)
        {
            qmTicket result = new qmTicket();
            try
            {
                using (QMagicEntities entities = new QMagicEntities())
                {
                    qmTicket ticket = entities.qmTicket.Find(TicketID);
                    ticket.IsPrinted = true;
                    entities.Entry(ticket).State = EntityState.Modified;
                    // The save runs before the copy is built, so a failing save leaves the result
                    // empty instead of reporting a ticket as printed.
                    entities.SaveChanges();
                    result = new qmTicket
                    {
                        TicketID = ticket.TicketID,
                        AppointmentID = ticket.AppointmentID,
                        AutoTransferRuleID = ticket.AutoTransferRuleID,
                        BranchID = ticket.BranchID,
                        CalledTerminalID = ticket.CalledTerminalID,
                        CalledUserID = ticket.CalledUserID,
                        CallingTime = ticket.CallingTime,
                        CustomerID = ticket.CustomerID,
                        EndTime = ticket.EndTime,
                        IsPrinted = true,
                        NoShow = ticket.NoShow,
                        PrintTime = ticket.PrintTime,
                        SegmentID = ticket.SegmentID,
                        TicketPrefix = ticket.TicketPrefix,
                        TicketNumber = ticket.TicketNumber,
                        TicketNote = ticket.TicketNote,
                        ServiceID = ticket.ServiceID
                    };
                }
            }
            catch (Exception)
            {

            }


            return result;
        }//PrintAppointmentTicketByTicketID

        /// <summary>
        /// Looks the customer up by primary key and returns an empty qmCustomer when none exists.
        /// The copy includes Password and both device tokens.
        /// </summary>
        public qmCustomer GetCustomer(int CustomerID)
        {
            qmCustomer result = new qmCustomer();
            using (QMagicEntities entities = new QMagicEntities())
            {
                qmCustomer search = entities.qmCustomer.Find(CustomerID);
                if (search == null) return result;
                result = new qmCustomer
                {
                    Address = search.Address,
                    CustomerID = search.CustomerID,
                    Country = search.Country,
                    DeviceToken = search.DeviceToken,
                    DeviceToken2 = search.DeviceToken2,
                    EMail = search.EMail,
                    GeneralNote = search.GeneralNote,
                    Name = search.Name,
                    Password = search.Password,
                    Phone = search.Phone,
                    Surname = search.Surname,
                    UniqueID = search.UniqueID
                };
            }

            return result;
        }

        /// <summary>
        /// Copies the branch row found by primary key into a new object.
        /// </summary>
        public qmBranch GetBranch(int BranchID)
        {
            qmBranch result = new qmBranch();
            using (QMagicEntities entities = new QMagicEntities())
            {
                qmBranch search = entities.qmBranch.Find(BranchID);
                result = new qmBranch
                {
                    BranchCode = search.BranchCode,
                    BranchID = search.BranchID,
                    BranchName = search.BranchName,
                    CentralBranchID = search.CentralBranchID,
                    CreationDate = search.CreationDate,
                    IPAddress = search.IPAddress,
                    PortNumber = search.PortNumber
                };
            }

            return result;
        }

        /// <summary>
        /// Copies the qmScreenDesign row found by primary key, including its DesignSource.
        /// </summary>
        public qmScreenDesign GetTicketDesign(int DesignID)
        {
            qmScreenDesign result = new qmScreenDesign();
            using (QMagicEntities entities = new QMagicEntities())
            {
                qmScreenDesign search = entities.qmScreenDesign.Find(DesignID);
                result = new qmScreenDesign
                {
                    CreationDate = search.CreationDate,
                    DesignName = search.DesignName,
                    DesignSource = search.DesignSource,
                    DesignType = search.DesignType,
                    LastEditDate = search.LastEditDate,
                    ScreenDesignID = search.ScreenDesignID
                };
            }

            return result;
        }

        /// <summary>
        /// Overwrites the four mobile push settings on the qmConfig row whose key is 1. It returns
        /// true after the save, and any exception from the lookup or the save propagates to the
        /// caller.
        /// </summary>
        public bool SaveMobileConfig(string ServerKey, string SenderID, string Title, string Content)
        {
            using (QMagicEntities entities = new QMagicEntities())
            {
                qmConfig search = entities.qmConfig.Find(1);
                search.MobileServerKey = ServerKey;
                search.MobileSenderID = SenderID;
                search.MobileTitle = Title;
                search.MobileDescription = Content;
                entities.Entry(search).State = EntityState.Modified;
                entities.SaveChanges();
            }

            return true;
        }

        /// <summary>
        /// Takes the first customer whose UniqueID matches and returns an empty qmCustomer when
        /// there is none.
        /// </summary>
        public qmCustomer GetCustomerByUniqueID(string UniqueID)
        {
            qmCustomer result = new qmCustomer();
            using (QMagicEntities entities = new QMagicEntities())
            {
                qmCustomer search = entities.qmCustomer.Where(x => x.UniqueID == UniqueID).FirstOrDefault();
                if(search!=null)
                {
                    result = new qmCustomer
                    {
                        UniqueID = search.UniqueID,
                        Address = search.Address,
                        Country = search.Country,
                        CustomerID = search.CustomerID,
                        DeviceToken = search.DeviceToken,
                        DeviceToken2 = search.DeviceToken2,
                        EMail = search.EMail,
                        GeneralNote = search.GeneralNote,
                        Name = search.Name,
                        Password = search.Password,
                        Phone = search.Phone,
                        Surname = search.Surname
                    };
                }
            }

            return result;
        }

        /// <summary>
        /// The query keeps this customer's tickets that belong to an appointment, have no calling
        /// time, user or terminal, are not yet printed, and have a PrintTime falling on today's
        /// date. Each remaining ticket is then tested against its appointment's CheckInTime.
        /// </summary>
        public List<qmTicket> GetAppointmentsByCustomerID(int CustomerID)
        {
            List<qmTicket> result = new List<qmTicket>();
            using (QMagicEntities entities = new QMagicEntities())
            {
                List<qmTicket> list = entities.qmTicket.Where(x => x.CustomerID == CustomerID)
                    .Where(x => x.CallingTime == null && x.CalledUserID == null && x.CalledTerminalID == null && x.AppointmentID != null)
                    .Where(x => x.IsPrinted == null || x.IsPrinted == false)
                    .Where(x => x.PrintTime.Day == DateTime.Now.Day && x.PrintTime.Month == DateTime.Now.Month && x.PrintTime.Year == DateTime.Now.Year)
                    .ToList();

                //Lets filter the tickets now

                foreach (qmTicket item in list)
                {
                    // The appointment's CheckInTime is handled as a number of minutes.
                    qmAppointment app = entities.qmAppointment.Find(item.AppointmentID);
                    int checkInMinutes = app.CheckInTime;
                    int hour = item.PrintTime.Hour;
                    // Splits CheckInTime into whole hours and a remainder. For example,
                    // CheckInTime 90 with PrintTime 14:40 runs the loop once, leaving
                    // checkInMinutes 30 and hour 13.
                    for (int a = 0; a < app.CheckInTime / 60; a++)
                    {
                        checkInMinutes = checkInMinutes - 60;
                        hour = hour - 1;
                    }

                    // Applies only when the print minute exceeds the remainder. In the example 40
                    // > 30, so the ticket is skipped at 12:xx (hour before 13) and at 15:xx (after
                    // 14), while 13:xx and 14:xx continue to the next check.
                    if (item.PrintTime.Minute > checkInMinutes)
                    {
                        if (DateTime.Now.Hour < hour)
                        {
                            continue;
                        }
                        else
                        {
                            if (DateTime.Now.Hour > item.PrintTime.Hour)
                            {
                                continue;
                            }
                        }
                    }

                    // Only tickets whose PrintTime has not yet passed are copied into the result.
                    if (DateTime.Now < item.PrintTime)
                    {
                        qmTicket appointment = new qmTicket
                        {
                            AppointmentID = item.AppointmentID,
                            CalledTerminalID = item.CalledTerminalID,
                            AutoTransferRuleID = item.AutoTransferRuleID,
                            BranchID = item.BranchID,
                            CalledUserID = item.CalledUserID,
                            CallingTime = item.CallingTime,
                            CustomerID = item.CustomerID,
                            EndTime = item.EndTime,
                            IsPrinted = item.IsPrinted,
                            NoShow = item.NoShow,
                            PrintTime = item.PrintTime,
                            SegmentID = item.SegmentID,
                            ServiceID = item.ServiceID,
                            TicketPrefix = item.TicketPrefix,
                            TicketNumber = item.TicketNumber,
                            TicketNote = item.TicketNote,
                            TicketID = item.TicketID
                        };

                        result.Add(appointment);
                    }

                }

            }

            return result;
        }

        /// <summary>
        /// Averages CallingTime minus PrintTime over at most the 100 called tickets with the
        /// highest TicketID in the segment, then stores that mean on the segment.
        /// </summary>
        public TimeSpan CalculateWaitingTimes(int SegmentID)
        {
            TimeSpan total = new TimeSpan();
            using (QMagicEntities entities = new QMagicEntities())
            {
                List<qmTicket> tickets = entities.qmTicket.Where(x => x.SegmentID == SegmentID && x.CallingTime != null).OrderByDescending(x => x.TicketID).Take(100).ToList();

                foreach (qmTicket item in tickets)
                {
                    // CallingTime is nullable; the query has already excluded nulls, so
                    // Convert.ToDateTime receives a value.
                    TimeSpan span = Convert.ToDateTime(item.CallingTime) - item.PrintTime;
                    total = total + span;
                }

                //Lets calculate the mean values
                TimeSpan result = new TimeSpan();
                // A total of zero or less yields zero. This also covers a segment with no called
                // tickets, where the count is zero and dividing would throw.
                if (total.Ticks > 0)
                {
                    // For example, waits of 4, 6 and 8 minutes total 18 minutes, giving a mean of
                    // 6 minutes.
                    result = new TimeSpan(total.Ticks / tickets.Count);
                    // Drops whole days and keeps only the remaining hours and minutes, so a mean
                    // of 1 day 2 hours becomes 2 hours.
                    if (result.Days > 0)
                    {
                        result = result.Subtract(new TimeSpan(result.Days, 0, 0, 0));
                    }

                    if (result.Ticks < 0)
                    {
                        result = new TimeSpan(result.Ticks * -1);
                    }
                }
                else
                {
                    result = new TimeSpan(0);
                }

                qmSegment segment = entities.qmSegment.Find(SegmentID);
                // When the segment does not exist, the mean is still returned but nothing is
                // stored.
                if (segment == null) return result;
                // Every call overwrites AvgWaitingTime, so each GET through the controller also
                // writes to the database.
                segment.AvgWaitingTime = result;
                entities.Entry(segment).State = EntityState.Modified;
                entities.SaveChanges();
                return result;
            }
        }

#endregion
    }
}
