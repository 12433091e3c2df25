/*
 * Looks up one status by its key and returns a copy holding its name and colour, or a 404 when the
 * key is unknown.
 */
using Dorrabex.QMagic.WebApi.Models;
using System.Net;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    public class GetStatusController : BaseApiController
    {
        [HttpGet]
        // GET: api/GetStatus
        public qmStatus Get(int StatusID)
        {
            using (var db = new QMagicEntities())
            {
                var Status = db.qmStatus.Find(StatusID);
                if (Status == null) throw new HttpResponseException(HttpStatusCode.NotFound);
                // StatusID comes from the request; it equals the found row's key because Find
                // matched on it.
                var result = new qmStatus()
                {
                    StatusColor = Status.StatusColor,
                    StatusName = Status.StatusName,
                    StatusID = StatusID,
                };
                return result;
            }
        }
    }
}
