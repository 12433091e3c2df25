/*
 * Returns every interface row as a list of copies, with no filter. The rows are loaded in one
 * query and copied field by field before the context is disposed at the end of the using block.
 */
using Dorrabex.QMagic.WebApi.Helpers;
using Dorrabex.QMagic.WebApi.Models;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    public class ListInterfacesController : BaseApiController
    {
        [HttpGet]
        // GET: api/ListInterfaces
        public List<qmInterface> Get()
        {
            List<qmInterface> returnList = new List<qmInterface>();
            using (var db = new QMagicEntities())
            {
                var list = db.qmInterface.ToList();
                foreach (qmInterface item in list)
                {
                    // Only these six fields reach the response; an empty table yields an empty
                    // list.
                    returnList.Add(new qmInterface()
                    {
                        BranchID = item.BranchID,
                        InterfaceID = item.InterfaceID,
                        InterfaceName = item.InterfaceName,
                        IPAddress = item.IPAddress,
                        LineNumber = item.LineNumber,
                        Protocol = item.Protocol
                    });
                }
            }
            return returnList;
        }
    }
}
