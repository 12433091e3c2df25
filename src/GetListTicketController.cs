/*
 * Lists tickets for a service and segment pair by handing both IDs to a new data service and
 * returning its list as the GET response.
 */
using System.Collections.Generic;
using Dorrabex.QMagic.WebApi.Helpers;
using Dorrabex.QMagic.WebApi.Models;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    public class GetListTicketController : BaseApiController
    {
        [HttpGet]
        // GET: api/GetListTicket
        public List<qmTicket> GetListTicket (int ServiceID, int SegmentID)
        {
            var dataService = new QMagicDataService();
            return dataService.GetListTicket(ServiceID, SegmentID);
        }
    }
}
