/*
 * Returns the terminal connections the data service reports as online; the action takes no
 * parameters and returns the list without change.
 */
using System.Collections.Generic;
using Dorrabex.QMagic.WebApi.Helpers;
using Dorrabex.QMagic.WebApi.Models;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    public class OnlineTerminalListController : BaseApiController
    {
        [HttpGet]
        // GET: api/OnlineTerminalList
        public List<qmTerminalConnection> OnlineTerminalList()
        {
            var dataService = new QMagicDataService();
            return dataService.OnlineTerminalList();
        }
    }
}
