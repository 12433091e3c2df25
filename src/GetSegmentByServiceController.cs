/*
 * Returns the segments the data service links to a service ID; this action only forwards the ID
 * and returns the resulting list unchanged.
 */
using Dorrabex.QMagic.WebApi.Helpers;
using Dorrabex.QMagic.WebApi.Models;
using System.Collections.Generic;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    public class GetSegmentByServiceController : BaseApiController
    {
        [HttpGet]
        // GET: api/GetSegmentByService
        public List<qmSegment> Get(int ServiceID)
        {
            var dataService = new QMagicDataService();
            return dataService.GetSegmentByService(ServiceID);
        }
    }
}
