using JALTEVIK.BusinessLogic.RuleService;

namespace JALTEVIK.ViewModels
{
    //VM для представления элементов в выпадающем списке, в котором выбирается событие
    public class AlarmNumberVm
    {
        //поле для хранения номера в выпадающем списке выбора событий
        public int AlarmNumber { get; set; }
        //поле для хранения свойства, которое блокирует пункт списка выбора событий
        public bool IsEnabled { get; set; }

        //конструктор, аргумент isEnabled имеет значение по умолчанию
        public AlarmNumberVm(int number, bool isEnabled = false)
        {
            AlarmNumber = number;
            IsEnabled = isEnabled;
        }

        //статический метод, возвращающий элемент по умолчанию
        public static AlarmNumberVm GetDefault()
        {
            // The default item is number 1 and starts disabled, because the constructor's default
            // for isEnabled is false.
            return new AlarmNumberVm(1, false);
        }

        //этот метод задаёт формат отображения элемента в выпадающем списке
        public override string ToString()
        {
            // Any number of zero or below shows as "..." instead of the number, so a placeholder
            // item can sit in the list.
            if (AlarmNumber <= 0)
            {
                return "...";
            }
            else
            {
                return AlarmNumber.ToString();
            }
        }
    }
}
