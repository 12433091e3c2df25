/*
 * Answers a GET with the kiosk record the data service finds for the given IP address and
 * connection token, passing both values through unchanged.
 */
using Dorrabex.QMagic.WebApi.Helpers;
using Dorrabex.QMagic.WebApi.Models;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    public class GetKioskByIPAddressController : BaseApiController
    {
        // GET: api/GetKioskByIPAddress
        [HttpGet]
        public qmKiosk Get(string IPAddress, string ConnectionToken)
        {
            var dataService = new QMagicDataService();
            return dataService.GetKioskByIPAddress(IPAddress, ConnectionToken);
        }
    }
}
