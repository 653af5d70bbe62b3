using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using GUI.UiCore;
using JALTEVIK.Controls.TreeControl.Controller;

namespace JALTEVIK.Controls.TreeControl
{
    /// <summary>
    /// Дерево вкладки. Выделение, параметры и верхние узлы доступны и из рабочих потоков.
    /// </summary>
    public interface ITreeControl
    {
        bool IsReadOnly { get; set; }
        IPageController PageController { get; set; }

        event TreeViewEventHandler SelectedNodeChanged;
        event TreeViewEventHandler Expand;
        event TreeViewEventHandler Collapse;
        event TreeViewEventHandler MouseDoubleClick;
        event TreeViewEventHandler PreviewMouseLeftButtonDown;

        Control GetControl();

        /// <summary>
        /// Выделенные (в том числе множественно) узлы
        /// </summary>
        IList<NodeViewData> SelectedNodeViewDatas { get; }

        void BeginUpdate();
        void EndUpdate();

        /// <summary>
        /// Заменить верхние узлы дерева
        /// </summary>
        void AddNodeViews(ObservableCollection<NodeViewData> nodes);

        /// <summary>
        /// Отметить в новом дереве узлы, выделенные до обновления
        /// </summary>
        void RefreshSelection();

        void ApplyTreeParameters(Dictionary<string, object> parameters);
        void ApplyFilterParameters(Dictionary<string, object> parameters);

        /// <summary>
        /// Параметры построения дерева, заданные ApplyTreeParameters и ApplyFilterParameters
        /// </summary>
        Dictionary<string, object> TreeParameters { get; }

        DateTime FilterStart { get; set; }
        DateTime FilterEnd { get; set; }

        IList<NodeViewData> GetTopNodes();
    }
}
