namespace JALTEVIK.BusinessLogic.SystemLog
{
    /// <summary>
    /// The event types the program logs; each value is the id of its event_concrete_type row.
    /// </summary>
    public enum SystemLogEventTypes : long
    {
        SystemMessages_AddDeviceError = 1,
        ChangeMdRuleToEnabled = 2,
        ChangeMdRuleToDisabled = 3,
        ChangeLiRuleToEnabled = 4,
        ChangeLiRuleToDisabled = 5,
        RecordFolderCreated = 6,
        RecordFolderEdited = 7,
        RecordFolderDeleted = 8
    }
}
