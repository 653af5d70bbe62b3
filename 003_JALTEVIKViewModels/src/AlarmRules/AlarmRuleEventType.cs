/*
 * Byte-sized enum of alarm rule event kinds, where zero means None.
 */
namespace JALTEVIK.ViewModels.AlarmRules
{
    public enum AlarmRuleEventType : byte
    {
        None = 0,
        Device = 1,
        Channel = 2,
        External = 3
    }
}
