using System;
using System.Collections.Generic;

namespace JALTEVIK.ViewModels
{
    public class DesignAlarmRuleSettings : IAlarmRuleSettingsVm
    {
        /// <summary>
        /// Async notification of copying alarm rule's settings (filter and observation objects)
        /// </summary>
        public event AlarmRuleCopySettingsEventHandler CopyEvent;

        /// <summary>
        /// List of alarm rules
        /// </summary>
        public IAlarmRulesVm AlarmRulesVm{ get{ throw new NotImplementedException();}   }

        /// <summary>
        /// Edit alarm rule
        /// </summary>
        public  IAlarmRuleEditVm AlarmRuleEditVm { get { throw new NotImplementedException(); } }
     
    }
}
