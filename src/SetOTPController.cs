/*
 * Web API GET endpoint that stores a one-time code on a customer record and reports whether the
 * save wrote anything.
 */
using Dorrabex.QMagic.WebApi.Helpers;
using Dorrabex.QMagic.WebApi.Models;
using System.Linq;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    public class SetOTPController : BaseApiController
    {
        [HttpGet]
        public bool Get( int CustomerID, int OTP)
        {
            int flag = -1;

            using (var ctx = new QMagicEntities())
            {
                var customer = ctx.qmCustomer.Where(x => x.CustomerID == CustomerID).FirstOrDefault();
                if (customer == null)
                {
                    return false;
                }
                // The code is stored as the integer's text, so 4521 becomes "4521", while a
                // leading zero is lost: 0123 arrives as 123 and is stored as "123".
                customer.OTPCode = OTP.ToString();
                ctx.Entry(customer).State = System.Data.Entity.EntityState.Modified;
                // SaveChanges returns the number of written entries; true is returned only when it
                // is above zero.
                flag = ctx.SaveChanges();
            }

            if (flag > 0)
            {
                return true;
            }

            return false;
        }
    }
}
