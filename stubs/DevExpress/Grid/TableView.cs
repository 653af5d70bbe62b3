// Stand-in for DevExpress.Xpf.Grid's TableView and EditorEventArgs (DevExpress WPF is not served):
// a grid view that tells when it shows the editor of a cell, with the grid's current column.
using System;
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Grid
{
    public class GridColumn
    {
        public string FieldName { get; set; }
    }

    public class GridControl : Control
    {
        public GridColumn CurrentColumn { get; set; }
    }

    public class CellEditor
    {
        public FrameworkElement EditCore { get; set; }
    }

    public class EditorEventArgs : EventArgs
    {
        public EditorEventArgs(GridColumn column)
        {
            Column = column;
        }

        public GridColumn Column { get; private set; }
    }

    public delegate void EditorEventHandler(object sender, EditorEventArgs e);

    public class TableView : Control
    {
        public GridControl Grid { get; set; }
        public CellEditor ActiveEditor { get; private set; }

        public event EditorEventHandler ShownEditor;

        public void ShowEditor(FrameworkElement editCore)
        {
            ActiveEditor = new CellEditor { EditCore = editCore };
            var handler = ShownEditor;
            if (handler != null)
                handler(this, new EditorEventArgs(Grid.CurrentColumn));
        }
    }
}
