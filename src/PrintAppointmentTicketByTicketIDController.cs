/*
 * Handles a POST for an appointment ticket identified by TicketID and returns the ticket the data
 * service produces; though named Get, the action answers POST only.
 */
using Dorrabex.QMagic.WebApi.Helpers;
using Dorrabex.QMagic.WebApi.Models;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    public class PrintAppointmentTicketByTicketIDController : BaseApiController
    {
        [HttpPost]
        // POST: api/PrintAppointmentTicketByTicketID
        public qmTicket Get(int TicketID)
        {
            var dataService = new QMagicDataService();
            return dataService.PrintAppointmentTicketByTicketID(TicketID);
        }
    }
}
