/*
 * Backs an editable grid of download-archive fragments. The constructor defines the four grid
 * columns and creates empty Source and SelectedItems collections, and the Add and Delete commands
 * change Source in place. Fragment numbers stay a 1-based run that matches list order: adding
 * appends the next number, and deleting renumbers every remaining fragment. Fragments returns
 * Source itself, so command changes show up wherever Fragments is read.
 */
using System.Collections.ObjectModel;
using DevExpress.Xpf.Mvvm;
using JALTEVIK.ViewModels.Utilities;
using System.Collections.Generic;
using System;

namespace JALTEVIK.ViewModels.Controls.DownloadArchive
{
    public class DownloadArchiveFragmentsVm : GridViewModelBase<DownloadArchiveFragment>, IDownloadArchiveFragmentsVm
    {

        #region Private fields

        private DelegateCommand _addCommand;
        private DelegateCommand _deleteCommand;

        #endregion

        public ObservableCollection<DownloadArchiveFragment> Fragments
        {
            get { return Source; }
        }

        #region IDownloadArchiveFragmentsVm Members

        public DownloadArchiveFragmentsVm()
        {
           
            Columns = new ObservableCollection<Column>
                          {
                              new Column
                                  {
                                      // FieldName values must match DownloadArchiveFragment
                                      // property names. Number is read-only because the commands
                                      // assign it. Each Settings value picks the cell template
                                      // through ColumnTemplateSelector.
                                      FieldName = "Number",
                                      Header = Resources.DownloadArchiveFragmentsVm_Header_Number,
                                      Settings = ColumnType.Default,
                                      IsReadOnly = true
                                  },
                              new Column
                                  {
                                      FieldName = "Date",
                                      Header = Resources.DownloadArchiveFragmentsVm_Header_Date,
                                      Settings = ColumnType.Date
                                  },
                              new Column
                                  {
                                      FieldName = "Start",
                                      Header = Resources.DownloadArchiveFragmentsVm_Header_Start,
                                      Settings = ColumnType.Time
                                  },
                              new Column
                                  {
                                      FieldName = "End",
                                      Header = Resources.DownloadArchiveFragmentsVm_Header_End,
                                      Settings = ColumnType.Time
                                  }
                          };

            SelectedItems = new ObservableCollection<DownloadArchiveFragment>();
            // Source has to exist before either command runs, because both commands read it.
            Source = new ObservableCollection<DownloadArchiveFragment>();

        }

        #endregion

        #region Private Methods

        private void AddFragment()
        {
            // A new fragment covers the whole current day, from 00:00:00 to 23:59:59, and takes
            // Count + 1, so with three rows it becomes number 4.
            Source.Add(new DownloadArchiveFragment
            {
                Number = Source.Count + 1,
                Date = DateTime.Now,
                Start = TimeSpan.Zero,
                End = new TimeSpan(23, 59, 59)
            });
        }

        private void DeleteFragment()
        {
            if (SelectedItem == null)
            {
                return;
            }
            Source.Remove(SelectedItem);
            // Renumbers from 1 after the removal so numbers stay contiguous: deleting number 2
            // from 1, 2, 3 turns the old 3 into 2.
            int i = 1;
            foreach (DownloadArchiveFragment fragment in Source)
            {
                fragment.Number = i;
                i++;
            }
        }

        #endregion

        #region Commands

        public DelegateCommand AddCommand
        {
            get
            {
                return _addCommand ?? (_addCommand = new DelegateCommand(AddFragment, true));
            }
        }

        public DelegateCommand DeleteCommand
        {
            get
            {
                // Created once, on first read. The true argument hands can-execute re-evaluation
                // to the WPF command manager, so the command follows SelectedItem through
                // CanDelete without explicit notifications.
                return _deleteCommand ?? (_deleteCommand = new DelegateCommand(DeleteFragment, CanDelete, true));
            }
        }

        public bool CanDelete()
        {
            return !(SelectedItem == null);
        }

        #endregion
    }
}
