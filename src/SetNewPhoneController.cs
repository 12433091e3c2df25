/*
 * Web API GET endpoint that overwrites a customer's phone number and reports whether the row was
 * saved.
 */
using Dorrabex.QMagic.WebApi.Helpers;
using Dorrabex.QMagic.WebApi.Models;
using System.Linq;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    public class SetNewPhoneController : BaseApiController
    {
        [HttpGet]
        public bool Get( int CustomerID, string NewPhone)
        {
            int flag = -1;

            using (var ctx = new QMagicEntities())
            {
                var customer = ctx.qmCustomer.Where(x => x.CustomerID == CustomerID).FirstOrDefault();
                // An unknown CustomerID returns false before anything is written.
                if (customer == null)
                {
                    return false;
                }
                customer.Phone = NewPhone;
                // Marking the entity Modified makes Entity Framework update the row even when the
                // phone is unchanged, so a found customer normally yields a nonzero SaveChanges
                // count.
                ctx.Entry(customer).State = System.Data.Entity.EntityState.Modified;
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
