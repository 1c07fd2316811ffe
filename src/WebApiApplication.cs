/*
 * Runs once when the application starts. It sets global Json.NET defaults before Web API routes
 * are registered.
 */
using System.Web.Http;
using Newtonsoft.Json;
using WelreVan.FLU.DiffToolLib;

namespace WelreVan.FLU.DiffTool
{
    public class WebApiApplication : System.Web.HttpApplication
    {
        protected void Application_Start()
        {
            SetDefaultJsonSerializerSettings();
            GlobalConfiguration.Configure(WebApiConfig.Register);
        }

        private void SetDefaultJsonSerializerSettings()
        {
            // Serializers using these defaults escape HTML-sensitive characters in strings.
            JsonConvert.DefaultSettings = () => new JsonSerializerSettings() { StringEscapeHandling = StringEscapeHandling.EscapeHtml, };
        }
    }
}
