/*
 * Handles a PUT that asks the data service to call a given ticket at a terminal for a logged-in
 * user, returning its success flag.
 */
using Dorrabex.QMagic.WebApi.Helpers;
using Dorrabex.QMagic.WebApi.Models;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    public class ManualCallController : BaseApiController
    {
        [HttpPut]
        // PUT: api/ManualCall
        public bool ManualCall (int TicketID, int TerminalID, int LoginUserID)
        {
            var dataService = new QMagicDataService();
            return dataService.ManualCall(TicketID, TerminalID, LoginUserID);
        }
    }
}
