/*
 * Looks up one main display by its ID and returns a copy of it, or a 404 when no row matches. The
 * copy is built inside the using block, while the context is still open, and carries only the
 * display settings listed there.
 */
using Dorrabex.QMagic.WebApi.Helpers;
using Dorrabex.QMagic.WebApi.Models;
using System.Linq;
using System.Net;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    public class GetMainDisplayController : BaseApiController
    {
        [HttpGet]
        // GET: api/GetMainDisplay
        public qmMainDisplay Get (int MainDisplayID)
        {
            using (var db = new QMagicEntities())
            {
                // FirstOrDefault yields null when no row has this ID, which the next line turns
                // into a 404 instead of returning an empty body.
                var Display = db.qmMainDisplay.Where(x => x.MainDisplayID == MainDisplayID).FirstOrDefault();
                if (Display == null) throw new HttpResponseException(HttpStatusCode.NotFound);
                // A new instance is returned instead of the tracked entity; fields not listed here
                // are left at their defaults.
                qmMainDisplay result = new qmMainDisplay()
                {
                    ArabicTime = Display.ArabicTime,
                    ArrowDirection = Display.ArrowDirection,
                    Contrast = Display.Contrast,
                    DimmingTime = Display.DimmingTime,
                    FlashCount = Display.FlashCount,
                    ImageMethod = Display.ImageMethod,
                    LogoIMG = Display.LogoIMG,
                    Model = Display.Model,
                    Protocol = Display.Protocol,
                    RightToLeft = Display.RightToLeft,
                    ScrollMessage = Display.ScrollMessage,
                    ScrollMessageTime = Display.ScrollMessageTime,
                    ShowServiceCode = Display.ShowServiceCode,
                    ShowTerminalNo = Display.ShowTerminalNo,
                    MainDisplayID = Display.MainDisplayID,
                    RowID  = Display.RowID,
                    RowPiece = Display.RowPiece,
                    StandardFont = Display.StandardFont
                };
                return result;
            }
        }
    }
}
