using Dorrabex.QMagic.WebApi.Helpers;
using Dorrabex.QMagic.WebApi.Models;
using System.Collections.Generic;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    /// <summary>
    /// Web API Controllers
    /// </summary>
    public class GetAllServicesController : BaseApiController
    {
        #region Get
        /// <summary>
        /// Tüm servisler liste olarak gönderilir.
        /// </summary>
        [HttpGet]
        public List<qmService> Get()
        {
            // Returns the full service list from the data service. This action does no filtering
            // by branch or segment.
            QMagicDataService dataService = new QMagicDataService();
            return dataService.GetAllServices();
        }
        #endregion
    }
}
