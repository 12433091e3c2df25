using Dorrabex.QMagic.WebApi.Helpers;
using Dorrabex.QMagic.WebApi.Models;
using System.Collections.Generic;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    /// <summary>
    /// Web API Controllers
    /// </summary>
    public class GetAppointmentsByCustomerIDController : BaseApiController
    {
        #region Get

        /// <summary>
        /// Müşteri id'sine göre müşterinin randevularını gönderir
        /// </summary>
        [HttpGet]
        public List<qmTicket> Get(int CustomerID)
        {
            // Appointments come back as qmTicket rows. What an unknown CustomerID yields is left
            // to the data service.
            QMagicDataService dataService = new QMagicDataService();
            return dataService.GetAppointmentsByCustomerID(CustomerID);
        }
        #endregion
    }
}
