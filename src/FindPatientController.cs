/*
 * Finds a customer by one identifier string that may hold either the UniqueID or the HCID, trying
 * UniqueID first.
 */
using Dorrabex.QMagic.WebApi.Models;
using System.Linq;
using System.Net.Http;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    /// <summary>
    /// Web API Controllers
    /// </summary>
    public class FindPatientController : BaseApiController
    {
        #region Get
        /// <summary>
        /// Hasta tc no veya sgk no'ya göre hasta bilgileri döner
        /// </summary>
        [HttpGet]
        public qmCustomer Get(string FindID)
        {
            qmCustomer customer = new qmCustomer();
            
            using (QMagicEntities db = new QMagicEntities())
            {
                // A string that matches a UniqueID wins even if it also matches some other
                // customer's HCID; each hit is queried twice, once to test and once to load.
                var PatientInfo = db.qmCustomer.Where(x => x.UniqueID == FindID).FirstOrDefault();
                if (PatientInfo != null)
                {
                    customer = db.qmCustomer.Where(x => x.UniqueID == FindID).FirstOrDefault();
                }
                else
                {
                    PatientInfo = db.qmCustomer.Where(x => x.HCID == FindID).FirstOrDefault();
                    if (PatientInfo != null)
                    {
                        customer = db.qmCustomer.Where(x => x.HCID == FindID).FirstOrDefault();
                    }
                    else
                    {
                        // When neither field matches, the action returns null rather than an empty
                        // qmCustomer, so callers must check for null.
                        customer = null;
                    }
                    
                }

                return customer;
            }
        }

        #endregion
    }
}
