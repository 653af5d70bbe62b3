/*
 * Edits a TimeSpan through an inner DevExpress editor, teTime, and up/down buttons that step
 * whichever two-character part the selection sits on. Value is the shared state. Its change
 * callback pushes it into teTime, and teTime's own edit events write it back and raise the
 * bubbling ValueChanged event. The buttons and arrow-key handlers read teTime.SelectionStart,
 * where offsets 0, 3 and 6 stand for hours, minutes and seconds. They then restore a two-character
 * selection so the next click acts on the same part. IsNextCell and SetFocus let a containing
 * control decide when arrow keys should leave this editor and when to return focus to it.
 */
#region

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Xpf.Editors;

#endregion

namespace JALTEVIK.Controls.Filter
{
    /// <summary>
    ///     Interaction logic for TextSpinEdit.xaml
    /// </summary>
    public partial class TextSpinEdit : UserControl
    {
        /// <summary>
        ///     Identifies the Value dependency property
        /// </summary>
        public static readonly DependencyProperty ValueProperty;

        /// <summary>
        ///     Identifies the EditValue dependency property
        /// </summary>
        public static readonly DependencyProperty EditValueProperty;

        public static readonly DependencyProperty MaximumProperty;
        public static readonly DependencyProperty MinimumProperty;

        private static readonly RoutedEvent ValueChangedEvent;
        private static readonly RoutedEvent IncreaseClickedEvent;
        private static readonly RoutedEvent DecreaseClickedEvent;

        /// <summary>
        /// Value starts at one second, and the allowed range runs from zero to 23:59:59 unless
        /// Minimum or Maximum are set. Only the buttons and ChangeTime check the range; assigning
        /// Value directly does not.
        /// </summary>
        static TextSpinEdit()
        {
            ValueProperty = DependencyProperty.Register("Value", typeof (TimeSpan), typeof (TextSpinEdit),
                new PropertyMetadata(new TimeSpan(0, 0, 1), OnValuePropertyChanged));

            EditValueProperty = DependencyProperty.Register("EditValue", typeof (object), typeof (TextSpinEdit));
            

            MaximumProperty = DependencyProperty.Register("Maximum", typeof (TimeSpan), typeof (TextSpinEdit),
                new UIPropertyMetadata(new TimeSpan(23, 59, 59)));

            MinimumProperty = DependencyProperty.Register("Minimum", typeof (TimeSpan), typeof (TextSpinEdit),
                new UIPropertyMetadata(TimeSpan.Zero));


            ValueChangedEvent = EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble,
                typeof (RoutedEventHandler), typeof (TextSpinEdit));

            IncreaseClickedEvent = EventManager.RegisterRoutedEvent("IncreaseClicked", RoutingStrategy.Bubble,
                typeof (RoutedEventHandler), typeof (TextSpinEdit));

            DecreaseClickedEvent = EventManager.RegisterRoutedEvent("DecreaseClicked", RoutingStrategy.Bubble,
                typeof (RoutedEventHandler), typeof (TextSpinEdit));
        }

        public TextSpinEdit()
        {
            InitializeComponent();
        }

        public TimeSpan Value
        {
            get { return (TimeSpan) GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public object EditValue
        {
            get { return GetValue(EditValueProperty); }
            set { SetValue(EditValueProperty, value); }
        }

        public TimeSpan Maximum
        {
            get { return (TimeSpan) GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public TimeSpan Minimum
        {
            get { return (TimeSpan) GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public event RoutedEventHandler ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        public event RoutedEventHandler IncreaseClicked
        {
            add { AddHandler(IncreaseClickedEvent, value); }
            remove { RemoveHandler(IncreaseClickedEvent, value); }
        }

        public event RoutedEventHandler DecreaseClicked
        {
            add { AddHandler(DecreaseClickedEvent, value); }
            remove { RemoveHandler(DecreaseClickedEvent, value); }
        }

        /// <summary>
        /// Copies a new Value into teTime so the displayed text follows it. When teTime raises its
        /// change event, teTime_EditValueChanged assigns Value again. WPF does not call this
        /// callback for an equal value, which stops the round trip.
        /// </summary>
        private static void OnValuePropertyChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            var teTextSpinEdit = target as TextSpinEdit;
            if (teTextSpinEdit != null)
            {
                teTextSpinEdit.teTime.EditValue = e.NewValue;
            }
        }

        /// <summary>
        /// teTime may report a DateTime. In that case only its hour, minute and second are kept,
        /// and the date and any milliseconds are dropped, so 14:05:30.250 on any day becomes
        /// 14:05:30. Anything else is cast straight to TimeSpan, so a null or a value of another
        /// type throws here. ValueChanged is raised after every report, even when Value ends up
        /// equal to the old one.
        /// </summary>
        protected void teTime_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            if (e.NewValue is DateTime)
            {
                var time = (DateTime) e.NewValue;
                Value = new TimeSpan(time.Hour, time.Minute, time.Second);
            }
            else
            {
                Value = (TimeSpan) e.NewValue;
            }
            this.RaiseEvent(new RoutedEventArgs(ValueChangedEvent));
        }

        /// <summary>
        /// The selection offset is captured before the change and before focusing. Focusing runs
        /// TeTime_OnGotFocus, which moves the selection to hours, so restoring the offset
        /// afterwards keeps the user on the same part. At or above Maximum nothing changes, but the
        /// selection is still restored.
        /// </summary>
        private void Increase_Click(object sender, RoutedEventArgs e)
        {
            int curSelected = teTime.SelectionStart;
            if (Value < Maximum)
            {
                ChangeTime(true);
            }
            teTime.Focus();
            teTime.SelectionStart = curSelected;
            teTime.SelectionLength = 2;
        }

        /// <summary>
        /// Mirrors Increase_Click against Minimum: at or below Minimum the value is left alone, but
        /// focus and selection are still restored.
        /// </summary>
        private void Decrease_Click(object sender, RoutedEventArgs e)
        {
            int curSelected = teTime.SelectionStart;
            if (Value > Minimum)
            {
                ChangeTime(false);
            }
            teTime.Focus();
            teTime.SelectionStart = curSelected;
            teTime.SelectionLength = 2;
        }

        /// <summary>
        /// Steps the part under teTime.SelectionStart by one; any offset other than 0, 3 or 6
        /// changes nothing. Each part is floored at zero on its own rather than borrowing from the
        /// part above, so decreasing the minutes of 10:00:30 leaves 10:00:30.
        /// </summary>
        private void ChangeTime(bool increase)
        {
            var dif = increase ? 1 : -1;
            switch (teTime.SelectionStart)
            {
                case 0:
                    
                    var hour = Value.Hours;
                    hour += dif;
                    // The lower bound is clamped on the part; the whole value is kept within
                    // Maximum, so 23:00:00 plus one hour gives 23:59:59, not 24:00:00.
                    if (hour < 0)
                    {
                        hour = 0;
                    }
                    var hourTime = new TimeSpan(hour, Value.Minutes, Value.Seconds);
                    Value = hourTime > Maximum ? Maximum : hourTime;
                    break;
                case 3:
                    var minute = Value.Minutes;
                    minute += dif;
                    if (minute < 0)
                    {
                        minute = 0;
                    }
                    // The TimeSpan constructor carries overflow into the next field, so 10:59:00
                    // plus one minute gives 11:00:00, not 10:60:00; past Maximum it stops at Maximum.
                    var minuteTime = new TimeSpan(Value.Hours, minute, Value.Seconds);
                    Value = minuteTime > Maximum ? Maximum : minuteTime;
                    break;
                case 6:
                    var second = Value.Seconds;
                    second += dif;
                    if (second < 0)
                    {
                        second = 0;
                    }
                    // Seconds carry the same way minutes do: 10:15:59 plus one second gives
                    // 10:16:00. A floored 0 leaves the value unchanged.
                    Value = new TimeSpan(Value.Hours, Value.Minutes, second);
                    break;

            }
            
        }

        /// <summary>
        /// Arrow keys move the selection between the three parts and wrap around, so Right from
        /// seconds returns to hours and Left from hours goes to seconds. An offset other than 0, 3
        /// or 6 leaves the selection where it is. The event is marked handled for every key, arrows
        /// or not.
        /// </summary>
        private void teTime_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Right)
            {
                int curSelected = teTime.SelectionStart;
                teTime.Focus();

                switch (curSelected)
                {
                    case 0:
                        teTime.SelectionStart = 3;
                        teTime.SelectionLength = 2;
                        break;
                    case 3:
                        teTime.SelectionStart = 6;
                        teTime.SelectionLength = 2;
                        break;
                    case 6:
                        teTime.SelectionStart = 0;
                        teTime.SelectionLength = 2;
                        break;
                }
            }
            else if (e.Key == Key.Left)
            {
                int curSelected = teTime.SelectionStart;
                teTime.Focus();

                switch (curSelected)
                {
                    case 0:
                        teTime.SelectionStart = 6;
                        teTime.SelectionLength = 2;
                        break;
                    case 3:
                        teTime.SelectionStart = 0;
                        teTime.SelectionLength = 2;
                        break;
                    case 6:
                        teTime.SelectionStart = 3;
                        teTime.SelectionLength = 2;
                        break;
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// Returns true only when the key points past the editor's edge: Right with the selection
        /// on seconds, or Left with it on hours. The selection is only read, never changed, so a
        /// caller can use this to move focus elsewhere instead of letting the key wrap inside the
        /// editor.
        /// </summary>
        public bool IsNextCell(Key key)
        {
            if (key == Key.Right)
            {
                if (teTime.SelectionStart == 6)
                {
                    return true;
                }

            }
            else if (key == Key.Left)
            {
                if (teTime.SelectionStart == 0)
                {
                    return true;
                }
            }
            return false;
        }

        public void SetFocus()
        {
            teTime.Focus();
        }

        /// <summary>
        /// Every time teTime gains focus, the hour part is selected. This is why the button
        /// handlers save and restore the selection around their Focus calls.
        /// </summary>
        private void TeTime_OnGotFocus(object sender, RoutedEventArgs e)
        {
            teTime.SelectionStart = 0;
            teTime.SelectionLength = 2;
        }

    }
}
