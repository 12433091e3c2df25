/*
 * Handles a POST that requests a mobile ticket from the data service for a service, segment,
 * branch and customer; ATRID may be null.
 */
using Dorrabex.QMagic.WebApi.Helpers;
using Dorrabex.QMagic.WebApi.Models;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    public class PrintMobileTicketController : BaseApiController
    {
        // POST: api/PrintMobileTicket
        [HttpPost]
        public qmTicket PrintMobileTicket (int ServiceID, int SegmentID, int BranchID, int CustomerID, int? ATRID)
        {
            var dataService = new QMagicDataService();
            return dataService.PrintMobileTicket(ServiceID, SegmentID, BranchID, CustomerID, ATRID);
        }
    }
}
