/*
 * Returns, as a plain string, the BMP address the data service holds for a ticket design ID, using
 * a new service per call.
 */
using Dorrabex.QMagic.WebApi.Helpers;
using Dorrabex.QMagic.WebApi.Models;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    public class GetTicketBMPAddressController : BaseApiController
    {
        [HttpGet]
        // GET: api/GetTicketBMPAddress
        public string Get (int TicketDesignID)
        {
            var dataService = new QMagicDataService();
            return dataService.GetTicketBMPAddress(TicketDesignID);
        }
    }
}
