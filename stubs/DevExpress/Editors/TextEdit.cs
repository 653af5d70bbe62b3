// Stand-in for DevExpress.Xpf.Editors.TextEdit and its edit-value events (DevExpress WPF is not
// served): a text box whose EditValue is the text read through a DateTime mask.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Editors
{
    public enum MaskType
    {
        /// <summary>
        /// DevExpress's MaskType has more kinds, such as Simple, Numeric and RegEx; this stub has
        /// only None and DateTime.
        /// </summary>
        None,
        DateTime
    }

    public class EditValueChangedEventArgs : EventArgs
    {
        public EditValueChangedEventArgs(object oldValue, object newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public object OldValue { get; private set; }
        public object NewValue { get; private set; }
    }

    /// <summary>Raised (bubbling) before EditValue takes a new value.</summary>
    public class EditValueChangingEventArgs : RoutedEventArgs
    {
        public EditValueChangingEventArgs(object oldValue, object newValue)
            : base(TextEdit.EditValueChangingEvent)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public object OldValue { get; private set; }
        public object NewValue { get; private set; }
    }

    public delegate void EditValueChangingEventHandler(object sender, EditValueChangingEventArgs e);

    public delegate void EditValueChangedEventHandler(object sender, EditValueChangedEventArgs e);

    public class TextEdit : TextBox
    {
        private object _editValue;
        private bool _isSettingText;

        public MaskType MaskType { get; set; }
        public string Mask { get; set; }
        public bool MaskUseAsDisplayFormat { get; set; }

        public event EditValueChangedEventHandler EditValueChanged;

        public static readonly RoutedEvent EditValueChangingEvent = EventManager.RegisterRoutedEvent(
            "EditValueChanging", RoutingStrategy.Bubble, typeof(EditValueChangingEventHandler), typeof(TextEdit));

        public event EditValueChangingEventHandler EditValueChanging
        {
            add { AddHandler(EditValueChangingEvent, value); }
            remove { RemoveHandler(EditValueChangingEvent, value); }
        }

        /// <summary>A TimeSpan or DateTime is shown through the mask; typing a text that fits the mask gives a DateTime.</summary>
        public object EditValue
        {
            get { return _editValue; }
            set
            {
                // In this stub EditValue is a plain property, not a dependency property as in
                // DevExpress, so it cannot be a binding target. EditValueChanging here cannot
                // cancel the change either, whereas DevExpress's arguments have IsCancel.
                if (Equals(_editValue, value))
                    return;
                var oldValue = _editValue;
                RaiseEvent(new EditValueChangingEventArgs(oldValue, value));
                _editValue = value;
                _isSettingText = true;
                Text = Format(value);
                _isSettingText = false;
                var handler = EditValueChanged;
                if (handler != null)
                    handler(this, new EditValueChangedEventArgs(oldValue, value));
            }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            DateTime parsed;
            if (!_isSettingText && MaskType == MaskType.DateTime &&
                DateTime.TryParseExact(Text, Mask, CultureInfo.InvariantCulture, DateTimeStyles.None, out parsed))
            {
                EditValue = parsed;
            }
        }

        private string Format(object value)
        {
            if (value is TimeSpan)
                value = DateTime.Today.Add((TimeSpan)value);
            if (value is DateTime && Mask != null)
                return ((DateTime)value).ToString(Mask, CultureInfo.InvariantCulture);
            return value == null ? string.Empty : value.ToString();
        }
    }
}
