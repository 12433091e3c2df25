/*
 * Resolves the digital signage record for an IP address through
 * QMagicDataService.DetermineDigitalSignageByIP, returning its result unchanged; the System.Net
 * import is not used by this code.
 */
using Dorrabex.QMagic.WebApi.Models;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using Dorrabex.QMagic.WebApi.Helpers;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    /// <summary>
    /// Web API Controllers
    /// </summary>
    public class DetermineDigitalSignageByIPController : BaseApiController
    {
        [HttpGet]
        public qmDigitalSignage DetermineDigitalSignageByIP(string IPAddress)
        {
            QMagicDataService dataService = new QMagicDataService();
            return dataService.DetermineDigitalSignageByIP(IPAddress);
        }
    }
}
