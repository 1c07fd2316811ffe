/*
 * Reads users, job histories and report text from PostgreSQL over one connection that the
 * constructor opens and Dispose closes. Each public query passes its SQL, at most one value bound
 * as @p, and a row mapper to Read, which returns all mapped rows as a list.
 */
using Npgsql;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using WelreVan.ClinicalModel.EntityObjects;

namespace WelreVan.ClinicalModel
{
    /// <summary>The clinical model's data access, through Npgsql: no EF6 provider for PostgreSQL is served.</summary>
    public class EF6EntityManager : IDisposable
    {
        /// <summary>
        /// The connection string is looked up under the ClinicalModel name, and every query on this
        /// instance shares this connection.
        /// </summary>
        private readonly NpgsqlConnection _Connection = new NpgsqlConnection(ConfigurationManager.ConnectionStrings["ClinicalModel"].ConnectionString);

        public EF6EntityManager()
        {
            _Connection.Open();
        }

        public List<User> GetUsers()
        {
            // Read still binds @p, as DBNull, though this query does not use it.
            return Read("SELECT id, name FROM users", null, row => new User { Id = row.GetInt32(0), Name = row.GetString(1) });
        }

        public List<JobHistory> GetJobHistories(Guid jobGuid)
        {
            // Rows come oldest first by saved, and a NULL user_id maps to a null UserId. User is
            // left unset here.
            return Read("SELECT id, user_id, saved FROM job_histories WHERE job_guid = @p ORDER BY saved", jobGuid,
                row => new JobHistory { Id = row.GetInt32(0), UserId = row[1] as int?, Saved = row.GetDateTime(2) });
        }

        public string GetReport(Guid? jobGuid, int? jobHistoryId)
        {
            // With no history id, the current report is read from jobs by guid; otherwise the
            // saved copy is read from job_histories by id.
            string sql = jobHistoryId == null ? "SELECT report FROM jobs WHERE guid = @p" : "SELECT report FROM job_histories WHERE id = @p";
            // Boxing a null int? yields null, so the ?? falls back to the guid. If both are null,
            // @p is NULL, no row matches and the result is null.
            return Read(sql, (object)jobHistoryId ?? jobGuid, row => row[0] as string).FirstOrDefault();
        }

        private List<T> Read<T>(string sql, object parameter, Func<NpgsqlDataReader, T> map)
        {
            List<T> rows = new List<T>();
            using (NpgsqlCommand command = new NpgsqlCommand(sql, _Connection))
            {
                command.Parameters.AddWithValue("p", parameter ?? DBNull.Value);
                // The mapper runs while the reader is open, so each row is copied into the list
                // before the reader closes.
                using (NpgsqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        rows.Add(map(reader));
                    }
                }
            }
            return rows;
        }

        public void Dispose()
        {
            _Connection.Dispose();
        }
    }
}
