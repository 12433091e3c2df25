/*
 * Returns the configuration record produced by QMagicDataService.GetConfig, with no filtering or
 * change in this controller.
 */
using Dorrabex.QMagic.WebApi.Helpers;
using Dorrabex.QMagic.WebApi.Models;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    /// <summary>
    /// Web API Controllers
    /// </summary>
    public class GetConfigController : BaseApiController
    {
        [HttpGet]
        public qmConfig GetConfig()
        {
            QMagicDataService dataService = new QMagicDataService();
            return dataService.GetConfig();
        }
    }
}
