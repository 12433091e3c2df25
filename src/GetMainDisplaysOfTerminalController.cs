/*
 * Returns the main displays linked to a terminal ID; the lookup and any empty-result handling live
 * in the data service this action calls.
 */
using Dorrabex.QMagic.WebApi.Helpers;
using Dorrabex.QMagic.WebApi.Models;
using System.Collections.Generic;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    public class GetMainDisplaysOfTerminalController : BaseApiController
    {
        [HttpGet]
        // GET: api/GetMainDisplaysOfTerminal
        public List<qmMainDisplay> Get (int TerminalID)
        {
            var dataService = new QMagicDataService();
            return dataService.GetMainDisplaysOfTerminal(TerminalID);
        }
    }
}
