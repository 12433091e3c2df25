/*
 * Web API GET endpoint that returns the kiosk screen design for ScreenID straight from a new data
 * service instance.
 */
using Dorrabex.QMagic.WebApi.Helpers;
using Dorrabex.QMagic.WebApi.Models;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    public class GetKioskScreenByIdController : BaseApiController
    {
        [HttpGet]
        public qmScreenDesign GetKioskScreenById(int ScreenID)
        {
            var dataService = new QMagicDataService();
            return dataService.GetKioskScreenById(ScreenID);
        }
    }
}
