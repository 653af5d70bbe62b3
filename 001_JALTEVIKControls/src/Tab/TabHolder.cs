/*
 * Keeps one shared map from Guid to TabMetadata, together with the control type used to host tabs.
 * Metadata is stored and read through the base holder's SetValue and GetValue.
 * EnumerableCollection exposes the underlying collection directly, not a copy.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using GUI.Client;
using JALTEVIK.Utils.Generics;

namespace JALTEVIK.Controls.Tab
{
    public class TabHolder : GenericSimpleHolder<Guid, TabMetadata>
    {
        public static readonly TabHolder Instance = new TabHolder();

        private Type _tabsControlType;

        private TabHolder():base(false)
        {
            _tabsControlType = typeof(TreeTabsControl);
        }

        public Type TabsControlType
        {
            get { return _tabsControlType; }
            set
            {
                // A type that is not a Control subclass passing the ITreeTabsControl check is
                // ignored without notice, which leaves the previous type in place, TreeTabsControl
                // by default.
                if (value.IsSubclassOf(typeof(Control)) && value.ImplementsInterface(typeof(ITreeTabsControl)))
                {
                    _tabsControlType = value;
                }
            }
        }

        public IEnumerable<KeyValuePair<Guid, TabMetadata>> EnumerableCollection
        {
            get { return _collection; }
        }

        public void Clear()
        {
            _collection.Clear();
        }

        public void AddTabMetadata(Guid id, TabMetadata tm)
        {
            SetValue(id, tm);
        }

        public TabMetadata GetTabMetadata(Guid id)
        {
            
            return GetValue(id);
        }
    }
}
