/*
 * Issues the next ticket for a service, segment and branch via the data service, with two POST
 * overloads that differ only in the optional IDs.
 */
using Dorrabex.QMagic.WebApi.Helpers;
using Dorrabex.QMagic.WebApi.Models;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    public class PrintNextTicketController : BaseApiController
    {
        private readonly QMagicDataService dataService = new QMagicDataService();

        // POST: api/PrintNextTicket
        [HttpPost]
        public qmTicket Post(int serviceId, int segmentId, int branchId)
        {
            // Without atrId and customerID, both are passed as null to the same service call.
            return dataService.PrintNextTicket(serviceId, segmentId, branchId, null, null);
        }

        // POST: api/PrintNextTicket
        [HttpPost]
        public qmTicket Post(int serviceId, int segmentId, int branchId, int? atrId, int? customerID)
        {
            return dataService.PrintNextTicket(serviceId, segmentId, branchId, atrId, customerID);
        }
    }
}
