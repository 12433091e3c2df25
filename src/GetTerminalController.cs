/*
 * Answers a GET with the terminal record the data service finds for TerminalID, using a new
 * service per request.
 */
using Dorrabex.QMagic.WebApi.Helpers;
using Dorrabex.QMagic.WebApi.Models;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    public class GetTerminalController : BaseApiController
    {
        [HttpGet]
        // GET: api/GetTerminal
        public qmTerminal Get (int TerminalID)
        {
            var dataService = new QMagicDataService();
            return dataService.GetTerminal(TerminalID);
        }
    }
}
