/*
 * Returns the display flash records the data service gives for a main display ID; GetCount is
 * forwarded unchanged, so any limit it sets is applied there.
 */
using Dorrabex.QMagic.WebApi.Helpers;
using Dorrabex.QMagic.WebApi.Models;
using System.Collections.Generic;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    public class GetLastFlashedInfoController : BaseApiController
    {
        [HttpGet]
        // GET: api/GetLastFlashedInfo
        public List<qmMainDisplayFlash> Get (int MainDisplayID, int GetCount)
        {
            var dataService = new QMagicDataService();
            return dataService.GetLastFlashedInfo(MainDisplayID, GetCount);
        }
    }
}
