/*
 * Returns the ticket list the data service builds for a terminal ID; this action adds no
 * filtering, so the number of tickets depends entirely on that service.
 */
using System.Collections.Generic;
using Dorrabex.QMagic.WebApi.Helpers;
using Dorrabex.QMagic.WebApi.Models;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    public class GetLastTenTicketFromTerminalController : BaseApiController
    {
        [HttpGet]
        // GET: api/GetLastTenTicketFromTerminal
        public List<qmTicket> GetLastTenTicketFromTerminal (int TerminalID)
        {
            var dataService = new QMagicDataService();
            return dataService.GetLastTenTicketFromTerminal(TerminalID);
        }
    }
}
