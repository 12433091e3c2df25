/*
 * Returns the name the data service gives for a service ID as a plain string, creating a new
 * service per request.
 */
using Dorrabex.QMagic.WebApi.Helpers;
using Dorrabex.QMagic.WebApi.Models;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    public class GetServiceNameController : BaseApiController
    {
        [HttpGet]
        // GET: api/GetServiceName
        public string Get(int ServiceID)
        {
            var dataService = new QMagicDataService();
            return dataService.GetServiceName(ServiceID);
        }
    }
}
