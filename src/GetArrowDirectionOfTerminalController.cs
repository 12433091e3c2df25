/*
 * Fetches the arrow direction setting that links a terminal to a main display, via
 * QMagicDataService.GetArrowDirectionOfTerminal, and returns that qmMDResponsibility record
 * unchanged.
 */
using Dorrabex.QMagic.WebApi.Helpers;
using Dorrabex.QMagic.WebApi.Models;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    /// <summary>
    /// Web API Controllers
    /// </summary>
    public class GetArrowDirectionOfTerminalController : BaseApiController
    {
        // GET api/<controller>
        [HttpGet]
        public qmMDResponsibility Get(int TerminalID, int MainDisplayID)
        {
            QMagicDataService dataService = new QMagicDataService();
            return dataService.GetArrowDirectionOfTerminal(TerminalID, MainDisplayID);
        }
    }
}
