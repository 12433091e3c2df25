/*
 * Returns every segment as a list by calling QMagicDataService.GetAllSegments and passing the
 * result straight through without filtering, paging or any change.
 */
using Dorrabex.QMagic.WebApi.Helpers;
using Dorrabex.QMagic.WebApi.Models;
using System.Collections.Generic;
using System.Net.Http;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    /// <summary>
    /// Web API Controllers
    /// </summary>
    public class GetAllSegmentsController : BaseApiController
    {
        [HttpGet]
        public List<qmSegment> GetAllSegments()
        {
            QMagicDataService dataService = new QMagicDataService();
            return dataService.GetAllSegments();
        }
    }
}
