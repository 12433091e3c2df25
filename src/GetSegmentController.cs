/*
 * Answers a GET with the single segment the data service finds for SegmentID, using a new service
 * for each call.
 */
using Dorrabex.QMagic.WebApi.Helpers;
using Dorrabex.QMagic.WebApi.Models;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    public class GetSegmentController : BaseApiController
    {
        [HttpGet]
        // GET: api/GetSegment
        public qmSegment Get (int SegmentID)
        {
            var dataService = new QMagicDataService();
            return dataService.GetSegment(SegmentID);
        }
    }
}
