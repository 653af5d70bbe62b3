/*
 * Declares a user entry with string id, name, password, role and comment fields, cloneable and
 * reporting field errors through IDataErrorInfo.
 */
using System;
using System.ComponentModel;

namespace JALTEVIK.ViewModels.Security.Interface
{
    public interface IUserViewModel : ICloneable, IDataErrorInfo
    {
        String Id { get; set; }
        String Username { get; set; }
        String Password { get; set; }
        String PasswordConfirm { get; set; }
        String Role { get; set; }
        String Comment { get; set; }
        String CurrentPassword { get; set; }
    }
}
