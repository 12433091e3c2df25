/*
 * Returns every ticket design the data service lists, as screen design objects; the action takes
 * no parameters and applies no filter itself.
 */
using Dorrabex.QMagic.WebApi.Helpers;
using Dorrabex.QMagic.WebApi.Models;
using System.Collections.Generic;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    public class GetTicketDesignsController : BaseApiController
    {
        [HttpGet]
        // GET: api/GetTicketDesigns
        public List<qmScreenDesign> Get()
        {
            var dataService = new QMagicDataService();
            return dataService.GetTicketDesigns();
        }
    }
}
