/*
 * Exposes a GET action that returns the last called ticket for a terminal ID, handing the lookup
 * wholly to a new data service.
 */
using Dorrabex.QMagic.WebApi.Helpers;
using Dorrabex.QMagic.WebApi.Models;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    public class GetLastCalledTicketByTerminalController : BaseApiController
    {
        [HttpGet]
        public qmTicket GetLastCalledTicketByTerminal (int TerminalID)
        {
            var dataService = new QMagicDataService();
            return dataService.GetLastCalledTicketByTerminal(TerminalID);
        }
    }
}
