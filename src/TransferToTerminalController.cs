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
            QMagicDataService uow = new QMagicDataService();

            var result = uow.TransferToTerminal(TicketID, TerminalID, TransferTerminalID);
            return result;
        }
    }
}
