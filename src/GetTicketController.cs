/*
 * Answers a GET with the single ticket the data service finds for TicketID, using a new service
 * per request.
 */
using Dorrabex.QMagic.WebApi.Helpers;
using Dorrabex.QMagic.WebApi.Models;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    public class GetTicketController : BaseApiController
    {
        [HttpGet]
        // GET: api/GetTicket
        public qmTicket Get (int TicketID)
        {
            var dataService = new QMagicDataService();
            return dataService.GetTicket(TicketID);
        }
    }
}
