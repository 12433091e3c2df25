/*
 * Returns the integer the data service computes as the waiting queue for a service, segment and
 * branch, forwarding all three IDs.
 */
using Dorrabex.QMagic.WebApi.Helpers;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    public class GetWaitingQueueController : BaseApiController
    {
        [HttpGet]
        // GET: api/GetWaitingQueue
        public int Get(int ServiceID, int SegmentID, int BranchID)
        {
            var dataService = new QMagicDataService();
            return dataService.GetWaitingQueue(ServiceID, SegmentID, BranchID);
        }
    }
}
