/*
 * Returns every main display in the database as a list of copies, with no filter or paging. Rows
 * are loaded in one query, then each is copied field by field while the context is open, using the
 * same field set as the single-display lookup so both endpoints return the same shape.
 */
using Dorrabex.QMagic.WebApi.Helpers;
using Dorrabex.QMagic.WebApi.Models;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    public class GetMainDisplaysController : BaseApiController
    {
        // GET: api/GetMainDisplays
        [HttpGet]
        public List<qmMainDisplay> Get()
        {
            List<qmMainDisplay> returnList = new List<qmMainDisplay>();
            using (var db = new QMagicEntities())
            {
                // ToList loads the whole table at once; an empty table gives an empty list, not an
                // error.
                var list = db.qmMainDisplay.ToList();
                foreach (qmMainDisplay item in list)
                {
                    // A field added to the display entity must also be added here, or it will not
                    // appear in the response.
                    returnList.Add(new qmMainDisplay()
                    {
                        ArabicTime = item.ArabicTime,
                        ArrowDirection = item.ArrowDirection,
                        Contrast = item.Contrast,
                        DimmingTime = item.DimmingTime,
                        FlashCount = item.FlashCount,
                        ImageMethod = item.ImageMethod,
                        LogoIMG = item.LogoIMG,
                        Model = item.Model,
                        Protocol = item.Protocol,
                        RightToLeft = item.RightToLeft,
                        ScrollMessage = item.ScrollMessage,
                        ScrollMessageTime = item.ScrollMessageTime,
                        ShowServiceCode = item.ShowServiceCode,
                        ShowTerminalNo = item.ShowTerminalNo,
                        MainDisplayID = item.MainDisplayID,
                        RowID = item.RowID,
                        RowPiece = item.RowPiece,
                        StandardFont = item.StandardFont
                    });
                }
            }
            return returnList;
        }
    }
}
