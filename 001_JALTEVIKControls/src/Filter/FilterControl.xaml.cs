/*
 * Provides a date and time-range filter panel that tells subscribers whenever the chosen day or
 * time window changes. Calendar selection changes and edits in either time editor all lead to
 * OnRefreshTree. OnRefreshTree raises AutoRefreshTree with the current Date, TimeBegin and
 * TimeEnd, read straight from the child controls. The IsFindFiles dependency property is not used
 * here itself; its change callback passes each new value on to the calendar. Initialize sets the
 * full-day range, and the calendar's search mode is switched through ActivateCalendarSearch and
 * DeactivateCalendarSearch.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using API;
using JALTEVIK.Controls.MessageBox;

namespace JALTEVIK.Controls.Filter
{
    /// <summary>
    /// Interaction logic for FilterControl.xaml
    /// </summary>
    public partial class FilterControl : UserControl, IFilterControl
    {
        #region Fields 

        #region DependencyProperty
        /// <summary>
        /// The default is FindFileLocation.None, and the callback runs only on changes, so the
        /// calendar keeps its own value until IsFindFiles is first set to something else.
        /// </summary>
        public static readonly DependencyProperty IsFindFilesProperty;

        #endregion DependencyProperty

        /// <summary>
        /// Backing delegate for the AutoRefreshTree event; it stays null until something
        /// subscribes, which OnRefreshTree checks before raising.
        /// </summary>
        private EventHandler<FilterEventArgs> _autoRefreshTree;

        #endregion Fields

        #region Ctors

        static FilterControl()
        {
            // IsFindFiles property
            IsFindFilesProperty = DependencyProperty.Register("IsFindFiles", typeof(FindFileLocation), typeof(FilterControl),
                                                              new PropertyMetadata(FindFileLocation.None, IsFindFilesChanged));
        }

        public FilterControl()
        {
            InitializeComponent();
            // Bindings in the XAML resolve against this control's own properties.
            DataContext = this;
            calendar.DateTime = DateTime.Today;
        }

        #endregion Ctors

        #region Properties

        /// <summary>Gets or sets IsFindFiles property status.</summary>
        public FindFileLocation IsFindFiles
        {
            get { return (FindFileLocation)GetValue(IsFindFilesProperty); }
            set { SetValue(IsFindFilesProperty, value); }
        }

        public Control GetControl()
        {
            return this;
        }

        public DateTime Date
        {
            get { return calendar.DateTime; }
        }

        public TimeSpan TimeBegin
        {
            get { return tseTimeBegin.Value; }
        }

        public TimeSpan TimeEnd
        {
            get { return tseTimeEnd.Value; }
        }

        #endregion Properties

        #region Event handlers

        // invoked when the property is changed
        private static void IsFindFilesChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            var obj = target as FilterControl;
            if (obj != null)
            {
                obj.calendar.IsFindFiles = (FindFileLocation)e.NewValue;
            }
        }

        private void calendar_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            OnRefreshTree();
        }

        /// <summary>
        /// Changing comes before the new time is committed to TimeBegin or TimeEnd, so the refresh is
        /// queued on the dispatcher and reads the time once the edit has set it.
        /// </summary>
        private void timeEnd_EditValueChanging(object sender, DevExpress.Xpf.Editors.EditValueChangingEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(OnRefreshTree));
        }

        private void timeBegin_EditValueChanging(object sender, DevExpress.Xpf.Editors.EditValueChangingEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(OnRefreshTree));
        }

        private void tseTime_ValueChanged(object sender, RoutedEventArgs e)
        {
            // If the begin time is later than the end, for example 18:00 against 09:00, the user
            // is warned and the begin editor is set back to 09:00, so the range collapses to one
            // point instead of staying inverted.
            if (TimeBegin > TimeEnd)
            {
                MessageBoxWindow.Show(JALTEVIK.Controls.Resources.UiCoreResource.ErrorPeriodMessage);
                tseTimeBegin.teTime.EditValue = TimeEnd;
            }
        }

        private void OnRefreshTree()
        {
            if (_autoRefreshTree != null)
            {
                // A new empty event-type list is passed on each raise, so handlers receive a date
                // and time window with no type filter set here.
                _autoRefreshTree(this, new FilterEventArgs(Date, TimeBegin, TimeEnd, new List<RecordEventType>()));
            }
        }

        #endregion Event Handlers

        #region IFilterControl members
        public event EventHandler<FilterEventArgs> AutoRefreshTree
        {
            add { _autoRefreshTree += value; }
            remove { _autoRefreshTree -= value; }
        }

        public void Initialize()
        {
            // Spans the whole day, 00:00:00 to 23:59:59.
            tseTimeBegin.Value = new TimeSpan();
            tseTimeEnd.Value = new TimeSpan(23, 59, 59);
        }

        public void ActivateCalendarSearch()
        {
            calendar.ActivateCalendarSearch();
        }

        public void DeactivateCalendarSearch()
        {
            calendar.DeactivateCalendarSearch();
        }
        #endregion
    }
}
