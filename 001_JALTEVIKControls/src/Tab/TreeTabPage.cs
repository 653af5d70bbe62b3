/*
 * A tab item that lays out a command bar above one or two trees. The main grid has a fixed top row
 * and a row that fills the rest, and the nested grid splits that row into two equal columns for
 * the first tree and the time tree.
 */
using System;
using System.Windows.Controls;
using DevExpress.Xpf.Core;
using JALTEVIK.Controls.TreeControl;

namespace JALTEVIK.Controls.Tab
{
    public class TreeTabPage: DXTabItem, IDisposable
    {
        private readonly Grid _main;
        private Grid _grid;

        private ITreeControl _treeControl;
        private ITreeControl _treeControlTime;
        private ITabCommandControl _tabCommandControl;

        public TreeTabPage()
        {
            #region main
            _main = new Grid();

            _main.RowDefinitions.Add(new RowDefinition());
            _main.RowDefinitions.Add(new RowDefinition());

            // The command bar is added without a row setting, so it sits in this fixed 30-pixel
            // row.
            _main.RowDefinitions[0].Height = new System.Windows.GridLength(30);
            // This is the only star row, so it takes all remaining height; the 200 matters only in
            // relation to other star rows.
            _main.RowDefinitions[1].Height = new System.Windows.GridLength(200, System.Windows.GridUnitType.Star);

            _grid = new Grid();
            _grid.ColumnDefinitions.Add(new ColumnDefinition());
            _grid.ColumnDefinitions.Add(new ColumnDefinition());

            _grid.ColumnDefinitions[0].Width = new System.Windows.GridLength(1, System.Windows.GridUnitType.Star);
            _grid.ColumnDefinitions[1].Width = new System.Windows.GridLength(1, System.Windows.GridUnitType.Star);
            
            _main.Children.Add(_grid);
            Grid.SetRow(_grid, 1);
            
            this.Content = null;
            this.AddChild(_main);
            #endregion
        }

        public ITreeControl TreeControl
        {
            get { return _treeControl; }
            set
            {
                // The value must be non-null; every assignment adds another child, and controls
                // added earlier are not removed.
                Control c = value.GetControl();
                _grid.Children.Add(c);
                Grid.SetColumn(c, 0);
                _treeControl = value;
            }
        }

        public ITreeControl TreeControlTime
        {
            get { return _treeControlTime; }
            set
            {
                Control c = value.GetControl();
                _grid.Children.Add(c);
                Grid.SetColumn(c, 1);
                _treeControlTime = value;
            }
        }

        public ITabCommandControl TabCommandControl
        {
            get { return _tabCommandControl; }
            set
            {
                Control c = value.GetControl();
                _main.Children.Add(c);
                _tabCommandControl = value;
            }
        }

        /// <summary>
        /// Must be called after the trees are assigned; with no time tree, the first tree spans
        /// both columns.
        /// </summary>
        public void SetMainGridPosition()
        {
            if (TreeControlTime == null)
            {
                Grid.SetColumnSpan(TreeControl.GetControl(), 2);
            }
        }

        /// <summary>
        /// Only drops references; the controls stay in the visual tree.
        /// </summary>
        public void Dispose()
        {
            _grid = null;
            _treeControl = null;
            _treeControlTime = null;
            _tabCommandControl = null;
        }
    }
}
