/*
 * Adds the Basic credentials handler to every Web API request, ahead of the controllers, and maps
 * api/{controller}/{id} routes in which id may be left out.
 */
using Dorrabex.QMagic.WebApi.Infrastructure;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi
{
    public static class WebApiConfig
    {
        public static void Register(HttpConfiguration config)
        {
            config.MessageHandlers.Add(new BasicAuthenticationHandler());

            config.Routes.MapHttpRoute(
                name: "DefaultApi",
                routeTemplate: "api/{controller}/{id}",
                defaults: new { id = RouteParameter.Optional }
            );
        }
    }
}
