/*
 * Handles a POST that forwards a server key, sender ID, title and content to the data service's
 * mobile config save and returns its success flag.
 */
using Dorrabex.QMagic.WebApi.Helpers;
using Dorrabex.QMagic.WebApi.Models;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    public class SaveMobileConfigController : BaseApiController
    {
        [HttpPost]
        // POST: api/SaveMobileConfig
        public bool SaveMobileConfig (string ServerKey, string SenderID, string Title, string Content)
        {
            var dataService = new QMagicDataService();
            return dataService.SaveMobileConfig(ServerKey, SenderID, Title, Content);
        }
    }
}
