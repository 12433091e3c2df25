/*
 * Handles a PUT that passes a ticket ID to the data service's reset call and returns its success
 * flag.
 */
using Dorrabex.QMagic.WebApi.Helpers;
using Dorrabex.QMagic.WebApi.Models;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    public class ResetTicketsController : BaseApiController
    {
        [HttpPut]
        // PUT: api/ResetTickets
        public bool ResetTickets (int TicketID)
        {
            var dataService = new QMagicDataService();
            return dataService.ResetTickets(TicketID);
        }
    }
}
