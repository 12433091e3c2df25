/*
 * Answers a GET with the full branch list from the data service, which this action returns without
 * filtering or paging.
 */
using System.Collections.Generic;
using Dorrabex.QMagic.WebApi.Helpers;
using Dorrabex.QMagic.WebApi.Models;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    public class ListBranchesController : BaseApiController
    {
        [HttpGet]
        // GET: api/ListBranches
        public List<qmBranch> Get()
        {
            var dataService = new QMagicDataService();
            return dataService.ListBranches();
        }
    }
}
