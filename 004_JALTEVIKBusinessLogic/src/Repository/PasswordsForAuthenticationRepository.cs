/*
 * Reads the default logins from passwords_for_authentication in id order and writes one record at
 * a time, each call in its own database context.
 */
using System.Collections.Generic;
using System.Linq;
using JALTEVIK.BusinessLogic.Repository.Interfaces;
using JALTEVIK.BusinessLogic.Security;
using JALTEVIK.BusinessLogic.Security.Interfaces;
using JALTEVIK.Data;

namespace JALTEVIK.BusinessLogic.Repository
{
    public class PasswordsForAuthenticationRepository : IPasswordsForAuthenticationRepository
    {
        public IEnumerable<IPasswordsRecord> GetEntities()
        {
            using (var db = new JalteVikEntities())
                return db.passwords_for_authentication.OrderBy(row => row.id).ToList()
                    .Select(row => new PasswordsRecord { Id = row.id, Login = row.login, Password = row.password }).ToList();
        }

        public void Update(IPasswordsRecord record)
        {
            var passwordsRecord = (PasswordsRecord)record;
            using (var db = new JalteVikEntities())
            {
                // An Id of 0, or an Id with no stored row, adds a new row; after SaveChanges the
                // generated id is copied back, so saving the same record again updates that row.
                var row = db.passwords_for_authentication.Find(passwordsRecord.Id);
                if (row == null)
                    row = db.passwords_for_authentication.Add(new passwords_for_authentication());
                row.login = record.Login;
                row.password = record.Password;
                db.SaveChanges();
                passwordsRecord.Id = row.id;
            }
        }
    }
}
