/*
 * Handles a POST that asks the data service to park a ticket at a terminal and returns the
 * service's success flag.
 */
using Dorrabex.QMagic.WebApi.Helpers;
using Dorrabex.QMagic.WebApi.Models;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    public class ParkTicketController : BaseApiController
    {
        [HttpPost]
        //POST: api/ParkTicket
        public bool ParkTicket (int TicketID, int TerminalID)
        {
            var dataService = new QMagicDataService();
            return dataService.ParkTicket(TicketID, TerminalID);
        }
    }
}
