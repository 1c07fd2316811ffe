/*
 * Plain data holders for user and job-history rows. JobHistory.User is not read from the database
 * but attached later by matching UserId.
 */
using System;

namespace WelreVan.ClinicalModel.EntityObjects
{
    public class User
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public class JobHistory
    {
        public int Id { get; set; }
        public int? UserId { get; set; }
        public User User { get; set; }
        public DateTime Saved { get; set; }
    }
}
