/*
 * Finishes a ticket by forwarding its ID, the mobile ticketing flag and the device token to
 * QMagicDataService.EndTicket; the boolean it returns goes back to the caller as is.
 */
using Dorrabex.QMagic.WebApi.Helpers;
using Dorrabex.QMagic.WebApi.Models;
using System.Web;
using System.Web.Http;
using System.Net.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    /// <summary>
    /// Web API Controllers
    /// </summary>
    public class EndTicketController : BaseApiController
    {
        #region PUT
        /// <summary>
        /// Temas ederken kesilir veya sonlandırılır
        /// </summary>
        [HttpPut]
        public bool EndTicket(int TicketID, bool MobileTicketingEnabled, string DeviceToken)
        {
            QMagicDataService dataService = new QMagicDataService();
            return dataService.EndTicket(TicketID, MobileTicketingEnabled, DeviceToken);
        }
        #endregion
    }
}
