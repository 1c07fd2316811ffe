/*
 * Lists a job's saved histories with their users attached, and compares two versions of a report
 * as a DiffPlex inline diff serialized to JSON. Both read through one entity manager that is
 * disposed with this object.
 */
using DiffPlex.DiffBuilder;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using WelreVan.ClinicalModel;
using WelreVan.ClinicalModel.EntityObjects;

namespace WelreVan.FLU.DiffToolLib
{
    public class ReportDiffSelection
    {
        public Guid JobGuid { get; set; }
        public List<JobHistory> JobHistories { get; set; }
    }

    public class DiffToolWebServicesLib : IDisposable
    {
        private readonly EF6EntityManager _EntityManager = new EF6EntityManager();

        public ReportDiffSelection GetDiffSelection(Guid jobGuid, User[] users)
        {
            List<JobHistory> histories = _EntityManager.GetJobHistories(jobGuid);
            foreach (JobHistory history in histories)
            {
                // Each history gets the first user whose Id equals its UserId, or null when none
                // matches or UserId is null.
                history.User = users.FirstOrDefault(user => user.Id == history.UserId);
            }
            return new ReportDiffSelection { JobGuid = jobGuid, JobHistories = histories };
        }

        /// <summary>A null history stands for the job's current report.</summary>
        public string GetReportDiff(int? jobHistory1, int? jobHistory2, Guid? reportGuid)
        {
            // Either side may be the current report. For example, (null, 5, g) diffs job g's
            // current report, as old text, against history 5.
            return JsonConvert.SerializeObject(InlineDiffBuilder.Diff(_EntityManager.GetReport(reportGuid, jobHistory1), _EntityManager.GetReport(reportGuid, jobHistory2)));
        }

        public void Dispose()
        {
            _EntityManager.Dispose();
        }
    }
}
