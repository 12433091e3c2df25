using Dorrabex.QMagic.WebApi.Helpers;
using Dorrabex.QMagic.WebApi.Models;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    /// <summary>
    /// Web API Controllers
    /// </summary>
    public class GetCustomerByUniqueIDController : BaseApiController
    {
        #region Get

        /// <summary>
        /// Müşteri Unique ID'sine göre müşteri bilgisini gönderir
        /// </summary>
        [HttpGet]
        public qmCustomer Get(string UniqueID)
        {
            // Looks up the customer by UniqueID through the data service and returns its result
            // unchanged.
            QMagicDataService dataService = new QMagicDataService();
            return dataService.GetCustomerByUniqueID(UniqueID);
        }
        #endregion
    }
}
