/*
 * Prints a dedicated ticket with a caller-given prefix and number through the data service,
 * offering two POST overloads.
 */
using System.Web.Http;
using Dorrabex.QMagic.WebApi.Helpers;
using Dorrabex.QMagic.WebApi.Models;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    public class PrintDedicatedTicketController : BaseApiController
    {
        /// <summary>
        /// One service instance is shared by both actions of a controller instance.
        /// </summary>
        private readonly QMagicDataService dataService = new QMagicDataService();

        // POST: api/PrintDedicatedTicket
        [HttpPost]
        public qmTicket Post(int serviceId,int segmentId, int branchId,  string ticketPrefix,  int ticketNumber)
        {
            // The short overload passes null for atrId and customerID, so callers without those
            // IDs go through the same call as the full overload below.
            return dataService.PrintDedicatedTicket(serviceId, segmentId, branchId, null, null, ticketPrefix, ticketNumber);
        }

        // POST: api/PrintDedicatedTicket
        [HttpPost]
        public qmTicket Post(int serviceId,int segmentId, int branchId,  int? atrId, int? customerID, string ticketPrefix,  int ticketNumber)
        {
            return dataService.PrintDedicatedTicket(serviceId, segmentId, branchId, atrId, customerID, ticketPrefix, ticketNumber);
        }
    }
}
