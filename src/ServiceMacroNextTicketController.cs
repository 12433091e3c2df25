/*
 * Web API GET endpoint that returns the tickets produced by a service macro for a terminal,
 * passing MacroID through unchanged, null included.
 */
using Dorrabex.QMagic.WebApi.Helpers;
using Dorrabex.QMagic.WebApi.Models;
using System.Collections.Generic;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    public class ServiceMacroNextTicketController : BaseApiController
    {
        [HttpGet]
        public List<qmTicket> Get(int TerminalID, int? MacroID)
        {
            var dataService = new QMagicDataService();
            return dataService.ServiceMacroNextTicket(TerminalID, MacroID);
        }
    }
}
