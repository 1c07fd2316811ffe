/*
 * Exposes two Web API endpoints that hand diff work to DiffToolWebServicesLib. One returns the
 * diff selections for a job, using the shared user list. The other reads a report GUID and two
 * optional job-history numbers from a JSON body and returns the library's diff string. Each
 * request creates and disposes its own library instance, and any failure is logged and then
 * rethrown.
 */
using WelreVan.ClinicalModel.EntityObjects;
using WelreVan.FLU.DiffToolLib;
using Newtonsoft.Json.Linq;
using NLog;
using Poiesis.Foundation;
using System;
using System.Linq;
using System.Web;
using System.Web.Http;

namespace WelreVan.FLU.DiffTool.Controllers
{
    public class DiffToolController : ApiController
    {
        /// <summary>
        /// User list shared by all requests; a cache miss loads every user from the database and
        /// the array is kept for 5.0 minutes.
        /// </summary>
        private static User[] Users
        {
            get
            {
                return HttpRuntime.Cache.GetOrStore("Users", () =>
                {
                    using (ClinicalModel.EF6EntityManager entityManager = new ClinicalModel.EF6EntityManager())
                    {
                        return entityManager.GetUsers().ToArray();
                    }
                },
                5.0);
            }
        }

        [Route("api/Report/DiffSelection")]
        [HttpGet]
        public ReportDiffSelection GetDiffSelections([FromUri] Guid jobGuid)
        {
            try
            {
                using (DiffToolWebServicesLib diffToolWebServicesLib = new DiffToolWebServicesLib())
                {
                    // Reading Users here goes through the cache, so a request that finds it
                    // expired waits for the full user load before the lookup runs.
                    return diffToolWebServicesLib.GetDiffSelection(jobGuid, Users);
                }
            }
            catch (Exception ex)
            {
                _Logger.Error("Error getting diff selections.", ex);
                // A bare throw rethrows the same exception with its stack trace, so the client
                // still receives an error response.
                throw;
            }
        }

        [Route("api/Report/ReportDiff")]
        [HttpPost]
        public string GetReportDiff([FromBody] JObject parameters)
        {
            try
            {
                dynamic json = parameters;
                // A missing key or a JSON null gives a null GUID, which is passed on to the
                // library unchanged.
                Guid? reportGuid = json["reportGuid"];
                _Logger.Info("Enter for job {0}", reportGuid);
                int? jobHistory1 = null;
                // The token is compared as text with "null"; that text, a JSON null or a missing
                // key leaves the history null, meaning no history version is chosen.
                if ((string)json["jobHistory1"] != "null")
                {
                    // A value that does not convert to an integer throws here, and the catch below
                    // logs and rethrows it.
                    jobHistory1 = json["jobHistory1"];
                }
                int? jobHistory2 = null;
                if ((string)json["jobHistory2"] != "null")
                {
                    jobHistory2 = json["jobHistory2"];
                }

                // Declared outside the using block so the result is still available after the
                // library instance is disposed.
                string diffStr = null;
                using (DiffToolWebServicesLib diffToolWebServicesLib = new DiffToolWebServicesLib())
                {
                    _Logger.Debug("Getting report diff for current job: {0} against job history 1: {1} and job history 2: {2}.", reportGuid, jobHistory1, jobHistory2);
                    diffStr = diffToolWebServicesLib.GetReportDiff(jobHistory1, jobHistory2, reportGuid);
                }
                _Logger.Debug("Successful report diff for current job: {0} against job history 1: {1} and job history 2: {2}.", reportGuid, jobHistory1, jobHistory2);
                _Logger.Info("Exit for job {0}", reportGuid);
                return diffStr;
            }
            catch (Exception ex)
            {
                _Logger.Error("Error getting report diff.", ex);
                throw;
            }
        }

        /// <summary>
        /// Named after this class, so log lines from both endpoints share one logger name.
        /// </summary>
        private Logger _Logger = LogManager.GetCurrentClassLogger();
    }
}
