/*
 * Answers a GET with the macro record the data service finds for the given MacroID, creating a new
 * service per request.
 */
using Dorrabex.QMagic.WebApi.Helpers;
using Dorrabex.QMagic.WebApi.Models;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    public class GetMacroController : BaseApiController
    {
        [HttpGet]
        // GET: api/GetMacro
        public qmMacro GetMacro (int MacroID)
        {
            var dataService = new QMagicDataService();
            return dataService.GetMacro(MacroID);
        }
    }
}
