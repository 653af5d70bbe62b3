/*
 * Event handlers and a converter for the screens' templates, which live in a ResourceDictionary.
 * Each handler reads its view model from the sender's DataContext, and some also read one from its
 * Tag. It then passes on what bindings cannot: selections from trees, lists and grids, committed
 * edits, and answers from folder, file, name and confirmation dialogs. Some handlers share state.
 * The group tree's singleton SelectedItem is written on selection and read on removal, and the
 * name dialog's OK sets the DialogResult that OnSaveGridAs waits for. The casts are direct, so a
 * template whose DataContext has the wrong type throws.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using JALTEVIK.BusinessLogic;
using JALTEVIK.BusinessLogic.Archive;
using JALTEVIK.BusinessLogic.Archive.Interfaces;
using JALTEVIK.BusinessLogic.Helpers;
using JALTEVIK.BusinessLogic.RuleService;
using JALTEVIK.BusinessLogic.Security;
using JALTEVIK.ViewModels;
using JALTEVIK.ViewModels.AlarmRules;
using JALTEVIK.ViewModels.Archive;
using JALTEVIK.ViewModels.Archive.Interface;
using JALTEVIK.ViewModels.Controls.DownloadArchive;
using JALTEVIK.ViewModels.DeviceConfig;
using JALTEVIK.ViewModels.Surveillance;
using JALTEVIK.ViewModels.SystemLog;

namespace JALTEVIK.Views
{
    /// <summary>What the screens' controls hand to their view models beyond bindings.</summary>
    public partial class Screens : ResourceDictionary
    {
        public Screens()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Gives null when the sender is null or not a FrameworkElement; OnCellLoaded relies on
        /// this to stop its walk up the tree.
        /// </summary>
        private static object ViewModel(object sender)
        {
            var element = sender as FrameworkElement;
            return element == null ? null : element.DataContext;
        }

        // A tree's selected device or channel is the view model's SelectedItems.
        private void OnTreeSelectionChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // A device tree and a device config screen share this handler; one of the two casts is
            // expected to succeed.
            var tree = ViewModel(sender) as IDeviceTreeViewModel;
            var config = ViewModel(sender) as IDeviceConfigViewModel;
            // The ?? applies only in the config branch. A config view model whose SelectedItems is
            // null gets a new collection, which is stored back so later selections reuse it.
            var items = tree != null ? tree.SelectedItems : config.SelectedItems ?? (config.SelectedItems = new ObservableCollection<object>());
            // Cleared first so the collection always holds at most the one node now selected, or
            // none when the selection is cleared.
            items.Clear();
            if (e.NewValue != null)
                items.Add(e.NewValue);
            // SelectedItem becomes null when the node is not an IDeviceViewModel.
            if (config != null)
                config.SelectedItem = e.NewValue as IDeviceViewModel;
        }

        private void OnSearchSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var addDevice = (IAddDeviceViewModel)ViewModel(sender);
            // The selection is set before FillManualAddparameters runs, because that call works
            // from it.
            addDevice.SelectedAutoSearchItems = ((ListView)sender).SelectedItems;
            addDevice.FillManualAddparameters();
        }

        // An edited login or password enables the table's save.
        private void OnPasswordEdited(object sender, DataGridCellEditEndingEventArgs e)
        {
            // Only committed edits count; an edit cancelled with Esc leaves the flag as it was.
            if (e.EditAction == DataGridEditAction.Commit)
                ((IAddDeviceViewModel)ViewModel(sender)).IsPasswordGridModified = true;
        }

        // The grid can't make a row of the interface its collection holds: the button adds a stored
        // record's class, which the table's save inserts.
        private void OnAddPassword(object sender, RoutedEventArgs e)
        {
            var addDevice = (IAddDeviceViewModel)ViewModel(sender);
            addDevice.DefaultPasswordCollection.Add(new PasswordsRecord());
            // The flag is raised without any edit, so the new empty row can be saved at once.
            addDevice.IsPasswordGridModified = true;
        }

        private void OnGroupSelectionChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // The singleton's SelectedItem is written before the command runs; OnRemoveGroup reads
            // this value later.
            ChannelGroupTreeViewModel.Instance.SelectedItem = e.NewValue;
            ((AddDeviceViewModel)ViewModel(sender)).SetSelectedGroupTreeItemCommand.Execute(e.NewValue);
        }

        private void OnRemoveGroup(object sender, RoutedEventArgs e)
        {
            var selected = ChannelGroupTreeViewModel.Instance.SelectedItem;
            // The remove command takes a list. Here it holds just the one selected group, and
            // nothing happens when no group is selected.
            if (selected != null)
                ((AddDeviceViewModel)ViewModel(sender)).RemoveGropsCommand.Execute(new System.Collections.ArrayList { selected });
        }

        private void OnCopyModeToAll(object sender, RoutedEventArgs e)
        {
            var recordModes = (IRecordModesViewModel)ViewModel(sender);
            // Copying needs a source channel; with none selected the click does nothing.
            if (recordModes.SelectedChannelViewModel != null)
                recordModes.CopyModeToAllChannels();
        }

        private void OnDayFocused(object sender, RoutedEventArgs e)
        {
            // The day's own DataContext is the day schedule, while the Tag carries the schedules
            // view model above it.
            var schedules = (ISchedulesViewModel)((FrameworkElement)sender).Tag;
            schedules.SelectedDailySchedule = (IDailySchedule)ViewModel(sender);
        }

        private void OnIntervalSelected(object sender, SelectionChangedEventArgs e)
        {
            var schedules = (ISchedulesViewModel)((FrameworkElement)sender).Tag;
            // The day is set before the interval so that SelectedScheduleInterval belongs to that
            // day; an empty selection gives a null interval.
            schedules.SelectedDailySchedule = (IDailySchedule)ViewModel(sender);
            schedules.SelectedScheduleInterval = ((ListBox)sender).SelectedItem as IScheduleInterval;
        }

        private void OnCopyDay(object sender, RoutedEventArgs e)
        {
            var copy = new SchedulesCopyViewModel((ISchedulesViewModel)ViewModel(sender));
            // Initialization runs before the window is shown, so the dialog opens with its data
            // filled in.
            copy.Initialization();
            var window = Dialogs.Window(copy, "Копирование расписания дня");
            // Apply closes the dialog; ShowDialog blocks until then.
            copy.OnApply += (s, a) => window.Close();
            window.ShowDialog();
        }

        // A schedule that channels or rules use is deleted only when the user agrees.
        private void OnDeleteSchedule(object sender, RoutedEventArgs e)
        {
            var schedules = (ISchedulesViewModel)ViewModel(sender);
            var schedule = schedules.SelectedSchedule;
            // An unused schedule is deleted without asking. The question is only asked when
            // IsScheduleUsedInSystem is true, because || stops at the first true.
            if (schedule != null && (!schedules.IsScheduleUsedInSystem(schedule.Id)
                                     || Dialogs.Confirm("Расписание " + schedule.Name + " используется. Удалить его?")))
                schedules.DeleteScheduleCommand.Execute(null);
        }

        private void OnAddRecordFolder(object sender, RoutedEventArgs e)
        {
            // A cancelled folder or quota dialog returns before anything is changed.
            var path = Dialogs.BrowseFolder();
            if (path == null)
                return;
            long quota;
            // The quota must parse as a whole number: "10" gives 10, while "10.5" or empty text
            // aborts.
            if (!long.TryParse(Dialogs.AskText("Квота папки, ГБ", "10"), out quota))
                return;
            var archive = (VideoArchiveViewModel)ViewModel(sender);
            // The drive key is the path's first character, so "D:\Video" gives "D".
            var drive = path.Substring(0, 1);
            // Free space is measured only for a drive not seen before. After that, every folder on
            // the drive shares the same DriveSpace object.
            if (!archive.DrivesSpaces.ContainsKey(drive))
                archive.DrivesSpaces.Add(drive, new DriveSpace { FreeSpace = DriveHelper.GetFreeSpaceOnDrive(path) });
            var folder = new RecordFolderViewModel(archive, new RecordFolder { Path = path }, archive.DrivesSpaces[drive]) { ArchiveSpaceInGb = quota };
            // The folder is added to the list before SaveRecordFolder stores it.
            archive.RecordFoldersViewModels.Add(folder);
            archive.SaveRecordFolder(folder);
        }

        private void OnDeleteRecordFolder(object sender, RoutedEventArgs e)
        {
            // Two questions are asked in order: first whether to delete the folder, then, only
            // after a yes, whether its files go too. The second answer is passed as
            // DeleteRecordFolder's flag.
            var archive = (VideoArchiveViewModel)ViewModel(sender);
            var folder = ((FrameworkElement)sender).Tag as IRecordFolderViewModel;
            // The last folder stays: the channels need one to move to.
            if (folder != null && archive.RecordFoldersViewModels.Count > 1 && Dialogs.Confirm("Удалить папку записи " + folder.Path + "?"))
                archive.DeleteRecordFolder(folder, Dialogs.Confirm("Удалить и файлы записи на диске?"));
        }

        // The channels picked in a folder wait there for another folder's relocation.
        private void OnFolderChannelsSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var folder = ViewModel(sender) as IRecordFolderViewModel;
            // Other DataContexts are ignored.
            if (folder == null)
                return;
            // Removed and added items are applied one by one, so the folder's list follows the
            // control's selection without being rebuilt. Every item must be an IChannelViewModel
            // or the loop's cast throws.
            foreach (IChannelViewModel channel in e.RemovedItems)
                folder.SelectedChannelViewModels.Remove(channel);
            foreach (IChannelViewModel channel in e.AddedItems)
                folder.SelectedChannelViewModels.Add(channel);
        }

        // The export page exports the channels picked in its list.
        private void OnExportChannelsSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var page = ViewModel(sender) as IDownloadArchivePageControlVm;
            // A new collection replaces the old one on every change rather than being edited in
            // place.
            if (page != null)
                page.SelectedChannels = new ObservableCollection<IChannelViewModel>(((ListBox)sender).SelectedItems.Cast<IChannelViewModel>());
        }

        private void OnExportRemovedFiles(object sender, RoutedEventArgs e)
        {
            // SaveFile gives null when the dialog is cancelled, and then nothing is exported.
            var path = Dialogs.SaveFile("Текст|*.txt");
            if (path != null)
                ((IRecordFilesVerifierViewModel)ViewModel(sender)).ExportRemovedFileNames(path);
        }

        private void OnExportSystemLog(object sender, RoutedEventArgs e)
        {
            var log = (SystemLogVm)ViewModel(sender);
            var path = Dialogs.SaveFile("CSV|*.csv");
            // Only SearchResults, the rows currently found, are exported. A false return from
            // ExportSystemLog shows a message; cancelling shows none.
            if (path != null && !log.ExportSystemLog(path, log.SearchResults.Cast<object>()))
                Dialogs.Message("Не удалось сохранить журнал.");
        }

        private void OnResetLogSettings(object sender, RoutedEventArgs e)
        {
            ((ISystemLogSettingVm)ViewModel(sender)).Reset();
        }

        private void OnSaveGridAs(object sender, RoutedEventArgs e)
        {
            var surveillance = (ISurveillanceViewModel)ViewModel(sender);
            // The name dialog opens with the current grid's name filled in.
            var saveAs = new SaveAsViewModel { CellGridName = surveillance.CurrentSurveillanceGrid.Name };
            // The typed name is used only when the dialog returns true, which OnNameAccepted sets.
            var name = Dialogs.Window(saveAs, "Имя раскладки").ShowDialog() == true ? saveAs.CellGridName : null;
            // A blank name, or one the command refuses, saves nothing.
            if (!string.IsNullOrWhiteSpace(name) && surveillance.SaveAsSurveillanceGridCommand.CanExecute(name))
                surveillance.SaveAsSurveillanceGridCommand.Execute(name);
        }

        private void OnNameAccepted(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the window that ShowDialog opened and makes it return
            // true.
            Window.GetWindow((DependencyObject)sender).DialogResult = true;
        }

        // The tree's selected channel goes to the first free cell; the scheme grows when the grid is full.
        private void OnAddChannelToGrid(object sender, RoutedEventArgs e)
        {
            var surveillance = (ISurveillanceViewModel)ViewModel(sender);
            // Only the first selected channel is used; devices in the selection are skipped.
            var channel = surveillance.DeviceTreeViewModel.SelectedItems.OfType<IChannelViewModel>().FirstOrDefault();
            if (channel == null)
                return;
            // The free position is found before the scheme check, and the cell is later placed at
            // that same position.
            var position = surveillance.GetFirstFreePosition();
            try
            {
                // An OverflowException here is treated as no room left: a message is shown and no
                // cell is added.
                surveillance.CheckChangeNextSheme(true, position);
            }
            catch (OverflowException)
            {
                Dialogs.Message("Все ячейки заняты.");
                return;
            }
            surveillance.AddSurveillanceCell(new SurveillanceCell(position, channel.ChannelModel));
        }

        private void OnCellExpand(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var surveillance = (ISurveillanceViewModel)ViewModel(sender);
            // The selected cell is shown expanded; with no cell selected this sets null, which
            // collapses any expanded cell.
            surveillance.ExpandedSurveillanceCellViewModel = surveillance.SelectedSurveillanceCellViewModel;
        }

        private void OnCellCollapse(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ((ISurveillanceViewModel)ViewModel(sender)).ExpandedSurveillanceCellViewModel = null;
        }

        private void OnCellRecord(object sender, RoutedEventArgs e)
        {
            var cell = (ISurveillanceCellViewModel)ViewModel(sender);
            // Recording is toggled based on the cell's current IsRecorded.
            if (cell.IsRecorded)
                cell.StopRecord();
            else
                cell.StartRecord();
        }

        // A cell's collapse request (a new scheme collapses all cells) brings the grid back.
        private void OnCellLoaded(object sender, RoutedEventArgs e)
        {
            var cell = ViewModel(sender) as ISurveillanceCellViewModel;
            var parent = (DependencyObject)sender;
            // Walks up the visual tree until it finds an element whose DataContext is the
            // surveillance view model. At the root, GetParent gives null and the loop ends.
            while (parent != null && !(ViewModel(parent) is ISurveillanceViewModel))
                parent = VisualTreeHelper.GetParent(parent);
            var surveillance = ViewModel(parent) as ISurveillanceViewModel;
            // If either side is missing, for example a cell outside any grid, no handler is
            // attached.
            if (cell != null && surveillance != null)
                cell.CollapseRequest += (s, a) => surveillance.ExpandedSurveillanceCellViewModel = null;
        }

        private void OnCellClose(object sender, RoutedEventArgs e)
        {
            ((ISurveillanceCellViewModel)ViewModel(sender)).Close();
        }

        private void OnRulesSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var rules = (IAlarmRulesVm)ViewModel(sender);
            // The view model's list is rebuilt from the grid's whole selection each time, so it
            // matches the grid exactly.
            rules.SelectedRules.Clear();
            foreach (IAlarmRuleVm rule in ((DataGrid)sender).SelectedItems)
                rules.SelectedRules.Add(rule);
        }

        private void OnCopyRulesSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var copy = (IAlarmRulesCopyVm)ViewModel(sender);
            copy.SelectedRules.Clear();
            foreach (IAlarmRuleVm rule in ((ListBox)sender).SelectedItems)
                copy.SelectedRules.Add(rule);
        }

        // The reaction rows picked in the grid are the ones Удалить реакцию removes.
        private void OnReactionsSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var events = (IAlarmRuleEventsVm)ViewModel(sender);
            events.SelectedItems.Clear();
            // Each selected row must be a ChannelRecordSettings, or the loop's cast throws.
            foreach (ChannelRecordSettings row in ((DataGrid)sender).SelectedItems)
                events.SelectedItems.Add(row);
        }

        // The tree node chosen as the rule's source.
        private void OnRuleSourceSelected(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var edit = (AlarmRuleEditVm)ViewModel(sender);
            // The tree's selection is set to just this node, or emptied when it is null, before
            // the edit view model is told to re-read it.
            edit.DeviceTreeViewModel.SelectedItems.Clear();
            if (e.NewValue != null)
                edit.DeviceTreeViewModel.SelectedItems.Add(e.NewValue);
            edit.OnTreeDeviceSelectionChanged();
        }
    }

    /// <summary>An enum property shown as radio buttons: true when it has the value named by the parameter.</summary>
    public class EnumIsConverter : IValueConverter
    {
        /// <summary>
        /// For example, a value whose ToString is "Auto" with ConverterParameter "Auto" gives true,
        /// so that radio button is checked. A null value gives false.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null && value.ToString() == (string)parameter;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a checked button writes back, parsing the parameter into the target enum type;
            // an unchecked one returns Binding.DoNothing, so the source keeps its value.
            return true.Equals(value) ? Enum.Parse(targetType, (string)parameter) : Binding.DoNothing;
        }
    }
}
