/*
 * Lists the parked tickets the data service reports for a terminal ID, creating a fresh service
 * for each request and returning its list directly.
 */
using System.Collections.Generic;
using Dorrabex.QMagic.WebApi.Helpers;
using Dorrabex.QMagic.WebApi.Models;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    public class GetParkedTicketListController : BaseApiController
    {
        [HttpGet]
        // GET: api/GetParkedTicketList
        public List<qmTicket> GetParkedTicketList (int TerminalID)
        {
            var dataService = new QMagicDataService();
            return dataService.GetParkedTicketList(TerminalID);
        }
    }
}
