/*
 * Stand-in for the encoder host's SDK (Microsoft.Expression.Encoder), which is a host program and
 * is not rebuilt here. It holds only what the plug-in and the example call: script commands on a
 * media item, the job, the host interface a plug-in is given, the template plug-in base class and
 * a plain host for the example.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Microsoft.Expression.Encoder
{
	/// <summary>
	/// A timed command on a clip. Setting Time or Command to a different value raises
	/// PropertyChanged with that property's name; an equal value raises nothing.
	/// </summary>
	public class ScriptCommand : INotifyPropertyChanged
	{
		private TimeSpan time;
		private string command;

		public event PropertyChangedEventHandler PropertyChanged;

		public ScriptCommand(TimeSpan time, string type, string command)
		{
			this.time = time;
			Type = type;
			this.command = command;
		}

		public string Type { get; }

		public TimeSpan Time
		{
			get { return time; }
			set
			{
				if (time == value) return;
				time = value;
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Time"));
			}
		}

		public string Command
		{
			get { return command; }
			set
			{
				if (command == value) return;
				command = value;
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Command"));
			}
		}
	}

	public class MediaItem
	{
		public string ActualOutputFileName { get; set; }

		public TimeSpan FileDuration { get; set; }

		public IList<ScriptCommand> ScriptCommands { get; } = new List<ScriptCommand>();
	}

	public class Job
	{
		public IList<MediaItem> MediaItems { get; } = new List<MediaItem>();
	}
}

namespace Microsoft.Expression.Encoder.Plugins
{
	public interface IPluginHost
	{
		IList<MediaItem> CurrentSelection { get; }

		Job CurrentJob { get; }

		TimeSpan CurrentPlayHeadPosition { get; set; }

		IDisposable CreateUndoGroup(string name);
	}

	/// <summary>
	/// A plain host for the example: one job holding the given media items, all of them selected,
	/// a playhead, and undo groups that do nothing when disposed.
	/// </summary>
	public class PluginHost : IPluginHost
	{
		public PluginHost(params MediaItem[] items)
		{
			foreach (MediaItem item in items)
			{
				CurrentJob.MediaItems.Add(item);
			}
			CurrentSelection = new List<MediaItem>(items);
		}

		public IList<MediaItem> CurrentSelection { get; }

		public Job CurrentJob { get; } = new Job();

		public TimeSpan CurrentPlayHeadPosition { get; set; }

		public IDisposable CreateUndoGroup(string name)
		{
			return new UndoGroup();
		}

		private class UndoGroup : IDisposable
		{
			public void Dispose()
			{
			}
		}
	}
}

namespace Microsoft.Expression.Encoder.Plugins.Templates
{
	/// <summary>
	/// The base class of a plug-in's template parameters.
	/// </summary>
	public class TemplateParameterProperties
	{
	}

	/// <summary>
	/// The base class through which the host loads a template plug-in: it hands the plug-in its
	/// host, reads its template parameters and shows the WPF object CreateUserInterface returns.
	/// </summary>
	public abstract class TemplatePlugin
	{
		public IPluginHost PublishingHost { get; private set; }

		public void InitPublishingHost(IPluginHost host)
		{
			PublishingHost = host;
		}

		public virtual TemplateParameterProperties DataModal
		{
			get { return null; }
		}

		public abstract object CreateUserInterface();
	}
}
