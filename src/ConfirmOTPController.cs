/*
 * Checks a one-time code against the code stored on a customer row and answers true only when both
 * the customer ID and the code match.
 */
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using Dorrabex.QMagic.WebApi.Models;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    public class ConfirmOTPController : BaseApiController
    {
        #region Get

        [HttpGet]
        public bool Get(int CustomerID, int OTP)
        {
            
            using (QMagicEntities db = new QMagicEntities())
            {
                // The code is compared as text, so a stored "01234" never matches because OTP 1234
                // becomes "1234"; the stored code is only read, never cleared.
                var findCustomer = db.qmCustomer.Where(x => x.CustomerID == CustomerID && x.OTPCode == OTP.ToString()).FirstOrDefault();
                if (findCustomer != null) { 
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        #endregion
    }
}
