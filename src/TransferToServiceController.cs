/*
 * Web API POST endpoint that forwards the ticket, current terminal and target segment to
 * TransferToService and returns its bool result.
 */
using Dorrabex.QMagic.WebApi.Helpers;
using Dorrabex.QMagic.WebApi.Models;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    public class TransferToServiceController : BaseApiController
    {
        [HttpPost]
        public bool TransferToService(int TicketID, int TerminalID, int SegmentID)
        {
            var dataService = new QMagicDataService();
            return dataService.TransferToService(TicketID, TerminalID, SegmentID);
        }
    }
}
