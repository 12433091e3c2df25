/*
 * Answers a GET with the screen design the data service returns for a kiosk IP address, using a
 * fresh data service for each call.
 */
using Dorrabex.QMagic.WebApi.Helpers;
using Dorrabex.QMagic.WebApi.Models;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    public class GetKioskScreenDesignController : BaseApiController
    {
        [HttpGet]
        // GET: api/GetKioskScreenDesign
        public qmScreenDesign Get (string IPAddress)
        {
            var dataService = new QMagicDataService();
            return dataService.GetKioskScreenDesign(IPAddress);
        }
    }
}
