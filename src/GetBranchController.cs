using Dorrabex.QMagic.WebApi.Helpers;
using Dorrabex.QMagic.WebApi.Models;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    /// <summary>
    /// Web API Controllers
    /// </summary>
    public class GetBranchController : BaseApiController
    {
        #region Get

        /// <summary>
        /// Yetkili olduğu bir branch' e ait bilgiler gönderilir
        /// </summary>
        [HttpGet]
        public qmBranch Get(int BranchID)
        {
            // Returns the branch for BranchID exactly as the data service provides it.
            QMagicDataService dataService = new QMagicDataService();
            return dataService.GetBranch(BranchID);
        }
        #endregion
    }
}
