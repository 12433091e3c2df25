/*
 * Looks up the segment for a ticket given its prefix and number by delegating to
 * QMagicDataService.DedicateSegment and returning whatever segment it produces.
 */
using Dorrabex.QMagic.WebApi.Helpers;
using Dorrabex.QMagic.WebApi.Models;
using System.Net.Http;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    /// <summary>
    /// Web API Controllers
    /// </summary>
    public class DedicateSegmentController : BaseApiController
    {
        [HttpGet]
        public qmSegment DedicateSegment(string Prefix,int TicketNumber)
        {
            QMagicDataService dataService = new QMagicDataService();
            return dataService.DedicateSegment(Prefix, TicketNumber);
        }
    }
}
