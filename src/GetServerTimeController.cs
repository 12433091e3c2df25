/*
 * Returns the server's current local time, read from DateTime.Now on each GET.
 */
using System;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    public class GetServerTimeController : BaseApiController
    {
        [HttpGet]
        public DateTime Get()
        {
            return DateTime.Now;
        }
    }
}
