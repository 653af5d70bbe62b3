/*
 * Carries the nodes and the target path for an export; both are set once in the constructor and
 * cannot be changed afterwards.
 */
using System.Collections.Generic;
using GUI.UiCore;

namespace JALTEVIK.Controls.TabControl.TabCommandControls
{
    public class TabCommandExportEventArgs : System.EventArgs
    {
        public List<NodeViewData> Nodes { get; private set; }

        public string Path { get; private set; }

        public TabCommandExportEventArgs(List<NodeViewData> nodes, string path)
        {
            Nodes = nodes;
            Path = path;
        }
    }
}
