/*
 * Returns the parked tickets the data service lists for a terminal ID, forwarding the ID unchanged
 * and returning the list as the GET response.
 */
using System.Collections.Generic;
using Dorrabex.QMagic.WebApi.Helpers;
using Dorrabex.QMagic.WebApi.Models;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    public class MyParkedTicketsController : BaseApiController
    {
        [HttpGet]
        // GET: api/MyParkedTickets
        public List<qmTicket> MyParkedTickets(int TerminalID)
        {
            var dataService = new QMagicDataService();
            return dataService.MyParkedTickets(TerminalID);
        }
    }
}
