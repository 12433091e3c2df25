/*
 * Closes a kiosk connection identified by a token by passing it to
 * QMagicDataService.CloseKioskConnection and returning that method's true or false result
 * unchanged.
 */
using System.Net.Http;
using System.Web.Http;
using Dorrabex.QMagic.WebApi.Helpers;
using Dorrabex.QMagic.WebApi.Models;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    public class CloseKioskConnectionController : BaseApiController
    {
        #region Get

        [HttpGet]
        public bool Get(string Token)
        {
            QMagicDataService dataService = new QMagicDataService();
            return dataService.CloseKioskConnection(Token);           
        }
        #endregion
    }
}
