/*
 * Passes an appointment ID and unique ID to the data service's appointment print call and returns
 * its ticket; though named Get, the action answers POST only.
 */
using Dorrabex.QMagic.WebApi.Helpers;
using Dorrabex.QMagic.WebApi.Models;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    public class PrintAppointmentTicketController : BaseApiController
    {
        [HttpPost]
        // POST: api/PrintAppointmentTicket
        public qmTicket Get(int AppointmentID, string UniqueID)
        {
            var dataService = new QMagicDataService();
            return dataService.PrintAppointmentTicket(AppointmentID, UniqueID);
        }
    }
}
