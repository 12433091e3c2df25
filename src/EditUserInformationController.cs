/*
 * Saves edited user details sent in the PUT body by handing the whole qmUser to
 * QMagicDataService.EditUserInformation and returning its success flag.
 */
using Dorrabex.QMagic.WebApi.Helpers;
using Dorrabex.QMagic.WebApi.Models;
using System.Net.Http;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    /// <summary>
    /// Web API Controllers
    /// </summary>
    public class EditUserInformationController : BaseApiController
    {
        [HttpPut]
        public bool EditUserInformation(qmUser NewUser)
        {
            QMagicDataService dataService = new QMagicDataService();
            return dataService.EditUserInformation(NewUser);
        }
    }
}
