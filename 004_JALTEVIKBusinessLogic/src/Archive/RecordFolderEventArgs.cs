/*
 * Immutable data for a channel-to-folder link change: Add for a new link, Replace for an existing
 * one, with the folder's Path passed as RecordFolderName by ArchiveSettings.
 */
using System;
using System.Collections.Specialized;

namespace JALTEVIK.BusinessLogic.Archive
{
    public class RecordFolderEventArgs : EventArgs
    {
        public RecordFolderEventArgs(NotifyCollectionChangedAction action, long channelId, string recordFolderName)
        {
            Action = action;
            ChannelId = channelId;
            RecordFolderName = recordFolderName;
        }

        public NotifyCollectionChangedAction Action { get; private set; }
        public long ChannelId { get; private set; }
        public string RecordFolderName { get; private set; }
    }
}
