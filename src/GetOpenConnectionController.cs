/*
 * Returns the terminal connection record the data service holds for a connection ID string; the ID
 * is passed through without validation or trimming.
 */
using System.Data.Entity;
using Dorrabex.QMagic.WebApi.Helpers;
using Dorrabex.QMagic.WebApi.Models;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    public class GetOpenConnectionController : BaseApiController
    {
        [HttpGet]
        // GET: api/GetOpenConnection
        public qmTerminalConnection GetOpenConnection (string ConnectionID)
        {
            var dataService = new QMagicDataService();
            return dataService.GetOpenConnection(ConnectionID);
        }
    }
}
