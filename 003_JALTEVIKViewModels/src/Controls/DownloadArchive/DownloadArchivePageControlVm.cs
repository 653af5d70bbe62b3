/*
 * Backs the archive export page. Initalization gathers the channels of the system's devices, wraps
 * each one in a ChannelViewModel and preselects the first. For a local archive it also includes
 * removed devices. SetChannel and SelectByDefault keep SelectedChannel and the SelectedChannels
 * collection in step, matching channels by model Id. ExportCommand turns the fragment view models
 * into PackFragment objects, asks before merging overlaps, drops contained fragments, merges the
 * overlapping ones and raises OnExport with the selected channel ids, the mode and the final list.
 * Initalization must run before SetChannel, because Channels stays null until then.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using DevExpress.Xpf.Mvvm;
using Entities.DeviceOriented;
using JALTEVIK.BusinessLogic;
using JALTEVIK.BusinessLogic.Archive.ArchivePackBuilder;
using JALTEVIK.BusinessLogic.Repository.Interfaces;
using JALTEVIK.BusinessLogic.SystemLog;

namespace JALTEVIK.ViewModels.Controls.DownloadArchive
{
    /// <summary>
    /// ViewModel страницы выгрузки архива
    /// </summary>
    public class DownloadArchivePageControlVm : ViewModelBase, IDownloadArchivePageControlVm
    {
        private readonly ISystemPerimeter _systemPerimeter;
        private readonly IRepositoryManager _repositoryManager;
        private readonly ISystemLog _systemLog;
        /// <summary>
        /// Starts as an empty collection so bindings see a non-null list before Initalization,
        /// which replaces the instance; that is why the setter raises a change notification.
        /// </summary>
        private ObservableCollection<IChannelViewModel> _selectedChannels = new ObservableCollection<IChannelViewModel>();
        private IChannelViewModel _selectedChannel;
        private readonly IDownloadArchiveFragmentsVm _downloadArchiveFragmentsVm;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="systemPerimeter">Среда системы</param>
        /// <param name="repositoryManager">Репозиторий</param>
        /// <param name="systemLog">Представление системного журнала</param>
        /// <param name="downloadArchiveFragmentsVm">ViewModel фрагментов архива</param>
        public DownloadArchivePageControlVm(ISystemPerimeter systemPerimeter, IRepositoryManager repositoryManager, ISystemLog systemLog, IDownloadArchiveFragmentsVm downloadArchiveFragmentsVm)
        {
            _systemPerimeter = systemPerimeter;
            _repositoryManager = repositoryManager;
            _systemLog = systemLog;
            _downloadArchiveFragmentsVm = downloadArchiveFragmentsVm;
        }

        /// <summary>
        /// The selection collection is replaced with an empty one before SelectByDefault runs, so
        /// the first channel is picked whenever any channel exists. SelectedChannel is not cleared
        /// here: with no channels it keeps its previous value.
        /// </summary>
        public void Initalization(bool isLocalArchive)
        {
            var devices = new List<IDevice>();
            devices.AddRange(_systemPerimeter.DeviceCollection);
            if (isLocalArchive)
            {
                devices.AddRange(_systemPerimeter.RemovedDeviceCollection);
            }
            SelectedChannels = new ObservableCollection<IChannelViewModel>();
            Channels = devices.SelectMany(d => d.Channels).Select(ch => (IChannelViewModel) new ChannelViewModel(ch, _repositoryManager, _systemLog, null)).ToList();
            // Channels has a plain private auto-setter that raises nothing, so the view is
            // notified by hand.
            RaisePropertyChanged("Channels");
            SelectByDefault();
        }

        /// <summary>
        /// Список каналов
        /// </summary>
        public List<IChannelViewModel> Channels { get; private set; }

        /// <summary>
        /// Выбранные каналы
        /// </summary>
        public ObservableCollection<IChannelViewModel> SelectedChannels
        {
            get { return _selectedChannels; }
            set
            {
                _selectedChannels = value; 
                RaisePropertyChanged("SelectedChannels");
            }
        }
       
        /// <summary>
        /// Выбранный канал
        /// </summary>
        public IChannelViewModel SelectedChannel
        {
            get { return _selectedChannel; }
            set
            {
                _selectedChannel = value;
                RaisePropertyChanged("SelectedChannel");
            }
        }

        /// <summary>
        /// ViewModel фрагментов архива
        /// </summary>
        public IDownloadArchiveFragmentsVm DownloadArchiveFragmentsVm
        {
            get { return _downloadArchiveFragmentsVm; }
        }

        /// <summary>
        /// Режим экспортирования архива
        /// </summary>
        public ExportArchiveMode ExportArchiveMode { get; set; }

        private DelegateCommand _exportCommand;

        public DelegateCommand ExportCommand
        {
            // Created on first access; the command uses CanExport to decide whether it is enabled.
            get { return _exportCommand ?? (_exportCommand = new DelegateCommand(Export, CanExport)); }
        }

        /// <summary>
        /// Событие экспорта архива
        /// </summary>
        public event EventHandler<DownloadArchivePageEventArgs> OnExport;

        /// <summary>
        /// Выполнить экспорт архива, сгенерировав события
        /// </summary>
        private void Export()
        {
            // Builds new PackFragment objects in a new list, so the merging below leaves the
            // fragment view models and their collection untouched.
            var fragments = DownloadArchiveFragmentsVm.Fragments.Select(df => new PackFragment(df.Date, df.Start, df.End)).ToList();
            // Identical fragments do not count as intersecting here; they are reduced to one
            // without asking by the next step.
            if (HasIntersectFragments(fragments))
            {
                // Answering anything but Yes cancels the whole export, and OnExport is not raised.
                if (!ConfirmIntersectFragments())
                {
                    return;
                }
            }
            // Fragments lying within another are removed before merging; bounds are inclusive.
            DeleteIntersectInsideFragments(fragments);
            fragments = fragments.OrderBy(fr => fr.DateStart).ToList();

            // Captures the local fragments list, the same object handed to
            // DeleteIntersectFragments, so it sees that method's removals and additions. It
            // returns a fragment that starts strictly after the given one and before its end,
            // skipping anything already consumed this pass. A fragment already in deletes finds no
            // partner, so each fragment joins at most one merge per pass.
            Func<PackFragment, List<PackFragment>, PackFragment> findIntersect = (
                (fragment, deletes) =>
                    fragments.FirstOrDefault(fr =>
                        fr != fragment && !deletes.Contains(fr) && !deletes.Contains(fragment) &&
                        fragment.DateStart < fr.DateStart && fr.DateEnd > fragment.DateStart &&
                        fr.DateStart < fragment.DateEnd));

            DeleteIntersectFragments(fragments, findIntersect);

            if (OnExport != null)
            {
                OnExport(this,
                    new DownloadArchivePageEventArgs(
                        SelectedChannels.Select(ch => ch.ChannelModel.Id).ToList(),
                        ExportArchiveMode,
                        fragments));
            }
        }

        /// <summary>
        /// Спросить пользователя, объединить ли пересекающиеся фрагменты: true, если он ответил «Да»
        /// </summary>
        private static bool ConfirmIntersectFragments()
        {
            return MessageBox.Show(Resources.DownloadArchive_HasIntersectFragments,
                Resources.MessageBox_CaptionWarning, MessageBoxButton.YesNo) == MessageBoxResult.Yes;
        }

        /// <summary>
        /// Объединение пересекающихся фрагментов
        /// </summary>
        /// <param name="fragments">Список интервалов</param>
        /// <param name="findIntersect">Поиск фрагмента, пересекающегося с заданным</param>
        private void DeleteIntersectFragments(List<PackFragment> fragments, Func<PackFragment, List<PackFragment>, PackFragment> findIntersect)
        {
            // Whole passes repeat until one finds no overlap, because a merged fragment can
            // overlap one left alone in the same pass. Example by DateStart–DateEnd on one day: A
            // 10–12, B 11–13, C 12:30–14. Pass 1 merges A and B into 10–13; B is consumed and C
            // finds no partner. Pass 2 merges 10–13 with C into 10–14. Pass 3 finds nothing and
            // ends.
            var hasIntersect = true;
            while (hasIntersect)
            {
                hasIntersect = false;
                var merged = new List<PackFragment>();
                var deletes = new List<PackFragment>();
                // The list is only read inside this loop; removals and additions wait until the
                // pass ends, so the enumeration is not disturbed.
                foreach (var fragment in fragments)
                {
                    var intersect = findIntersect(fragment, deletes);
                    if (intersect != null)
                    {
                        deletes.Add(fragment);
                        deletes.Add(intersect);
                        // The result keeps the visited fragment's Date, takes Start from whichever
                        // of the pair begins earlier and End from whichever ends later.
                        var start = fragment.DateStart > intersect.DateStart ? intersect.Start : fragment.Start;
                        var end = fragment.DateEnd > intersect.DateEnd ? fragment.End : intersect.End;
                        merged.Add(new PackFragment(fragment.Date, start, end));
                        hasIntersect = true;
                    }
                }
                foreach (var fr in deletes)
                {
                    fragments.Remove(fr);
                }
                fragments.AddRange(merged);
                fragments.Sort((x, y) => x.DateStart.CompareTo(y.DateStart));
            }
        }

        /// <summary>
        /// Проверка фрагментов на пересечения
        /// </summary>
        /// <param name="fragments"></param>
        private bool HasIntersectFragments(List<PackFragment> fragments)
        {
            // Compares calendar dates via Date.Date, then Start/End. A fragment counts as
            // intersected when another object starts before it and ends after its start, or starts
            // before its end and ends after it. Fragments that merely touch, one ending where the
            // next starts, are not reported.
            return fragments.Any(fragment => fragments.FirstOrDefault(fr => (ReferenceEquals(fr,fragment) == false) && fr.Date.Date == fragment.Date.Date && ((fr.End>fragment.Start && fr.Start<fragment.Start) || (fr.Start<fragment.End && fr.End>fragment.End)))!=null);
        }

        /// <summary>
        /// Удаление интервалов перекрытых другим фрагментом
        /// </summary>
        /// <param name="fragments">Список интервалов</param>
        private void DeleteIntersectInsideFragments(List<PackFragment> fragments)
        {
            // Collects first and removes afterwards, since removing inside the foreach would break
            // the enumeration. Passing the growing list keeps one of two identical fragments: for
            // equal A and B, visiting A marks B, and visiting B finds nothing because B is already
            // marked.
            var intersectInsideFragments = new List<PackFragment>();
            foreach (var fragment in fragments)
            {
                intersectInsideFragments.AddRange(GetIntersectInsideFragments(fragments, fragment, intersectInsideFragments));
            }
            foreach (var fr in intersectInsideFragments)
            {
                fragments.Remove(fr);
            }
        }

        /// <summary>
        /// Возвращает имеющиеся интересекающиеся фрагменты
        /// </summary>
        /// <param name="fragments">Общий список фрагментов</param>
        /// <param name="fragment">Этот фрагмент будет искаться</param>
        /// <param name="intersectInsideFragments">Фрагменты которые не надо искать</param>
        /// <returns>Искомые фрагменты</returns>
        private IEnumerable<PackFragment> GetIntersectInsideFragments(List<PackFragment> fragments, PackFragment fragment, List<PackFragment> intersectInsideFragments)
        {
            return fragments.Where(fr => ReferenceEquals(fr, fragment) == false && intersectInsideFragments.Contains(fr) == false && intersectInsideFragments.Contains(fragment) == false && (fragment.DateStart <= fr.DateStart && fr.DateEnd <= fragment.DateEnd)).ToList();
        }

        /// <summary>
        /// Валидация полей
        /// </summary>
        private bool IsValidate()
        {
            // An empty list passes All, which is why CanExport checks Count separately.
            return DownloadArchiveFragmentsVm.Fragments.All(fragment => fragment.Validate());
        }

        /// <summary>
        /// Возможно ли выполнить экспорт
        /// </summary>
        private bool CanExport()
        {
            // The null checks come first, so short-circuiting keeps Count and IsValidate from
            // touching a null list.
            return DownloadArchiveFragmentsVm != null 
                && DownloadArchiveFragmentsVm.Fragments != null 
                && DownloadArchiveFragmentsVm.Fragments.Count > 0 
                && SelectedChannel != null
                && IsValidate();
        }

        /// <summary>
        /// Установить канал
        /// </summary>
        /// <param name="channel">Канал</param>
        public void SetChannel(IChannel channel)
        {
            if (channel == null)
            {
                SelectByDefault();
                return;
            }
            // Matched by model Id because the argument is a channel model while Channels holds
            // view models.
            var ch = Channels.FirstOrDefault(channelVm => channelVm.ChannelModel.Id == channel.Id);
            if (ch != null)
            {
                SelectedChannel = ch;
                // Adds to the multi-selection instead of replacing it; the Id check keeps a
                // channel from being listed twice.
                if (SelectedChannels.FirstOrDefault(sch => sch.ChannelModel.Id == channel.Id) == null)
                {
                    SelectedChannels.Add(ch);
                }
            }
            else
            {
                SelectByDefault();
            }
        }

        /// <summary>
        /// Выбрать по умолчанию
        /// </summary>
        private void SelectByDefault()
        {
            // Does nothing when there are no channels or the first is already in SelectedChannels;
            // SelectedChannel is then left as it is.
            if (Channels.Count > 0)
            {
                if (SelectedChannels.FirstOrDefault(sch => sch.ChannelModel.Id == Channels[0].ChannelModel.Id) == null)
                {
                    SelectedChannel = Channels[0];
                    SelectedChannels.Add(Channels[0]);
                }
            }
        }
    }
}
