/*
 * Returns the terminal list the data service builds for a transfer rule group ID; the ID is
 * forwarded unchanged and the list is returned as is.
 */
using System.Collections.Generic;
using Dorrabex.QMagic.WebApi.Helpers;
using Dorrabex.QMagic.WebApi.Models;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    public class GetTerminalTransferListController : BaseApiController
    {
        [HttpGet]
        // GET: api/GetTerminalTransferList
        public List<qmTerminal> GetTerminalTransferList(int TransferRuleGroupID)
        {
            var dataService = new QMagicDataService();
            return dataService.GetTerminalTransferList(TransferRuleGroupID);
        }
    }
}
