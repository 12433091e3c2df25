/*
 * Web API PUT endpoint that forwards TicketID to the data service's TicketNoShow and returns its
 * bool result unchanged.
 */
using Dorrabex.QMagic.WebApi.Helpers;
using Dorrabex.QMagic.WebApi.Models;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    public class TicketNoShowController : BaseApiController
    {
        [HttpPut]
        public bool TicketNoShow(int TicketID)
        {
            var dataService = new QMagicDataService();
            return dataService.TicketNoShow(TicketID);
        }
    }
}
