/*
 * Passes the username and password from the query string to the data service and returns the user
 * it answers with.
 */
using Dorrabex.QMagic.WebApi.Helpers;
using Dorrabex.QMagic.WebApi.Models;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    public class LoginUserController : BaseApiController
    {
        [HttpGet]
        public qmUser Get (string Username, string Password)
        {
            var dataService = new QMagicDataService();
            return dataService.LoginUser(Username, Password);
        }
    }
}
