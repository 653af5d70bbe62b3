/*
 * Keeps users in the database, hashing passwords with PBKDF2 into a "salt:hash" string and
 * checking them by re-deriving with the stored salt. Each method opens and disposes its own
 * context, so returned UserRecords are detached copies. Both Login overloads find a row and pass
 * it to RecordLogin, which writes a user_history entry before mapping the row to a UserRecord.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using JALTEVIK.BusinessLogic.Security.Interfaces;
using JALTEVIK.Data;

namespace JALTEVIK.BusinessLogic.Security
{
    public class UsersRepository : IUsersRepository
    {
        private const int Iterations = 1000;

        /// <summary>
        /// "salt:hash", both Base64: PBKDF2 (HMAC-SHA1, 1000 iterations, 16-byte salt, 20-byte hash).
        /// </summary>
        public static string HashPassword(string password)
        {
            // Asking for a 16-byte salt makes Rfc2898DeriveBytes generate a random one. Its
            // default PRF is HMAC-SHA1, so two hashes of the same password differ.
            using (var pbkdf2 = new Rfc2898DeriveBytes(password, 16, Iterations))
                return Convert.ToBase64String(pbkdf2.Salt) + ":" + Convert.ToBase64String(pbkdf2.GetBytes(20));
        }

        private static bool Matches(string passwordHash, string password)
        {
            // A null hash becomes an empty string, which splits into one part, so a user without a
            // stored hash never matches.
            var parts = (passwordHash ?? "").Split(':');
            if (parts.Length != 2 || password == null)
                return false;
            // Re-derives 20 bytes from the stored salt and compares their Base64 form with the
            // stored hash text.
            using (var pbkdf2 = new Rfc2898DeriveBytes(password, Convert.FromBase64String(parts[0]), Iterations))
                return Convert.ToBase64String(pbkdf2.GetBytes(20)) == parts[1];
        }

        private static UserRecord ToRecord(user row)
        {
            // Only the first role is carried over; a user with no role gets a null RoleId.
            return new UserRecord
            {
                Id = row.id, Username = row.username, Comment = row.comment,
                RoleId = row.roles.Select(r => r.id).FirstOrDefault()
            };
        }

        private static UserRecord RecordLogin(JalteVikEntities db, user row)
        {
            if (row == null)
                return null;
            // Every successful lookup adds a history row stamped with local time and saves it at
            // once.
            db.user_history.Add(new user_history { user = row, last_logged = DateTime.Now });
            db.SaveChanges();
            return ToRecord(row);
        }

        public IList<UserRecord> GetUsers()
        {
            using (var db = new JalteVikEntities())
                return db.users.Include("roles").OrderBy(u => u.username).ToList().Select(ToRecord).ToList();
        }

        public void Create(UserRecord user, string password)
        {
            using (var db = new JalteVikEntities())
            {
                var row = new user
                {
                    id = Guid.NewGuid().ToString(), username = user.Username, comment = user.Comment,
                    password_hash = HashPassword(password), creation_date = DateTime.Now
                };
                // The role is looked up by its id in the same context, so the join row links to
                // the existing role.
                row.roles.Add(db.roles.Find(user.RoleId));
                db.users.Add(row);
                db.SaveChanges();
                // The id is generated here as a new Guid string and written back to the caller's
                // record.
                user.Id = row.id;
            }
        }

        public void Update(UserRecord user)
        {
            using (var db = new JalteVikEntities())
            {
                // Single throws when no user has this id.
                var row = db.users.Include("roles").Single(u => u.id == user.Id);
                row.username = user.Username;
                row.comment = user.Comment;
                // Clearing before adding leaves the user with exactly one role afterwards.
                row.roles.Clear();
                row.roles.Add(db.roles.Find(user.RoleId));
                db.SaveChanges();
            }
        }

        public void Delete(string id)
        {
            using (var db = new JalteVikEntities())
            {
                // Autorun preferences are kept but unlinked from the user. History rows are
                // deleted and role links cleared, so the user row itself can then be removed in
                // one save.
                var row = db.users.Include("roles").Include("autorun_preferences").Include("user_history").Single(u => u.id == id);
                foreach (var autorun in row.autorun_preferences.ToList())
                    autorun.user = null;
                db.user_history.RemoveRange(row.user_history.ToList());
                row.roles.Clear();
                db.users.Remove(row);
                db.SaveChanges();
            }
        }

        public bool CheckPassword(string id, string password)
        {
            using (var db = new JalteVikEntities())
            {
                var row = db.users.Find(id);
                return row != null && Matches(row.password_hash, password);
            }
        }

        public void ChangePassword(string id, string password)
        {
            using (var db = new JalteVikEntities())
            {
                db.users.Find(id).password_hash = HashPassword(password);
                db.SaveChanges();
            }
        }

        public UserRecord Login(string username, string password)
        {
            using (var db = new JalteVikEntities())
                return RecordLogin(db, db.users.Include("roles").Where(u => u.username == username).ToList()
                                              .FirstOrDefault(u => Matches(u.password_hash, password)));
        }

        public UserRecord Login(string id)
        {
            using (var db = new JalteVikEntities())
                return RecordLogin(db, db.users.Include("roles").SingleOrDefault(u => u.id == id));
        }
    }
}
