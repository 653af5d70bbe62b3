using JALTEVIK.Data;

namespace JALTEVIK.BusinessLogic.Repository.Interfaces
{
    /// <summary>
    /// The stored autorun choices; User is the auto-login user (only its id is read when saving).
    /// </summary>
    public interface IAutorunRecord
    {
        bool IsAutorunChecked { get; set; }
        bool IsAutoLoginChecked { get; set; }
        user User { get; set; }
    }

    public interface IAutorunSettingsRepository
    {
        /// <summary>The stored record, or one with both flags off and no user when none is stored.</summary>
        IAutorunRecord GetAutorunSettings();
        /// <summary>Stores a new record or writes back the stored one.</summary>
        void Update(IAutorunRecord record);
    }
}
