using Dorrabex.QMagic.WebApi.Helpers;
using Dorrabex.QMagic.WebApi.Models;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    /// <summary>
    /// Web API Controllers
    /// </summary>
    public class GetCustomerController : BaseApiController
    {
        #region Get

        /// <summary>
        /// Müşteri id'sine göre müşteri bilgisini gönderir
        /// </summary>
        [HttpGet]
        public qmCustomer Get(int CustomerID)
        {
            // Looks up the customer by CustomerID through the data service and returns its result
            // unchanged.
            QMagicDataService dataService = new QMagicDataService();
            return dataService.GetCustomer(CustomerID);
        }
        #endregion
    }
}
