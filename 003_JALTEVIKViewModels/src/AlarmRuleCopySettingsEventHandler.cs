/*
 * Delegate signature for alarm rule copy events, passing AlarmRuleCopySettingsEventArgs.
 */
using JALTEVIK.ViewModels.AlarmRules;

namespace JALTEVIK.ViewModels
{
    public delegate void AlarmRuleCopySettingsEventHandler(object sender, AlarmRuleCopySettingsEventArgs e);
}
