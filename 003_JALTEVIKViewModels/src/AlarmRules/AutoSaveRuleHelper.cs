using System.Collections.ObjectModel;
using System.Linq;
using JALTEVIK.BusinessLogic.RuleService;
using JALTEVIK.ViewModels.Surveillance;

namespace JALTEVIK.ViewModels.AlarmRules
{
    //класс, который содержит правила тревог, которые необходимо сохранить
    public class AutoSaveRuleHelper
    {
        private readonly IRuleService _ruleService;
        private readonly AlarmRuleEditVm _alarmRuleEditVm;
        private readonly IAlarmRuleEventsVm _alarmRuleEventsVm;

        private ObservableCollection<IAlarmRuleVm> AutoSaveRules { get; set; }
        private ObservableCollection<IAlarmRuleVm> Rules { get; set; }

        //конструктор
        public AutoSaveRuleHelper(IRuleService ruleService, AlarmRuleEditVm alarmRuleEditVm, IAlarmRuleEventsVm alarmRuleEventsVm, ObservableCollection<IAlarmRuleVm> rules)
        {
            _ruleService = ruleService;
            _alarmRuleEditVm = alarmRuleEditVm;
            _alarmRuleEventsVm = alarmRuleEventsVm;
            AutoSaveRules = new ObservableCollection<IAlarmRuleVm>();
            Rules = rules;
        }

        //передаем выбранный элемент, чтобы найти соответствующее событие "сигнал от камеры"
        public void InitializationSelectedObject(object selectedObject)
        {
            // With nothing queued, there is nothing to bring back into the tabs.
            if (selectedObject == null || AutoSaveRules == null || AutoSaveRules.Count == 0)
            {
                return;
            }
            IAlarmRuleVm itemSource = null;
            //если сигнал от устройства поступил
            if (selectedObject is DeviceViewModel)
            {
                //список от AutoSaveRules получаем самые последние элементы по условию
                itemSource = AutoSaveRules.LastOrDefault(r => r.IsDevice 
                                && r.Rule is AlarmInputRule
                                && (r.Rule as AlarmInputRule).Device.DeviceGuid == (selectedObject as DeviceViewModel).DeviceModel.DeviceGuid);
            }
            else if (selectedObject is ChannelViewModel)
            {
                //если сигнал от камеры поступил
                itemSource = AutoSaveRules.LastOrDefault(r => !r.IsDevice 
                                && r.Rule is MotionDetectionRule 
                                && (r.Rule as MotionDetectionRule).Channel.ChannelGuid == (selectedObject as ChannelViewModel).ChannelModel.ChannelGuid);
            }
            //если такой элемент есть, инициализируем вкладки
            if (itemSource != null)
            {
                // The events tab is loaded before the edit tab.
                _alarmRuleEventsVm.Initialization(itemSource);
                _alarmRuleEditVm.EditRule(itemSource, false);
            }
        }

        //добавляем правило тревоги
        public void AddRule(object selectedObject)
        {
            //проверка
            if (selectedObject == null) return;

            // A rule is queued only once it can be built from the edit form and passes validation,
            // so queued rules are already valid.
            var recordeableRule = _alarmRuleEditVm.CreateRecordeableRule();
            if (recordeableRule == null)
            {
                return;
            }
            var ruleVm = new AlarmRuleVm(recordeableRule);

            //проверка правила тревоги на валидность данных
            if (!ruleVm.Validate(true))
            {
                return;
            }

            //получаем существующее правило тревоги
            var existRule = _alarmRuleEditVm.GetExistRule(AutoSaveRules, ruleVm);
            //если существует, удаляем и создаем новое
            if (existRule != null)
            {
                // A rule already in the queue is replaced, not duplicated, and the new one goes to
                // the end.
                AutoSaveRules.Remove(existRule);
                AutoSaveRules.Add(ruleVm);
                return;
            }

            //иначе добавляем новое
            AutoSaveRules.Add(ruleVm);
        }

        //очистка списка
        public void Clear()
        {
            AutoSaveRules.Clear();
        }

        //сохраняем правила тревог
        public void Save()
        {
            //если нет правил тревог, возвращаемся
            if (AutoSaveRules.Count == 0)
            {
                return;
            }
            foreach (var autoSaveRule in AutoSaveRules)
            {
                //если правило тревоги можно сохранить
                if (autoSaveRule.Validate(true) && autoSaveRule.Validate(Rules))
                {
                    _ruleService.SaveRule(autoSaveRule.Rule);
                    //добавляем в коллекцию выбранных правил тревоги
                    Rules.Add(autoSaveRule);
                }
            }
        }
    }
}
