/*
 * Closes a terminal connection identified by its connection ID through
 * QMagicDataService.CloseTerminalConnection, returning that service's boolean result to the HTTP
 * caller as it comes.
 */
using Dorrabex.QMagic.WebApi.Helpers;
using Dorrabex.QMagic.WebApi.Models;
using System.Net.Http;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    /// <summary>
    /// Web API Controllers
    /// </summary>
    public class CloseTerminalConnectionController : BaseApiController
    {
        [HttpGet]
        public bool CloseTerminalConnection(string ConnectionID)
        {
            QMagicDataService dataService = new QMagicDataService();
            return dataService.CloseTerminalConnection(ConnectionID);
        }
    }
}
