/*
 * Changes a user's password by passing the user ID and new password to
 * QMagicDataService.EditUserPassword and returning that method's boolean result unchanged.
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
    public class EditUserPasswordController : BaseApiController
    {
        [HttpPut]
        public bool EditUserPassword(int UserID, string NewPassword)
        {
            QMagicDataService dataService = new QMagicDataService();
            return dataService.EditUserPassword(UserID, NewPassword);
        }
    }
}
