using System;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    public class GetServerTime : BaseApiController
    {
        [HttpGet]
        public DateTime Get()
        {
            return DateTime.Now;
        }
    }
}
