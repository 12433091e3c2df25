/*
 * Base class for the API controllers, whose Authorize attribute requires an authenticated caller
 * for the actions of derived controllers.
 */
using Dorrabex.QMagic.WebApi.Helpers;
using Dorrabex.QMagic.WebApi.Infrastructure;
using Dorrabex.QMagic.WebApi.Models;
using Dorrabex.QMagic.WebApi.XTO;
using System.Net.Http;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    [Authorize]
    public class BaseApiController : ApiController
    {
        public BaseApiController()
        {

        }
    }
}
