/*
 * Lists the counter displays attached to one interface, returning fresh copies of the stored rows.
 */
using Dorrabex.QMagic.WebApi.Models;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    /// <summary>
    /// Web API Controllers
    /// </summary>
    public class GetCounterDisplaysController : BaseApiController
    {

        [HttpGet]
        public List<qmCounterDisplay> Get(int InterfaceID)
        {
            List<qmCounterDisplay> returnList = new List<qmCounterDisplay>();
            using (QMagicEntities db = new QMagicEntities())
            {
                // An InterfaceID with no displays gives an empty list, never null; rows keep the
                // order the database returns them in.
                List<qmCounterDisplay> list = db.qmCounterDisplay.Where(x => x.InterfaceID == InterfaceID).ToList();
                foreach (qmCounterDisplay item in list)
                {
                    // Each display is rebuilt field by field into a new object, so the reply
                    // carries exactly these twenty values and no entity still tied to the context,
                    // which is disposed once the using block ends.
                    returnList.Add(new qmCounterDisplay { ArabicTime = item.ArabicTime, ArrowDirection = item.ArrowDirection, Contrast = item.Contrast, CounterDisplayID = item.CounterDisplayID, DimmingTime = item.DimmingTime, DisplayID = item.DisplayID, FakeID = item.FakeID, FlashCount = item.FlashCount, ImageMethod = item.ImageMethod, InterfaceID = item.InterfaceID, LogoIMG = item.LogoIMG, Model = item.Model, Protocol = item.Protocol, RightToLeft = item.RightToLeft, ScrollMessage = item.ScrollMessage, ScrollMessageTime = item.ScrollMessageTime, ShowServiceCode = item.ShowServiceCode, ShowTerminalNo = item.ShowTerminalNo, StandartFont = item.StandartFont, TerminalID = item.TerminalID });
                }
            }
            return returnList;
        }
    }
}
