/*
 * Parameter objects describing an archive download. The base class holds the target file path and
 * whether AVI format is wanted. Each subclass adds what to export: one carries pack fragments,
 * channel ids and an export mode from ArchivePackBuilder; the other carries tree nodes with a
 * start and end time. Setters are private, so values are fixed once the constructor runs, and the
 * lists are stored as the same references the caller passed.
 */
using System;
using System.Collections.Generic;
using ArchivePackBuilder = JALTEVIK.BusinessLogic.Archive.ArchivePackBuilder;
using GUI.UiCore;

namespace JALTEVIK.Controls.TabControl.TabCommandControls
{
	public abstract class DownloadArhiveBase
	{
		/// <summary>
		/// Путь к файлу
		/// </summary>
		public string Path { get; private set; }
        /// <summary>
        /// Надо ли сохранять файл в формате AVI
        /// </summary>
		public bool IsAvi { get; private set; }

		protected DownloadArhiveBase(string path, bool isAvi)
		{
			Path = path;
			IsAvi = isAvi;
		}
	}

	public class DownloadArhiveInfoByFragment : DownloadArhiveBase
	{
		public List<ArchivePackBuilder.PackFragment> Fragments { get; private set; }

		/// <summary>
		/// Id каналов
		/// </summary>
		public List<long> IdChannels { get; private set; }

		public ArchivePackBuilder.ExportArchiveMode Mode { get; private set; }

		/// <summary>
		/// Path and format go to the base constructor, and the remaining arguments are stored
		/// exactly as given, null included.
		/// </summary>
		public DownloadArhiveInfoByFragment(List<ArchivePackBuilder.PackFragment> fragments, string path, bool isAvi, List<long> idChannels, ArchivePackBuilder.ExportArchiveMode mode)
			: base(path, isAvi)
		{
			Fragments = fragments;
			IdChannels = idChannels;
			Mode = mode;
		}
	}

	public class DownloadArhiveInfo : DownloadArhiveBase
	{
		/// <summary>
		/// Ноды
		/// </summary>
		public List<NodeViewData> Nodes { get; private set; }

		public DateTime Start { get; private set; }

		public DateTime End { get; private set; }

		public DownloadArhiveInfo(List<NodeViewData> nodes, DateTime start, DateTime end, string path, bool isAvi)
			: base(path, isAvi)
		{
			Nodes = nodes;
			Start = start;
			End = end;
		}
	}
}
