/*
 * Builds an in-memory tree of channel groups from the channel_group table and keeps that table in
 * step as groups and channels are added or removed. The ChannelGroupTree constructor reads all
 * group rows with their channels in one context and creates the root row if none exists. It then
 * recursively builds ChannelGroup nodes, matching each stored channel to a live channel through
 * ISystemPerimeter.GetChannelById. ChannelGroup.Add and the Remove methods write to the database
 * first, each in its own short-lived context, and only then change the observable collection views
 * bind to. Attach sets each child's Parent link, which removal relies on.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Entity;
using System.Linq;
using Entities.DeviceOriented;
using JALTEVIK.Data;

namespace JALTEVIK.BusinessLogic
{
    public interface IChannelTreeItem
    {
        string Name { get; }
        IEnumerable<IChannelTreeItem> ChildCollection { get; }

        /// <summary>Takes the item, with everything under it, out of the tree and the database.</summary>
        void Remove();
    }

    public interface IChannelGroupTree
    {
        ChannelGroup Root { get; }
    }

    /// <summary>
    /// The channel groups of channel_group, each with its subgroups and its channels
    /// (channel_channel_group); the root is the row whose parent_id is -1 (0 would name the new
    /// row itself to EF before it is stored).
    /// </summary>
    public class ChannelGroupTree : IChannelGroupTree
    {
        private const long RootParentId = -1;
        private const string RootName = "Группы каналов";

        /// <summary>The tree the screens show; the start loads it once the perimeter is up.</summary>
        public static ChannelGroupTree Instance { get; set; }

        public ChannelGroupTree(ISystemPerimeter systemPerimeter)
        {
            using (var db = new JalteVikEntities())
            {
                // All rows are loaded once, ordered by id, so Build finds children in memory
                // instead of querying per level; Include brings each group's channels in the same
                // query.
                var rows = db.channel_group.Include(group => group.channels).OrderBy(group => group.id).ToList();
                // If several rows carry parent_id -1, the one with the lowest id becomes the root,
                // because the rows are sorted by id.
                var root = rows.FirstOrDefault(group => group.parent_id == RootParentId);
                if (root == null)
                {
                    // On an empty table the root row is saved at once, so it has a real id before
                    // Build uses that id as a parent key.
                    root = db.channel_group.Add(new channel_group { parent_id = RootParentId, name = RootName });
                    db.SaveChanges();
                }
                Root = Build(root, rows, systemPerimeter);
            }
        }

        public ChannelGroup Root { get; private set; }

        /// <summary>
        /// Depth-first: a node's subgroups are attached before its channels, so in ChildCollection
        /// groups come first, each in id order. Channels the perimeter does not find among present
        /// devices (searchRemoved is false) are left out of the tree but stay linked in the
        /// database.
        /// </summary>
        private static ChannelGroup Build(channel_group row, List<channel_group> rows, ISystemPerimeter systemPerimeter)
        {
            var group = new ChannelGroup(row.name) { Id = row.id };
            // The child != row test keeps a row whose parent_id equals its own id from recursing
            // into itself.
            foreach (var child in rows.Where(child => child.parent_id == row.id && child != row))
                group.Attach(Build(child, rows, systemPerimeter));
            foreach (var channel in row.channels.Select(channel => systemPerimeter.GetChannelById(channel.id, false)).Where(channel => channel != null))
                group.Attach(new ChannelWrapper(channel));
            return group;
        }
    }

    public class ChannelGroup : IChannelTreeItem
    {
        /// <summary>
        /// Holds both ChannelGroup and ChannelWrapper children; being observable lets bound views
        /// follow Attach and removals.
        /// </summary>
        private readonly ObservableCollection<IChannelTreeItem> _childCollection = new ObservableCollection<IChannelTreeItem>();

        public ChannelGroup(string name)
        {
            Name = name;
        }

        /// <summary>
        /// Zero for a node made with the constructor until Add stores it or Build copies the row
        /// id.
        /// </summary>
        public long Id { get; internal set; }
        public string Name { get; private set; }
        internal ChannelGroup Parent { get; private set; }

        public IEnumerable<IChannelTreeItem> ChildCollection
        {
            get { return _childCollection; }
        }

        /// <summary>
        /// Stores a new subgroup, or puts a channel into this group (once).
        /// </summary>
        public void Add(IChannelTreeItem item)
        {
            // A channel already in this group, matched by Channel.Id, is ignored before any
            // database work, so adding it twice stores one link. Subgroups get no such check, so
            // each Add of a group stores a new row.
            var group = item as ChannelGroup;
            var wrapper = item as ChannelWrapper;
            if (wrapper != null && _childCollection.OfType<ChannelWrapper>().Any(child => child.Channel.Id == wrapper.Channel.Id))
                return;
            using (var db = new JalteVikEntities())
            {
                if (group != null)
                {
                    // The new row's parent_id is this group's Id, so this group must already be
                    // stored; the generated id is copied back into the node after SaveChanges.
                    var row = db.channel_group.Add(new channel_group { parent_id = Id, name = group.Name });
                    db.SaveChanges();
                    group.Id = row.id;
                }
                else
                {
                    // Links the channel row to this group's row through the group's channels
                    // collection, found by id in one query.
                    db.channel_group.Include(row => row.channels).Single(row => row.id == Id).channels.Add(db.channels.Find(wrapper.Channel.Id));
                    db.SaveChanges();
                }
            }
            // The node is attached only after the save returns, so an exception from the database
            // leaves the tree unchanged.
            Attach(item);
        }

        public void Remove()
        {
            // Collect walks the in-memory subtree, so ids holds this group and every nested group
            // (not channels), and all are deleted in one SaveChanges. Example: group 5 with
            // subgroups 7 and 9, where 9 has subgroup 12, deletes rows 5, 7, 9 and 12.
            var ids = new List<long>();
            Collect(this, ids);
            using (var db = new JalteVikEntities())
            {
                db.channel_group.RemoveRange(db.channel_group.Where(row => ids.Contains(row.id)));
                db.SaveChanges();
            }
            // The root has no Parent, so removing it deletes rows without touching any collection;
            // for other groups, nested nodes leave the tree together with this one.
            if (Parent != null)
                Parent._childCollection.Remove(this);
        }

        /// <summary>
        /// Sets the back link that Remove and ChannelWrapper.Remove use; an item that is neither a
        /// ChannelGroup nor a ChannelWrapper makes the cast throw before anything is added.
        /// </summary>
        internal void Attach(IChannelTreeItem item)
        {
            var group = item as ChannelGroup;
            if (group != null)
                group.Parent = this;
            else
                ((ChannelWrapper)item).Parent = this;
            _childCollection.Add(item);
        }

        /// <summary>
        /// Single throws if the group row is missing or the channel is not linked to it, and then
        /// the wrapper stays in the tree.
        /// </summary>
        internal void RemoveChannel(ChannelWrapper wrapper)
        {
            using (var db = new JalteVikEntities())
            {
                var row = db.channel_group.Include(group => group.channels).Single(group => group.id == Id);
                row.channels.Remove(row.channels.Single(channel => channel.id == wrapper.Channel.Id));
                db.SaveChanges();
            }
            _childCollection.Remove(wrapper);
        }

        private static void Collect(ChannelGroup group, List<long> ids)
        {
            ids.Add(group.Id);
            foreach (var child in group._childCollection.OfType<ChannelGroup>())
                Collect(child, ids);
        }
    }

    public class ChannelWrapper : IChannelTreeItem
    {
        public ChannelWrapper(IChannel channel)
        {
            Channel = channel;
        }

        public IChannel Channel { get; private set; }
        internal ChannelGroup Parent { get; set; }

        public string Name
        {
            get { return Channel.Name; }
        }

        public IEnumerable<IChannelTreeItem> ChildCollection
        {
            get { return Enumerable.Empty<IChannelTreeItem>(); }
        }

        public void Remove()
        {
            Parent.RemoveChannel(this);
        }
    }
}
