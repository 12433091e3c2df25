/*
 * Returns the segment list the data service builds for a transfer rule group ID; the ID is
 * forwarded unchanged and the list is returned as is.
 */
using System.Collections.Generic;
using Dorrabex.QMagic.WebApi.Helpers;
using Dorrabex.QMagic.WebApi.Models;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    public class GetServiceTransferListController : BaseApiController
    {
        [HttpGet]
        // GET: api/GetServiceTransferList
        public List<qmSegment> GetServiceTransferList(int TransferRuleGroupID)
        {
            var dataService = new QMagicDataService();
            return dataService.GetServiceTransferList(TransferRuleGroupID);
        }
    }
}
