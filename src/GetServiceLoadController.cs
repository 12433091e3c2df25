/*
 * Reports today's load for one service and segment as a "called/issued" string built from two
 * ticket counts.
 */
using Dorrabex.QMagic.WebApi.Models;
using System;
using System.Linq;
using System.Net.Http;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    /// <summary>
    /// Web API Controllers
    /// </summary>
    public class GetServiceLoadController : BaseApiController
    {
        [HttpGet]
        public string GetServiceLoad(int ServiceID, int SegmentID)
        {
            using (QMagicEntities db = new QMagicEntities())
            {
                // A ticket counts as called only when terminal, user and calling time are all set;
                // both counts cover only tickets printed on the server's current date.
                int called = (from x in db.qmTicket
                              where x.ServiceID == ServiceID
                              && x.SegmentID == SegmentID
                              && x.PrintTime.Year == DateTime.Now.Year
                              && x.PrintTime.Month == DateTime.Now.Month
                              && x.PrintTime.Day == DateTime.Now.Day
                              && x.CalledTerminalID != null
                              && x.CalledUserID != null
                              && x.CallingTime != null
                              select x).Count();

                int issued = (from x in db.qmTicket
                              where x.ServiceID == ServiceID
                              && x.SegmentID == SegmentID
                              && x.PrintTime.Year == DateTime.Now.Year
                              && x.PrintTime.Month == DateTime.Now.Month
                              && x.PrintTime.Day == DateTime.Now.Day
                              select x).Count();
                // For example, 3 called out of 10 printed today gives "3/10"; with no tickets the
                // result is "0/0".
                return called.ToString() + "/" + issued.ToString();
            }
        }
    }
}
