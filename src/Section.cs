/*
 * A chapter of the outline. The tree shows Name, and the name and time boxes bind Name and Time
 * both ways. Each setter stores the value and notifies first; once the section has its TOC script
 * command, the new value is also written to that command in a host undo group, so the chapter's
 * marker on the clip follows. Writing back an equal value changes nothing, since the command
 * raises nothing for it.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using Microsoft.Expression.Encoder.Plugins;

namespace PresentationPlugin
{
	public class Section : PresentationPluginObject
	{
		#region fields

		private IPluginHost host;
		private string name = "";
		private TimeSpan time;
		private int treeViewIndex;
		private Section parent;
		private TreeViewItem tocItem;
		private ScriptCommandWrapper tocSC;
		private ObservableCollection<Section> subSections = new ObservableCollection<Section>();
		private ObservableCollection<Slide> slides = new ObservableCollection<Slide>();

		#endregion

		#region C-tor

		/// <summary>
		/// The host is kept for the undo groups in which Name and Time are written to the command.
		/// </summary>
		public Section(UserInterface ui, IPluginHost host)
		{
			this.host = host;
		}

		#endregion

		#region properties

		public string Name
		{
			get { return name; }
			set
			{
				name = value;
				NotifyPropertyChanged("Name");
				if (TOCSC != null)
				{
					using (host.CreateUndoGroup("Rename TOC item"))
					{
						TOCSC.ScriptCommand.Command = value;
					}
				}
			}
		}

		public TimeSpan Time
		{
			get { return time; }
			set
			{
				time = value;
				NotifyPropertyChanged("Time");
				if (TOCSC != null)
				{
					using (host.CreateUndoGroup("Move TOC item"))
					{
						TOCSC.ScriptCommand.Time = value;
					}
				}
			}
		}

		/// <summary>
		/// The section's position in the depth-first list AllTOCItems.
		/// </summary>
		public int TreeViewIndex
		{
			get { return treeViewIndex; }
			set { treeViewIndex = value; }
		}

		/// <summary>
		/// Null for a root section.
		/// </summary>
		public Section Parent
		{
			get { return parent; }
			set { parent = value; }
		}

		public TreeViewItem TOCItem
		{
			get { return tocItem; }
			set { tocItem = value; }
		}

		public ScriptCommandWrapper TOCSC
		{
			get { return tocSC; }
			set { tocSC = value; }
		}

		public ObservableCollection<Section> SubSections
		{
			get { return subSections; }
		}

		public bool HasSubSections
		{
			get { return SubSections.Count > 0; }
		}

		public ObservableCollection<Slide> Slides
		{
			get { return slides; }
		}

		public bool HasSlides
		{
			get { return Slides.Count > 0; }
		}

		/// <summary>
		/// The depth in the tree: 0 for a root, one more for each parent above the section.
		/// </summary>
		public int NestingLevel
		{
			get
			{
				int level = 0;
				for (Section ancestor = Parent; ancestor != null; ancestor = ancestor.Parent)
				{
					level++;
				}
				return level;
			}
		}

		#endregion
	}
}
