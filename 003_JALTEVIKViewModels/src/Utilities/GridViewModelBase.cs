/*
 * Base view model for a grid: Columns describes its columns, Source holds the rows, SelectedItems
 * holds the multi-selection and SelectedItem holds the focused row.
 */
using System.Collections.ObjectModel;
using DevExpress.Xpf.Mvvm;

namespace JALTEVIK.ViewModels.Utilities
{
    /// <summary>
    /// Базовая модель представления для таблицы
    /// </summary>
    public abstract class GridViewModelBase<T> : ViewModelBase
    {
        private T _selectedItem;

        public ObservableCollection<Column> Columns { get; protected set; }

        public ObservableCollection<T> Source { get; set; }

        public virtual T SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                _selectedItem = value;
                // Makes WPF query CanExecute again, so commands that depend on the selection
                // refresh after each change.
                System.Windows.Input.CommandManager.InvalidateRequerySuggested();
                RaisePropertyChanged("SelectedItem");
            }
        }

        public ObservableCollection<T> SelectedItems { get; set; }
    }
}
