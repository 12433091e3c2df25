/*
 * Answers a GET with the user record the data service finds for UserID, using a new service per
 * call.
 */
using Dorrabex.QMagic.WebApi.Helpers;
using Dorrabex.QMagic.WebApi.Models;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    public class GetUserController : BaseApiController
    {
        [HttpGet]
        // GET: api/GetUser
        public qmUser GetUser (int UserID)
        {
            var dataService = new QMagicDataService();
            return dataService.GetUser(UserID);
        }
    }
}
