/*
 * Attaches to a DevExpress TableView and acts only on the column whose FieldName equals
 * ColumnName. When that column's editor is shown, it focuses the TextSpinEdit inside it. While
 * that column is current, Left and Right arrows are blocked unless the editor says the key moves
 * to the next cell. Handlers are added in OnAttached and removed in OnDetaching, so the view keeps
 * no link to the behavior after detach.
 */
using System;
using System.Windows;
using System.Windows.Input;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Mvvm.UI.Interactivity;
using JALTEVIK.Controls.Filter;

namespace JALTEVIK.Controls.DownloadArchive
{
    public class KeyboardNavigationBehavior : Behavior<TableView>
    {
        public TableView View
        {
            get { return AssociatedObject; }
        }

        /// <summary>
        /// Defaults to an empty string, so until set it matches only a column whose FieldName is
        /// empty.
        /// </summary>
        public static readonly DependencyProperty ColumnNameProperty =
           DependencyProperty.Register("ColumnName", typeof(string), typeof(KeyboardNavigationBehavior), new PropertyMetadata(String.Empty));

        public string ColumnName
        {
            get { return (string)GetValue(ColumnNameProperty); }
            set { SetValue(ColumnNameProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            View.ShownEditor += View_ShownEditor;
            View.PreviewKeyDown += ViewOnPreviewKeyDown;
        }

        protected override void OnDetaching()
        {
            View.ShownEditor -= View_ShownEditor;
            View.PreviewKeyDown -= ViewOnPreviewKeyDown;
            base.OnDetaching();
        }

        public void View_ShownEditor(object sender, EditorEventArgs e)
        {
            if (e.Column.FieldName != ColumnName)
            {
                return;
            }
            // The as-cast leaves any other kind of editor untouched.
            var currentEditor = View.ActiveEditor.EditCore as TextSpinEdit;
            if (currentEditor != null)
            {
                currentEditor.SetFocus();
            }
        }

        private void ViewOnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (View.Grid.CurrentColumn.FieldName == ColumnName)
            {
                if (e.Key == Key.Left || e.Key == Key.Right)
                {
                    // ActiveEditor is null when no editor is open; the arrow then passes through
                    // to the grid normally.
                    var textSpinEdit = View.ActiveEditor == null ? null : View.ActiveEditor.EditCore as TextSpinEdit;
                    if (textSpinEdit != null)
                    {
                        // When IsNextCell returns false for the key, the event is marked handled
                        // and the grid never sees it. When it returns true, the grid gets the
                        // arrow and moves.
                        e.Handled = !textSpinEdit.IsNextCell(e.Key);
                    }
                }
            }
        }
    }
}
