/*
 * Returns a kiosk by ID as a new qmKiosk holding a copy of eight of its fields.
 */
using Dorrabex.QMagic.WebApi.Helpers;
using Dorrabex.QMagic.WebApi.Models;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    /// <summary>
    /// Web API Controllers
    /// </summary>
    public class GetKioskByIDController : BaseApiController
    {
        [HttpGet]
        public qmKiosk Get(int KioskID)
        {
            qmKiosk qmKioskForSend = new qmKiosk();
            // KioskID 0 skips the database entirely; both this case and an unknown ID return an
            // empty qmKiosk with default values rather than null.
            if (KioskID != 0)
            {
                using (QMagicEntities db = new QMagicEntities())
                {
                    var kiosk = db.qmKiosk.Where(x => x.KioskID == KioskID).FirstOrDefault();
                    if (kiosk != null && kiosk.KioskID != 0)
                    {
                        // Only these fields are copied, so the reply never holds the tracked
                        // entity or anything it references.
                        qmKioskForSend.BranchID = kiosk.BranchID;
                        qmKioskForSend.IPAddress = kiosk.IPAddress;
                        qmKioskForSend.KioskID = kiosk.KioskID;
                        qmKioskForSend.KioskLocation = kiosk.KioskLocation;
                        qmKioskForSend.KioskName = kiosk.KioskName;
                        qmKioskForSend.PortNumber = kiosk.PortNumber;
                        qmKioskForSend.QoSLock = kiosk.QoSLock;
                        qmKioskForSend.ScreenDesignID =kiosk.ScreenDesignID;
                    }
                }
            }
            return qmKioskForSend;
        }
    }
}
