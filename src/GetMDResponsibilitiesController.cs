/*
 * Reads every responsibility row whose InterfaceID matches the request and returns copies of them.
 * The query runs inside a context that is disposed before the method returns, so the rows are
 * copied field by field while it is still open.
 */
using Dorrabex.QMagic.WebApi.Helpers;
using Dorrabex.QMagic.WebApi.Models;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    public class GetMDResponsibilitiesController : BaseApiController
    {
        [HttpGet]
        // GET: api/GetMDResponsibilities
        public List<qmMDResponsibility> Get(int InterfaceID)
        {
            List<qmMDResponsibility> returnList = new List<qmMDResponsibility>();
            using (var db = new QMagicEntities())
            {
                var list = db.qmMDResponsibility.Where(x => x.InterfaceID == InterfaceID).ToList();
                foreach (qmMDResponsibility item in list)
                {
                    // Only these six fields are copied; anything else on the entity stays at its
                    // default in the response.
                    returnList.Add(new qmMDResponsibility()
                    {
                        ArrowDirection = item.ArrowDirection,
                        FakeID = item.FakeID,
                        InterfaceID  = item.InterfaceID,
                        MainDisplayID = item.MainDisplayID,
                        MDResponsibilityID = item.MDResponsibilityID,
                        TerminalID = item.TerminalID
                    });
                }
            }
            return returnList;
        }
    }
}
