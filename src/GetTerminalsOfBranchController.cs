/*
 * Lists the terminals of a branch as the data service reports them, creating a fresh service for
 * each GET and returning its list directly.
 */
using System.Collections.Generic;
using Dorrabex.QMagic.WebApi.Helpers;
using Dorrabex.QMagic.WebApi.Models;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    public class GetTerminalsOfBranchController : BaseApiController
    {
        [HttpGet]
        // GET: api/GetTerminalsOfBranch
        public List<qmTerminal> GetTerminalsOfBranch (int BranchID)
        {
            var dataService = new QMagicDataService();
            return dataService.GetTerminalsOfBranch(BranchID);
        }
    }
}
