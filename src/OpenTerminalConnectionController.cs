/*
 * Asks the data service to open a connection record for a connection ID, user and terminal, and
 * returns its boolean result to the GET caller.
 */
using Dorrabex.QMagic.WebApi.Helpers;
using Dorrabex.QMagic.WebApi.Models;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    public class OpenTerminalConnectionController : BaseApiController
    {
        [HttpGet]
        // GET: api/OpenTerminalConnection
        public bool OpenTerminalConnection (string ConnectionID, int UserID, int TerminalID)
        {
            var dataService = new QMagicDataService();
            return dataService.OpenTerminalConnection(ConnectionID, UserID, TerminalID);
        }
    }
}
