/*
 * Reads the single configuration row and returns its HQIP value.
 */
using Dorrabex.QMagic.WebApi.Models;
using System.Linq;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    public class GetServerIpController : ApiController
    {
        [HttpGet]
        public string GetServerIp()
        {
            using (var qmagicDB = new QMagicEntities())
            {
                // SingleOrDefault throws if the config table holds more than one row.
                var config = qmagicDB.qmConfig.SingleOrDefault();
                return config.HQIP;
            }
        }
    }
}
