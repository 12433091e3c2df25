/*
 * Returns the HQIP value from the first qmConfig row as a plain string.
 */
using Dorrabex.QMagic.WebApi.Models;
using System.Linq;
using System.Net.Http;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    /// <summary>
    /// Web API Controllers
    /// </summary>
    public class GetBaseIpAddressController : BaseApiController
    {
        [HttpGet]
        public string IpAddress()
        {
            using (QMagicEntities db = new QMagicEntities())
            {               
                // With no qmConfig rows, FirstOrDefault gives null and reading HQIP throws.
                return db.qmConfig.FirstOrDefault().HQIP;
            }
        }
    }
}
