/*
 * Resolves which terminal belongs to a given IP address through
 * QMagicDataService.DeterminateTerminalByIP and returns that terminal record straight to the
 * caller.
 */
using Dorrabex.QMagic.WebApi.Models;
using System.Net.Http;
using System.Web.Http;
using Dorrabex.QMagic.WebApi.Helpers;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    /// <summary>
    /// Web API Controllers
    /// </summary>
    public class DeterminateTerminalByIPController : BaseApiController
    {
        [HttpGet]
        public qmTerminal DeterminateTerminalByIP(string IP)
        {
            QMagicDataService dataService = new QMagicDataService();
            return dataService.DeterminateTerminalByIP(IP);
        }
    }
}
