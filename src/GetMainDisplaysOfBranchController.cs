/*
 * Returns the main displays that belong to a branch, as decided by the data service, which
 * receives the BranchID unchanged and builds the list.
 */
using System.Collections.Generic;
using Dorrabex.QMagic.WebApi.Helpers;
using Dorrabex.QMagic.WebApi.Models;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    public class GetMainDisplaysOfBranchController : BaseApiController
    {
        [HttpGet]
        // GET: api/GetMainDisplaysOfBranch
        public List<qmMainDisplay> Get (int BranchID)
        {
            var dataService = new QMagicDataService();
            return dataService.GetMainDisplaysOfBranch(BranchID);
        }
    }
}
