/*
 * Turns on attribute routes, such as those declared on DiffToolController, and then adds a
 * conventional fallback route.
 */
using System.Net.Http;
using System.Web.Http;

namespace WelreVan.FLU.DiffTool
{
    public static class WebApiConfig
    {
        public static void Register(HttpConfiguration config)
        {
            // Web API routes
            config.MapHttpAttributeRoutes();

            // The id segment may be left out, so a URL with only api/{controller} also matches.
            config.Routes.MapHttpRoute(
                name: "DefaultApi",
                routeTemplate: "api/{controller}/{id}",
                defaults: new { id = RouteParameter.Optional }
            );
        }
    }
}
