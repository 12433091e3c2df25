/*
 * Serves the MVC start page, setting its title before rendering the default view.
 */
using System.Web.Mvc;

namespace Dorrabex.QMagic.WebApi.Controllers
{
    public class HomeController : Controller
    {
        public ActionResult Index()
        {
            ViewBag.Title = "API Home";

            return View();
        }
    }
}
