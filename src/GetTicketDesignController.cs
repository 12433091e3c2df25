/*
 * Returns a ticket design by its ID; the data service answers with a screen design object, which
 * this action returns unchanged.
 */
using Dorrabex.QMagic.WebApi.Helpers;
using Dorrabex.QMagic.WebApi.Models;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    public class GetTicketDesignController : BaseApiController
    {
        [HttpGet]
        // GET: api/GetTicketDesign
        public qmScreenDesign Get(int DesignID)
        {
            var dataService = new QMagicDataService();
            return dataService.GetTicketDesign(DesignID);
        }
    }
}
