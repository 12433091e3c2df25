/*
 * Takes a main display flash record from the POST body and returns whether the data service saved
 * it; the HttpPost attribute, not the name Get, sets the verb.
 */
using Dorrabex.QMagic.WebApi.Helpers;
using Dorrabex.QMagic.WebApi.Models;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    public class SaveMainDisplayFlashController : BaseApiController
    {
        [HttpPost]
        // POST: api/SaveMainDisplayFlash
        public bool Get (qmMainDisplayFlash MainDisplayFlash)
        {
            var dataService = new QMagicDataService();
            return dataService.SaveMainDisplayFlash(MainDisplayFlash);
        }
    }
}
