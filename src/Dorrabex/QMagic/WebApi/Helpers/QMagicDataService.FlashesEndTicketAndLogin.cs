/*
 * Provides data operations on the service for main-display flash history, ending tickets, reading
 * configuration and user login. Every method opens its own QMagicEntities context and disposes it
 * before returning. EndTicket gathers the ticket, configuration and customer through GetTicket,
 * GetConfig and GetCustomer, picks a device token, and passes it to EndTicketMethod.
 * EndTicketMethod stamps the end time and may send a push notification using configuration values.
 * GetLastFlashedInfo both reads and prunes the flash history of one display.
 */
using Dorrabex.QMagic.WebApi.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace Dorrabex.QMagic.WebApi.Helpers
{
    public partial class QMagicDataService : IQMagicDataService
    {
        /// <summary>
        /// Returns the newest GetCount flashes of a display, highest MainDisplayFlashID first, and
        /// deletes older rows beyond GetCount + 2. Example: GetCount 3 with IDs 1 to 7 returns 7,
        /// 6, 5, keeps 4 and 3 as well, and deletes 2 and 1.
        /// </summary>
        public List<qmMainDisplayFlash> GetLastFlashedInfo(int MainDisplayID, int GetCount)
        {
            List<qmMainDisplayFlash> sortedList = new List<qmMainDisplayFlash>();
            using (QMagicEntities db = new QMagicEntities())
            {
                List<qmMainDisplayFlash> list = db.qmMainDisplayFlash.Where(x => x.MainDisplayID == MainDisplayID).OrderByDescending(x => x.MainDisplayFlashID).Take(GetCount).ToList();
                foreach (qmMainDisplayFlash item in list)
                {
                    // Field values are copied into new objects, so the returned items are not tied
                    // to the context disposed at the end of the using block.
                    qmMainDisplayFlash flash = new qmMainDisplayFlash
                    {
                        ArrowDirection = item.ArrowDirection,
                        MainDisplayFlashID = item.MainDisplayFlashID,
                        MainDisplayID = item.MainDisplayID,
                        TerminalID = item.TerminalID,
                        TicketID = item.TicketID
                    };
                    sortedList.Add(flash);
                }


                // Skipping GetCount + 2 rather than GetCount keeps two rows beyond those returned;
                // when there are no more rows than that, nothing is deleted and no save is made.
                List<qmMainDisplayFlash> removeList = db.qmMainDisplayFlash.Where(x => x.MainDisplayID == MainDisplayID).OrderByDescending(x => x.MainDisplayFlashID).Skip(GetCount + 2).ToList();

                if (removeList.Count() > 0)
                {
                    db.qmMainDisplayFlash.RemoveRange(removeList);
                    db.SaveChanges();
                }
            }
            return sortedList.OrderByDescending(x => x.MainDisplayFlashID).ToList();
        }

        /// <summary>
        /// Inserts a new flash row from four fields of the argument; MainDisplayFlashID is left
        /// unset on the new object. Returns true whenever SaveChanges completes without throwing.
        /// </summary>
        public bool SaveMainDisplayFlash(qmMainDisplayFlash MainDisplayFlash)
        {
            using (QMagicEntities db = new QMagicEntities())
            {
                db.qmMainDisplayFlash.Add(new qmMainDisplayFlash
                {
                    ArrowDirection = MainDisplayFlash.ArrowDirection,
                    MainDisplayID = MainDisplayFlash.MainDisplayID,
                    TerminalID = MainDisplayFlash.TerminalID,
                    TicketID = MainDisplayFlash.TicketID
                });

                db.SaveChanges();
            }
            return true;
        }

        /// <summary>
        /// Returns false for TicketID 0 or an unknown ticket. Otherwise it sets EndTime to local
        /// time and returns true only if SaveChanges reports exactly one affected row.
        /// </summary>
        public bool EndTicketMethod(int TicketID, bool MobileTicketingEnabled,string DeviceToken)
        {
            if (TicketID != 0)
            {
                using (QMagicEntities db = new QMagicEntities())
                {
                    qmTicket Ticket = db.qmTicket.Find(TicketID);
                    if (Ticket == null) return false;

                    Ticket.EndTime = DateTime.Now;

                    db.Entry(Ticket).State = System.Data.Entity.EntityState.Modified;

                    if (db.SaveChanges() == 1)
                    {
                        // The end time is already saved here, so an exception from reading the
                        // configuration or sending the notification reaches the caller after the
                        // ticket has been ended.
                        qmConfig Settings = GetConfig();

                        //send mobile if necessary
                        if (MobileTicketingEnabled)
                        {
                            if (DeviceToken != "")
                            {
                                var gcmPushMessage = new Notification { serverKey = Settings.MobileServerKey, senderId = Settings.MobileSenderID };
                                gcmPushMessage.SendNotification(DeviceToken, Settings.MobileTitle, Settings.MobileDescription);

                            }
                        }

                        return true;
                    }
                    return false;
                }
            }
            else return false;
            
        }

        /// <summary>
        /// Resolves the customer's device token and ends the ticket. Notification is driven by
        /// Settings.MobileFeedbackOn, and is only possible with a token. Example: DeviceToken ""
        /// with DeviceToken2 "abc" sends to "abc"; DeviceToken "x" sends to "x".
        /// </summary>
        public bool EndTicket(int TicketID, bool MobileTicketingEnabled, string DeviceToken)
        {
            if (TicketID != 0)
            {
                qmTicket ticket = GetTicket(TicketID);
                qmConfig Settings = GetConfig();
                bool result = false;
                // A ticket without a customer, or with CustomerID 0, is ended with notification
                // switched off.
                if (ticket.CustomerID!=null && ticket.CustomerID!=0)
                {
                    qmCustomer customer = GetCustomer(Convert.ToInt32(ticket.CustomerID));
                    if (customer.DeviceToken != null || customer.DeviceToken2 != null) {
                        if (customer.DeviceToken != "" || customer.DeviceToken2 != "")
                        {
                            // When the primary token is null or empty, the secondary token is
                            // used, and it may itself be empty.
                            if (string.IsNullOrEmpty(customer.DeviceToken))
                            {
                                result = EndTicketMethod(ticket.TicketID, Convert.ToBoolean(Settings.MobileFeedbackOn), customer.DeviceToken2);
                            }
                            else if (customer.DeviceToken != null)
                            {
                                result = EndTicketMethod(ticket.TicketID, Convert.ToBoolean(Settings.MobileFeedbackOn), customer.DeviceToken);
                            }
                            else 
                            {
                                result = EndTicketMethod(ticket.TicketID, Convert.ToBoolean(Settings.MobileFeedbackOn), "");
                            }
                        }
                        else result = EndTicketMethod(ticket.TicketID, false, "");
                    }
                    else result = EndTicketMethod(ticket.TicketID, false, "");
                }
                else result = EndTicketMethod(ticket.TicketID, false, "");

                return result;

            }
            else return false;
        }
        /// <summary>
        /// Returns the first configuration row, or null when the table is empty.
        /// </summary>
        public qmConfig GetConfig()
        {
            using (QMagicEntities db = new QMagicEntities())
            {
                return db.qmConfig.FirstOrDefault<qmConfig>();
            }
        }
        /// <summary>
        /// Matches the username and password by direct equality. When no user matches, the result
        /// is a new qmUser with default field values, not null.
        /// </summary>
        public qmUser LoginUser(string Username, string Password)
        {
            qmUser result = new qmUser();
            using (QMagicEntities db = new QMagicEntities())
            {
                qmUser user = db.qmUser.Where(x => x.Username == Username).Where(y => y.Password == Password).FirstOrDefault();
                if (user != null) //once there is a result
                {
                    result.CorporateNumber = user.CorporateNumber;
                    result.CreatedUserID = user.CreatedUserID;
                    result.CreationDate = user.CreationDate;
                    result.FullName = user.FullName;
                    result.Gender = user.Gender;
                    result.Password = user.Password;
                    result.ProfilePicture = user.ProfilePicture;
                    result.UserID = user.UserID;
                    result.Username = user.Username;
                    result.UserRoleID = user.UserRoleID;
                }
            }
            return result;
        }
    }
}
