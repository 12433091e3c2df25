/*
 * Answers an HTTP GET by asking the data service for a segment's mean waiting time, which the
 * service also stores on that segment.
 */
using Dorrabex.QMagic.WebApi.Helpers;
using System;
using System.Web;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    public class CalculateWaitingTimesController : BaseApiController
    {
        [HttpGet]
        public TimeSpan Get(int SegmentID)
        {
            QMagicDataService service = new QMagicDataService();
            return service.CalculateWaitingTimes(SegmentID);
        }
    }
}
