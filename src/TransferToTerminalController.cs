/*
 * Web API POST endpoint that forwards the ticket, its current terminal and the receiving terminal
 * to TransferToTerminal and returns its bool result.
 */
using Dorrabex.QMagic.WebApi.Helpers;
using Dorrabex.QMagic.WebApi.Models;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    public class TransferToTerminalController : BaseApiController
    {
        [HttpPost]
        public bool TransferToTerminal(int TicketID, int TerminalID, int TransferTerminalID)
        {
            var dataService = new QMagicDataService();
            return dataService.TransferToTerminal(TicketID, TerminalID, TransferTerminalID);
        }
    }
}
