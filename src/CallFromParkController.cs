/*
 * Answers an HTTP PUT by passing a ticket and a terminal to the data service's CallFromPark and
 * returning its boolean result.
 */
using Dorrabex.QMagic.WebApi.Helpers;
using System.Web;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    public class CallFromParkController : BaseApiController
    {
        [HttpPut]
        public bool CallFromPark(int TicketID, int TerminalID)
        {
            QMagicDataService service = new QMagicDataService();
            return service.CallFromPark(TicketID, TerminalID);
        }
    }
}
