/*
 * Describes one tab: its id and header, the module types that fill each of its two trees, and the
 * control types PageController creates for them. The constructors check the given types and fall
 * back to TreeViewControl and TabCommandControl when a type is missing or does not fit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GUI.Client;
using GUI.UiCore;
using JALTEVIK.Controls.TreeControl;

namespace JALTEVIK.Controls.Tab
{
    public class TabMetadata
    {
        /// <summary>
        /// Used as the page's Tag and as the key each module gets its node provider by.
        /// </summary>
        public readonly Guid Id;

        private readonly string _header;

        public string Header { get { return _header; } }

        /// <summary>
        /// Module types whose node providers fill the first tree, one refresh task per type; when
        /// the list is empty, a refresh adds nothing.
        /// </summary>
        public readonly List<Type> ModuleList = new List<Type>();

        public readonly List<Type> ModuleListTime = new List<Type>();

        public readonly Type TreeControlType;

        public readonly Type TreeControlTimeType;

        public readonly Type TabCommandControlType;

        public readonly Type ArchiveExportHelper;

        /// <summary>
        /// The short form always gives two trees and a command bar, and no archive export helper.
        /// </summary>
        public TabMetadata(Guid id, string header)
        {
            Id = id;
            _header = header;
            TreeControlType = typeof(TreeViewControl);
            TreeControlTimeType = typeof(TreeViewControl);
            TabCommandControlType = typeof(TabCommandControl);
        }

        public TabMetadata(Guid id, string header, Type treeControlType, Type treeControlTypeTime = null, Type tabCommandControl = null, Type archiveExportHelper = null)
        {
            Id = id;
            _header = header;
            // Example: a type that is a Control but does not implement ITreeControl fails the
            // check, and TreeViewControl is used instead.
            if (treeControlType != null &&
                treeControlType.IsSubclassOf(typeof(System.Windows.Controls.Control)) &&
                IsITreeControl(treeControlType))
            {
                TreeControlType = treeControlType;
            }
            else
            {
                TreeControlType = typeof(TreeViewControl);
            }
            if (treeControlTypeTime != null)
            {
                // As for the first tree, both checks must hold; a null or failing type leaves
                // TreeControlTimeType null and the tab shows one tree.
                if (treeControlTypeTime.IsSubclassOf(typeof(System.Windows.Controls.Control)) &&
                    IsITreeControl(treeControlTypeTime))
                {
                    TreeControlTimeType = treeControlTypeTime;
                }
            }
            // The command control type is checked only for being a Control subclass, not for any
            // interface.
            if (tabCommandControl == null ||
                !tabCommandControl.IsSubclassOf(typeof(System.Windows.Controls.Control)))
            {
                TabCommandControlType = typeof(TabCommandControl);
            }
            else
            {
                TabCommandControlType = tabCommandControl;
            }
            // Stored without any check; PageController creates it only when it is not null.
            ArchiveExportHelper = archiveExportHelper;
        }

        private bool IsITreeControl(Type type)
        {
            var treeControlInterface = typeof(ITreeControl);
            var interfaces = type.GetInterfaces();
            // GetInterfaces also returns inherited interfaces, so a type that gets ITreeControl
            // from a base class passes.
            return interfaces.Any(t => t == treeControlInterface);
        }
    }
}
