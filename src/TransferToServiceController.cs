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
            QMagicDataService uow = new QMagicDataService();

            var result = uow.TransferToService(TicketID, TerminalID, SegmentID);
            return result;
        }
    }
}
