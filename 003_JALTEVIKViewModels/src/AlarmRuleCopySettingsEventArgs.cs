namespace JALTEVIK.ViewModels
{
    //класс для события копирования событий
    public class AlarmRuleCopySettingsEventArgs : System.EventArgs
    {
        //поле для хранения текущего события для копирования
        public AlarmRules.IAlarmRuleVm AlarmRuleVm { get; private set; }
        //поле для диалога
        public bool IsSelectedAll { get; private set; }

        /// <summary>
        /// IsSelectedAll is handed to the copy dialog as its starting "select all" state and is
        /// false unless the caller passes true.
        /// </summary>
        public AlarmRuleCopySettingsEventArgs(AlarmRules.IAlarmRuleVm alarmRuleVm, bool isSelectedAll = false)
        {
            AlarmRuleVm = alarmRuleVm;
            IsSelectedAll = isSelectedAll;
        }
    }
}
