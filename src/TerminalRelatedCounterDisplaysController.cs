/*
 * Web API GET endpoint listing the counter displays tied to a terminal for a given interface,
 * fetched through a new data service instance each call.
 */
using Dorrabex.QMagic.WebApi.Helpers;
using Dorrabex.QMagic.WebApi.Models;
using System.Collections.Generic;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    public class TerminalRelatedCounterDisplaysController : BaseApiController
    {
        [HttpGet]
        public List<qmCounterDisplay> Get(int TerminalID, int InterfaceID)
        {
            var dataService = new QMagicDataService();
            return dataService.TerminalRelatedCounterDisplays(TerminalID, InterfaceID);
        }
    }
}
