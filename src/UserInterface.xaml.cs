/*
 * Drives a chapter outline editor. Sections live in a tree, and each one is paired with a "TOC"
 * script command on the first selected media item. Slides and demos found in a media folder are
 * attached to sections, each with its own script command. AllTOCItems is a flat depth-first list
 * whose positions must match each section's TreeViewIndex, while TopLvlTOCItems and every
 * SubSections collection feed the TreeView. m_commandMap links each host script command back to
 * its wrapper, so timeline edits raised through PropertyChanged can be checked against
 * neighbouring sections and slides and then accepted or reverted. Sections come from
 * QueueNewMarker or LoadTOC, and slides are attached through AddSlide_Click, AddSlideToCurrent or
 * LoadSlides.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using Microsoft.Expression.Encoder;
using Microsoft.Expression.Encoder.Plugins;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Threading;

using System.Collections;
using WINF = System.Windows.Forms;
using PPT = Microsoft.Office.Interop.PowerPoint;
using Microsoft.Office.Core;

namespace PresentationPlugin
{
	public partial class UserInterface : UserControl
	{
		#region "Member Variables"

		#region "Private Variables"

		/// <summary>
		/// Backing field for Configurations. The constructor creates it with this control and the
		/// plugin, and the XAML binds the media folder path and logo source through it.
		/// </summary>
		private Config configurations;
		/// <summary>
		/// Media files scanned from the folder that are not yet assigned to any section. A slide
		/// moves out of this list when it is attached to a section and back into it when it is
		/// removed.
		/// </summary>
		private ObservableCollection<Slide> availableSlides;
		private ObservableCollection<Resource> resourceList;
		/// <summary>
		/// Every section in depth-first tree order. Position i must hold the section whose
		/// TreeViewIndex is i, because the time checks find the "next" and "previous" section by
		/// indexing this list with TreeViewIndex ± 1.
		/// </summary>
		private List<Section> allTOCItems;
		/// <summary>
		/// Root sections shown directly in the TreeView. Nested sections live only in their
		/// parent's SubSections collection.
		/// </summary>
		private ObservableCollection<Section> topLvlTOCItems;
		private PresentationPlugin m_plugin;
		#endregion

		#region "Public Variables"

		public Config Configurations
		{
			get
			{
				return configurations;
			}
			set
			{
				configurations = value;
			}
		}

		/// <summary>
		/// Like the other collection properties below, this is created lazily, so XAML bindings and
		/// early calls never see null.
		/// </summary>
		public ObservableCollection<Slide> AvailableSlides
		{
			get
			{
				if (availableSlides == null)
				{
					availableSlides = new ObservableCollection<Slide>();
				}

				return availableSlides;
			}
		}

		public ObservableCollection<Resource> ResourceList
		{
			get
			{
				if (resourceList == null)
				{
					resourceList = new ObservableCollection<Resource>();
				}

				return resourceList;
			}
		}

		/// <summary>
		/// LoadSection writes to the allTOCItems field directly. That only works because LoadTOC
		/// calls this getter first, which creates the list.
		/// </summary>
		public List<Section> AllTOCItems
		{
			get
			{
				if (allTOCItems == null)
				{
					allTOCItems = new List<Section>();
				}

				return allTOCItems;
			}
		}

		/// <summary>
		/// LoadTOC passes the topLvlTOCItems field to LoadSection right after Clear() through this
		/// getter, so the field already exists by then.
		/// </summary>
		public ObservableCollection<Section> TopLvlTOCItems
		{
			get
			{
				if (topLvlTOCItems == null)
				{
					topLvlTOCItems = new ObservableCollection<Section>();
				}

				return topLvlTOCItems;
			}
		}

		#endregion

		#endregion

		/// <summary>
		/// Running counter that hands out TreeViewIndex values in document order during an XML
		/// load. LoadTOC resets it to 0.
		/// </summary>
		private int importTOCIndex = 0;
		/// <summary>
		/// Maps each script command added to the host back to its wrapper, whose Container is the
		/// owning Section or Slide. Dictionary.Add throws on a key that is already present, which
		/// is why the "first marker" blocks check Contains before adding.
		/// </summary>
		private Dictionary<ScriptCommand, ScriptCommandWrapper> m_commandMap = new Dictionary<ScriptCommand, ScriptCommandWrapper>();

		/// <summary>
		/// Configurations is assigned before InitializeComponent, so the XAML bindings to
		/// Configurations.* find an object when they are first evaluated. The first root marker is
		/// created only once the control has loaded.
		/// </summary>
		public UserInterface(IPluginHost host, PresentationPlugin plugin)
		{
			m_plugin = plugin;
			Configurations = new Config(this, m_plugin);
			InitializeComponent();
			this.Loaded += new RoutedEventHandler(Page_Loaded);
		}

		#region "Auxiliary Routines"

		private void WriteToLog(string s)
		{
		}

		/// <summary>
		/// Splits total seconds into days, hours, minutes, seconds and milliseconds by integer
		/// truncation. For example, 3725.5 gives 0 days, 1 hour (3725.5/3600 → 1), 2 minutes (62 %
		/// 60), 5 seconds (3725 % 60) and 500 ms, which is 01:02:05.500. Any fraction below a
		/// millisecond is dropped.
		/// </summary>
		public TimeSpan TimeSpanFromSeconds(double seconds)
		{
			return new TimeSpan(

				(int)(seconds / 86400),
				(int)(seconds / 3600) % 24,
				(int)(seconds / 60) % 60,
				(int)(seconds) % 60,
				(int)(seconds * 1000) % 1000);
		}

		#endregion

		/// <summary>
		/// Creates a section and places it in AllTOCItems directly after currentSection's whole
		/// subtree. It then derives the section's start time from its neighbours and builds its TOC
		/// script command. With a null currentSection, the section becomes the first root at index
		/// 0 and keeps its default time.
		/// </summary>
		private Section QueueNewMarker(Section currentSection, bool isTopLvl)
		{
			Section section = new Section(this, m_plugin.PublishingHost);
			int newSectionIndex;
			if (currentSection == null)
			{
				AllTOCItems.Add(section);
				TopLvlTOCItems.Add(section);
				section.TreeViewIndex = 0;
			}
			else
			{
				// Following the last child at each level reaches the last item of currentSection's
				// subtree in depth-first order. For example, if current is at index 2 and its last
				// descendant is at index 4, the new section goes to index 5.
				if (currentSection.HasSubSections)
				{
					var lastSub = currentSection.SubSections[currentSection.SubSections.Count - 1];
					while (lastSub.HasSubSections)
					{
						lastSub = lastSub.SubSections[lastSub.SubSections.Count - 1];
					}
					newSectionIndex = lastSub.TreeViewIndex + 1;
				}
				else
				{
					newSectionIndex = currentSection.TreeViewIndex + 1;
				}

				// Insert shifts every later section one position to the right. The loop below
				// raises their TreeViewIndex values to match.
				AllTOCItems.Insert(newSectionIndex, section);
				section.TreeViewIndex = newSectionIndex;
				// The new section's time starts from the item just before it. That item's end
				// point is its last slide's time if it has slides, otherwise its own start time.
				Section previous = AllTOCItems[newSectionIndex - 1];
				TimeSpan previousTS;
				if (previous.HasSlides)
				{
					previousTS = previous.Slides[previous.Slides.Count - 1].Time;
				}
				else
				{
					previousTS = previous.Time;
				}

				// When inserting in the middle, the new time is halfway between that point and the
				// following section. For example, previous at 60 s and next at 100 s gives 80 s.
				// After the insert, the following section sits at newSectionIndex + 1.
				if (newSectionIndex != AllTOCItems.Count - 1)
				{
					// if it's not the end, bump all the following items in allToc up
					for (int i = newSectionIndex + 1; i <= AllTOCItems.Count - 1; i++)
					{
						AllTOCItems[i].TreeViewIndex += 1;
					}
					double time = previousTS.TotalSeconds + ((AllTOCItems[newSectionIndex + 1].Time.TotalSeconds - previousTS.TotalSeconds) / 2);
					previousTS = TimeSpanFromSeconds(time);
				}
				else
				{
					// At the end of the list, the new time is 10 s after the previous point,
					// capped at the clip's FileDuration. For example, 95 s + 10 on a 100 s clip
					// gives 100 s.
					var time = previousTS.TotalSeconds + 10;

					if (time > m_plugin.PublishingHost.CurrentSelection[0].FileDuration.TotalSeconds)
					{
						previousTS = m_plugin.PublishingHost.CurrentSelection[0].FileDuration;
					}
					else
					{
						previousTS = TimeSpanFromSeconds(time);
					}
				}
				section.Time = previousTS;

				// Only root sections are inserted into TopLvlTOCItems here, directly after
				// currentSection. For nested sections, the callers insert into the parent's
				// SubSections themselves.
				if (isTopLvl)
				{
					int ci = TopLvlTOCItems.IndexOf(currentSection) + 1;
					TopLvlTOCItems.Insert(ci, section);
				}
			}

			// Adding a new toc marker to the current working clip
			ScriptCommandWrapper tmc = new ScriptCommandWrapper(section.Time, "TOC", section.Name);
			// The wrapper links the section and its command both ways. The handler routes timeline
			// edits of this command to tocSC_PropertyChanged.
			section.TOCSC = tmc;
			tmc.Container = section;
			tmc.ScriptCommand.PropertyChanged += new PropertyChangedEventHandler(tocSC_PropertyChanged);

			// The first root section at index 0 is not put on the clip here. Its command is added
			// later, once, by the "first toc marker" blocks in Add_Click, AddSub_Click and the
			// slide-adding methods. Until then it is in neither the host nor m_commandMap.
			if (section.TreeViewIndex > 0)
			{
				// Disposing the undo group at the end of the using block makes the host treat the
				// add as a single undoable step.
				using (m_plugin.PublishingHost.CreateUndoGroup("Add TOC item"))
				{
					m_plugin.PublishingHost.CurrentSelection[0].ScriptCommands.Add(tmc.ScriptCommand);
				}
				m_commandMap.Add(tmc.ScriptCommand, tmc);
			}

			return section;
		}

		/// <summary>
		/// Rebuilds the whole outline from XML shaped as sections/section. Each section can carry
		/// title and startTime attributes, a slides/slide child list with source and startTime, and
		/// a subsections/section child list. Both section lists and the index counter are reset
		/// first. ImportTOCXML_Click clears the clip's script commands before calling this with
		/// createScriptCommands true.
		/// </summary>
		public void LoadTOC(XDocument doc, bool createScriptCommands)
		{
			importTOCIndex = 0;
			TopLvlTOCItems.Clear();
			AllTOCItems.Clear();
			// If the root element is not "sections", Element returns null and the following call
			// throws a NullReferenceException.
			IEnumerable<XElement> sections = doc.Element("sections").Elements("section");
			foreach (var section in sections)
			{
				LoadSection(section, topLvlTOCItems, null, createScriptCommands);
			}
		}

		/// <summary>
		/// Processes sections in pre-order: each section is added to AllTOCItems before its slides
		/// and subsections. That keeps importTOCIndex equal to the section's position in the flat
		/// list.
		/// </summary>
		private void LoadSection(XElement section, ObservableCollection<Section> sectionList, Section parent, bool createScriptCommands)
		{
			#region "Create new section based on config file"

			Section s = new Section(this, m_plugin.PublishingHost);
			XAttribute attrib = section.Attribute("title");
			if (attrib != null) s.Name = attrib.Value;
			attrib = section.Attribute("startTime");
			if (attrib != null)
			{
				// TimeSpan.Parse expects text such as "00:01:30" and throws a FormatException on
				// malformed input. A missing attribute leaves the default time.
				s.Time = TimeSpan.Parse(attrib.Value);
			}
			sectionList.Add(s);
			allTOCItems.Add(s);
			s.TreeViewIndex = importTOCIndex;
			importTOCIndex++;

			#endregion

			#region "Get and store a reference to new section's corresponding TreeViewItem"
			// For a root section, ContainerFromItem returns null if the TreeView has not generated
			// a container yet, and TOCItem then stays null.
			if (parent == null)
			{
				s.TOCItem = this.TOC.ItemContainerGenerator.ContainerFromItem(s) as TreeViewItem;
			}
			else
			{
				// The parent was processed earlier in the pre-order walk, so its TOCItem is used
				// here. Expanding a collapsed parent makes WPF generate its child containers
				// asynchronously. The handler therefore waits for ContainersGenerated, stores the
				// container and removes itself; it is declared null first so the lambda can refer
				// to itself when unsubscribing.
				TreeViewItem parentItem = parent.TOCItem;
				s.Parent = parent;
				if (parentItem == null)
				{
					// The parent's own container is not generated yet, so TOCItem stays null.
				}
				else if (parentItem.IsExpanded)
				{
					s.TOCItem = parentItem.ItemContainerGenerator.ContainerFromItem(s) as TreeViewItem;
				}
				else
				{
					parentItem.IsExpanded = true;

					if (parentItem.ItemContainerGenerator.Status != GeneratorStatus.ContainersGenerated)
					{
						EventHandler generatorStatusChanged = null;
						generatorStatusChanged = (e, i) =>
						{
							if (parentItem.ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
							{
								s.TOCItem = parentItem.ItemContainerGenerator.ContainerFromItem(s) as TreeViewItem;
								parentItem.ItemContainerGenerator.StatusChanged -= generatorStatusChanged;
							}
						};
						parentItem.ItemContainerGenerator.StatusChanged += generatorStatusChanged;
					}
				}

			}

			#endregion

			// When createScriptCommands is false, no TOC wrapper is created at all, and TOCSC is
			// left unset.
			if (createScriptCommands)
			{
				#region "Add a TOC script command"

				ScriptCommandWrapper tmc = new ScriptCommandWrapper(s.Time, "TOC", s.Name);
				s.TOCSC = tmc;
				tmc.Container = s;
				tmc.ScriptCommand.PropertyChanged += new PropertyChangedEventHandler(tocSC_PropertyChanged);

				using (m_plugin.PublishingHost.CreateUndoGroup("Add TOC item"))
				{
					m_plugin.PublishingHost.CurrentSelection[0].ScriptCommands.Add(tmc.ScriptCommand);
				}

				m_commandMap.Add(tmc.ScriptCommand, tmc);

				#endregion
			}

			#region "Grab any slides in the current section node and send them to LoadSlides()"

			// Slides are loaded before subsections, but this does not affect the index order,
			// since slides do not take a place in AllTOCItems.
			XElement slides = section.Element("slides");
			if (slides != null)
			{
				IEnumerable<XElement> sectionSlides = slides.Elements("slide");
				foreach (var slide in sectionSlides)
				{
					LoadSlides(slide, s, createScriptCommands);
				}
			}

			#endregion

			#region "Load subsections"

			XElement subSections = section.Element("subsections");
			if (subSections != null)
			{
				IEnumerable<XElement> subs = subSections.Elements("section");
				foreach (var sub in subs)
				{
					LoadSection(sub, s.SubSections, s, createScriptCommands);
				}
			}

			#endregion
		}

		// Script commands seem to get Recreated each time the config file is Loaded (even when just changing which config to load)
		// and this seems to invalidate our internal script command references
		private void relinkScriptCommands()
		{
			foreach (var command in m_plugin.PublishingHost.CurrentJob.MediaItems[0].ScriptCommands)
			{
			}
		}

		/// <summary>
		/// Matches the source attribute against MediaShortName in AvailableSlides, so the folder
		/// must be scanned first; ImportTOCXML_Click calls BuildAvailableSlides before loading. A
		/// source with no matching file is silently ignored.
		/// </summary>
		private void LoadSlides(XElement slide, Section section, bool createScriptCommands)
		{
			var attrib = slide.Attribute("source");

			if (attrib != null)
			{
				// if slide/demo name in saved TOC config file matches one in the user's media folder
				for (int j = 0; j < AvailableSlides.Count; j++)
				{
					if (AvailableSlides[j].MediaShortName == attrib.Value)
					{
						// Delete the slide/demo from the list of available slides, add it to the SelectedSlides list, and apply the proper attributes
						Slide s = availableSlides[j];

						var startTime = slide.Attribute("startTime");
						if (startTime != null) s.Time = TimeSpan.Parse(startTime.Value);
						s.Section = section;

						#region "Add a new slide/demo script command"

						// The wrapper and handler are always set up. The host command and the map
						// entry are added only when createScriptCommands is true.
						ScriptCommandWrapper tswc = new ScriptCommandWrapper(s.Time, s.Type.ToString(), s.MediaShortName);
						s.SlideSC = tswc;
						tswc.Container = s;
						tswc.ScriptCommand.PropertyChanged += new PropertyChangedEventHandler(slideSC_PropertyChanged);

						if (createScriptCommands)
						{
							using (m_plugin.PublishingHost.CreateUndoGroup("Add Slide item"))
							{
								m_plugin.PublishingHost.CurrentSelection[0].ScriptCommands.Add(tswc.ScriptCommand);
								m_commandMap.Add(tswc.ScriptCommand, tswc);
							}
						}

						#endregion

						// Moving the slide from the available list into the section's list updates
						// both the ListBox and the ListView through their bound collections.
						AvailableSlides.Remove(s);
						section.Slides.Add(s);
					}
				}
			}
		}

		/// <summary>
		/// When the outline is empty, seeds one root marker. It then waits for the TreeView to
		/// generate that marker's container so it can be selected.
		/// </summary>
		void Page_Loaded(object sender, RoutedEventArgs e)
		{
			// This is necessary in order to allow binding in xaml to work properly
			if (this.DataContext != null)
			{
				this.DataContext = this;
			}

			// Populate the TreeView with a top-level TOC marker and select it if the TOC TreeView is empty
			if (TopLvlTOCItems.Count < 1)
			{
				QueueNewMarker(null, true);
				TOC.ItemContainerGenerator.StatusChanged += new EventHandler(ItemContainerGenerator_StatusChanged);
			}
		}

		/// <summary>
		/// Runs on each generator status change until the container at index 0 exists. It then
		/// selects that container and records it as the first root's TOCItem.
		/// </summary>
		void ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
		{
			if (TOC.HasItems)
			{
				TreeViewItem item = TOC.ItemContainerGenerator.ContainerFromIndex(0) as TreeViewItem;
				if (item != null)
				{
					item.IsSelected = true;
					TopLvlTOCItems[0].TOCItem = item;
					// Delegate removal compares target and method, so this new delegate instance
					// still detaches the handler added in Page_Loaded.
					TOC.ItemContainerGenerator.StatusChanged -= new EventHandler(ItemContainerGenerator_StatusChanged);
				}
			}
		}

		/// <summary>
		/// Reacts to host edits of a TOC command. A "Command" change renames the section. A time
		/// change is accepted only within bounds; otherwise the old time is written back into the
		/// command, which undoes the timeline drag. The first section is always pinned to zero.
		/// </summary>
		private void tocSC_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			ScriptCommand command = (ScriptCommand)sender;
			ScriptCommandWrapper tmc;
			m_commandMap.TryGetValue(command, out tmc);

			if (tmc != null)
			{
				Section section = tmc.Container as Section;
				
				// Selecting the tree item also moves the playhead through TOC_SelectedItemChanged.
				if (section.TOCItem != null) section.TOCItem.IsSelected = true;

				if (e.PropertyName == "Command")
				{
					section.Name = tmc.ScriptCommand.Command;
				}
				else // Time updated
				{
					TimeSpan ts = tmc.ScriptCommand.Time;

					// Writing the old time back raises PropertyChanged again, but at that point ts
					// equals section.Time, so this check ends the second pass.
					if (ts != section.Time)
					{
						// A move later must stay before the next section in flat order and before
						// the section's own first slide. The last section must also stay within
						// FileDuration.
						if (section != AllTOCItems[0])
						{
							if (ts > section.Time) // UP
							{
								if (section == AllTOCItems[AllTOCItems.Count - 1])
								{
									if (ts > m_plugin.PublishingHost.CurrentSelection[0].FileDuration || (section.HasSlides && ts >= section.Slides[0].Time))
									{
										section.TOCSC.ScriptCommand.Time = section.Time;
									}
									else
									{
										section.Time = ts;
									}
								}
								else
								{
									if (ts >= AllTOCItems[section.TreeViewIndex + 1].Time || (section.HasSlides && ts >= section.Slides[0].Time))
									{
										section.TOCSC.ScriptCommand.Time = section.Time;
									}
									else
									{
										section.Time = ts;
									}
								}
							}
							else // DOWN
							{
								Section previous = AllTOCItems[section.TreeViewIndex - 1];
								// A move earlier must stay after the previous section's start and
								// its last slide. For example, previous at 60 s with its last
								// slide at 70 s, and this section at 90 s dragged to 65 s: since
								// 65 <= 70, the time resets to 90 s.
								if (ts <= previous.Time || (previous.HasSlides && ts <= previous.Slides[previous.Slides.Count - 1].Time))
								{
									section.TOCSC.ScriptCommand.Time = section.Time;
								}
								else
								{
									section.Time = ts;
								}
							}
						}
						else // User tried to update the time of the first TOC marker 
						{
							section.TOCSC.ScriptCommand.Time = TimeSpan.Zero;
							section.Time = TimeSpan.Zero;
						}
					}
				}

				// Builds a text dump of each section's list index, TreeViewIndex, outline time and
				// command time, and hands it to WriteToLog.
				string hr = "\r\nAllTOCItems(After):\r\n";
				for (int i = 0; i <= AllTOCItems.Count - 1; i++)
				{
					Section test = AllTOCItems[i];
					hr = hr + "AllTOCItem[" + i + "]__TreeIndex=" + test.TreeViewIndex + "__TOCTime=" + test.Time + "__SCTime=" + test.TOCSC.ScriptCommand.Time + "\r\n";
				}
				WriteToLog(hr);
			}
		}

		/// <summary>
		/// Reacts to host edits of a slide command. If the command is not mapped,
		/// relinkScriptCommands runs and the lookup is retried. The owning section is selected so
		/// the ListView shows its slides, and the slide's row is scrolled into view.
		/// </summary>
		private void slideSC_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			ScriptCommand command = (ScriptCommand)sender;
			ScriptCommandWrapper tmc;
			m_commandMap.TryGetValue(command, out tmc);

			if (tmc == null)
			{
				relinkScriptCommands();
				m_commandMap.TryGetValue(command, out tmc);
			}

			if (tmc != null)
			{
				Slide slide = tmc.Container as Slide;

				// Fixes the bug where updated scriptcommand doesn't send a selection change notification to the TOC.
				if (slide.Section.TOCItem != null)
				{
					slide.Section.TOCItem.IsSelected = true;
				}

				// ContainerFromItem finds a row only when the ListView has generated one for this
				// slide.
				ListViewItem selectedSC = SelectedSlides.ItemContainerGenerator.ContainerFromItem(slide) as ListViewItem;
				if (selectedSC != null) selectedSC.BringIntoView();

				if (e.PropertyName == "Command")
				{
					// The command text is forced back to the file's short name, so a slide command
					// cannot be renamed from the timeline.
					tmc.ScriptCommand.Command = slide.MediaShortName;
				}
				else // If the time was changed
				{
					TimeSpan ts = tmc.ScriptCommand.Time;

					if (ts != slide.Time)
					{
						if (ts > slide.Time) // UP
						{
							// A move later is bounded by FileDuration when the slide belongs to
							// the last section in flat order. Otherwise it is bounded by the next
							// section's start.
							if (m_plugin.PublishingHost.CurrentSelection[0].ScriptCommands[m_plugin.PublishingHost.CurrentSelection[0].ScriptCommands.Count - 1].Equals(slide) || slide.Section.Equals(AllTOCItems[AllTOCItems.Count - 1]))
							{
								if (ts >= m_plugin.PublishingHost.CurrentSelection[0].FileDuration)
								{
									slide.SlideSC.ScriptCommand.Time = slide.Time;
								}
								else
								{
									slide.Time = ts;
								}
							}
							else // Slide isn't the last script command on the track
							{
								if (ts >= AllTOCItems[slide.Section.TreeViewIndex + 1].Time)
								{
									slide.SlideSC.ScriptCommand.Time = slide.Time;
								}
								else
								{
									slide.Time = ts;
								}
							}

							// Move the slide down in the slides listing if it now occurs later than the next slide
							if (slide.Section.HasSlides)
							{
								// Reorders by one position only. For example, slides at 10, 20 and
								// 30 s with the first dragged to 25 s triggers Move(0, 1), giving
								// 20, 25, 30.
								int index = slide.Section.Slides.IndexOf(slide);
								if (index != slide.Section.Slides.Count - 1)
								{
									if (ts > slide.Section.Slides[index + 1].Time)
									{
										slide.Section.Slides.Move(index, index + 1);
									}
								}
							}
						}
						else // DOWN
						{
							// A move earlier may not go before the owning section's own start
							// time.
							if (ts < slide.Section.Time)
							{
								slide.SlideSC.ScriptCommand.Time = slide.Time;
							}
							else
							{
								slide.Time = ts;
							}

							// Move the slide up in the slides listing if it now occurs earlier than the previous slide
							if (slide.Section.HasSlides)
							{
								int index = slide.Section.Slides.IndexOf(slide);
								if (index != 0)
								{
									if (ts < slide.Section.Slides[index - 1].Time)
									{
										slide.Section.Slides.Move(index, index - 1);
									}
								}
							}
						}
					}
				}
			}
		}

		#region "TOC Controls"

		/// <summary>
		/// Requires a selected clip and a chosen media folder. Clears the clip's script commands,
		/// rescans the folder, parses the chosen XML and rebuilds the outline with new commands.
		/// </summary>
		private void ImportTOCXML_Click(object sender, RoutedEventArgs e)
		{
			if (m_plugin.PublishingHost.CurrentSelection[0] != null && Configurations.MediaFolderPath != "")
			{
				WINF.OpenFileDialog ofd = new WINF.OpenFileDialog();
				ofd.Filter = "XML Files (*.xml)|*.xml";
				ofd.Title = "Browse for TOC XML:";
				if (ofd.ShowDialog() == WINF.DialogResult.OK)
				{
					#region "Remove all script commands if we don't have a new clean slate"

					// LoadSection adds a fresh command for every section and matched slide, so any
					// commands left on the clip would be doubled.
					int scSize = m_plugin.PublishingHost.CurrentSelection[0].ScriptCommands.Count;
					if (scSize > 0)
					{
						using (m_plugin.PublishingHost.CreateUndoGroup("Remove all script commands"))
						{
							m_plugin.PublishingHost.CurrentSelection[0].ScriptCommands.Clear();
						}
					}

					#endregion

					// The folder is rescanned before loading because LoadSlides matches sources
					// only against AvailableSlides.
					BuildAvailableSlides();
					Stream file = ofd.OpenFile();
					
					XDocument xml;
					// The file stream and the XmlReader are disposed at the end of the using blocks,
					// also when the XML is malformed.
					using (file)
					using (XmlReader r = XmlReader.Create(new StreamReader(file)))
					{
						xml = XDocument.Load(r);
					}

					LoadTOC(xml, true);

					string hr = "\r\nImportedTOCItems:\r\n";
					for (int i = 0; i <= AllTOCItems.Count - 1; i++)
					{
						Section test = AllTOCItems[i];
						hr = hr + "AllTOCItem[" + i + "]__TreeIndex=" + test.TreeViewIndex + "__TOCTime=" + test.Time + "__SCTime" + test.TOCSC.ScriptCommand.Time + "\r\n";
					}
					WriteToLog(hr);
				}
			}
		}

		/// <summary>
		/// Lists only the folder's top-level files. It takes the text after the last dot,
		/// lower-cased: "Intro.Part.PNG" gives "png". jpeg, jpg and png become Slide entries, wmv
		/// becomes Demo, and all other files are skipped. A missing or empty MediaFolderPath makes
		/// DirectoryInfo or GetFiles throw.
		/// </summary>
		public void BuildAvailableSlides()
		{
			AvailableSlides.Clear();

			Slide slide = null;
			DirectoryInfo di = new DirectoryInfo(Configurations.MediaFolderPath);
			foreach (FileInfo fi in di.GetFiles())
			{
				string[] name = fi.Name.Split('.');
				string ext = name[name.Length - 1].ToLower();

				switch (ext)
				{
					case "jpeg":
					case "jpg":
					case "png":
						slide = new Slide(fi);
						slide.Type = SlideTypes.Slide;
						AvailableSlides.Add(slide);
						break;
					case "wmv":
						slide = new Slide(fi);
						slide.Type = SlideTypes.Demo;
						AvailableSlides.Add(slide);
						break;
				}
			}
		}

		/// <summary>
		/// Adds a sibling after the selected section, or after the last root when nothing is
		/// selected. Any exception, such as a missing container, is caught here and the click
		/// simply ends.
		/// </summary>
		private void Add_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (m_plugin.PublishingHost.CurrentSelection[0] != null)
				{
					#region "add the first toc marker if it hasn't been added already."

					// The first root created on load has a wrapper but no command on the clip.
					// This adds it once, on the first edit. The Contains check keeps
					// m_commandMap.Add from receiving a key it already holds.
					if (TopLvlTOCItems.Count == 1 && !m_plugin.PublishingHost.CurrentSelection[0].ScriptCommands.Contains(TopLvlTOCItems[0].TOCSC.ScriptCommand))
					{
						using (m_plugin.PublishingHost.CreateUndoGroup("Add TOC item"))
						{
							m_plugin.PublishingHost.CurrentSelection[0].ScriptCommands.Add(TopLvlTOCItems[0].TOCSC.ScriptCommand);
						}
						m_commandMap.Add(TopLvlTOCItems[0].TOCSC.ScriptCommand, TopLvlTOCItems[0].TOCSC);
					}

					#endregion

					Section currentSection = (Section)TOC.SelectedItem;
					bool isTopLvl = true;
					if (currentSection == null)
					{
						currentSection = TopLvlTOCItems[TopLvlTOCItems.Count - 1];
					}
					else if (currentSection.Parent != null)
					{
						isTopLvl = false;
					}

					#region "Queue new marker after current selection"

					// QueueNewMarker must run before the SubSections insert below, because it
					// computes the flat index and time from the tree as it stands.
					Section newSection = QueueNewMarker(currentSection, isTopLvl);

					#endregion

					#region "get the treeViewItem for the new item"

					// For a nested sibling, the container is read from the parent's generator
					// right after the insert, which relies on the parent already being expanded.
					TreeViewItem newTreeItem;
					if (!isTopLvl)
					{
						newSection.Parent = currentSection.Parent;
						currentSection.Parent.SubSections.Insert(currentSection.Parent.SubSections.IndexOf(currentSection) + 1, newSection);
						TreeViewItem parentItem = currentSection.Parent.TOCItem;
						newTreeItem = parentItem.ItemContainerGenerator.ContainerFromItem(newSection) as TreeViewItem;
					}
					else
					{
						newTreeItem = TOC.ItemContainerGenerator.ContainerFromItem(newSection) as TreeViewItem;
					}

					newTreeItem.IsSelected = true;
					newSection.TOCItem = newTreeItem;

					#endregion
				}
			}
			catch { }
		}

		/// <summary>
		/// Adds a new last child to the selected section, or to the last item in flat order when
		/// nothing is selected. Placing it after the selection's whole subtree in QueueNewMarker is
		/// exactly where a last child belongs in depth-first order.
		/// </summary>
		private void AddSub_Click(object sender, RoutedEventArgs e)
		{
			if (m_plugin.PublishingHost.CurrentSelection[0] != null)
			{
				#region "add the first toc marker if it hasn't been added already."

				if (TopLvlTOCItems.Count == 1 && !m_plugin.PublishingHost.CurrentSelection[0].ScriptCommands.Contains(TopLvlTOCItems[0].TOCSC.ScriptCommand))
				{
					using (m_plugin.PublishingHost.CreateUndoGroup("Add TOC item"))
					{
						m_plugin.PublishingHost.CurrentSelection[0].ScriptCommands.Add(TopLvlTOCItems[0].TOCSC.ScriptCommand);
					}
					m_commandMap.Add(TopLvlTOCItems[0].TOCSC.ScriptCommand, TopLvlTOCItems[0].TOCSC);
				}

				#endregion

				Section currentSection = (Section)TOC.SelectedItem;

				if (currentSection == null)
				{
					currentSection = AllTOCItems[AllTOCItems.Count - 1];
				}

				#region "Queue new marker after current selection"

				Section newSection = QueueNewMarker(currentSection, false);
				newSection.Parent = currentSection;
				currentSection.SubSections.Add(newSection);

				#endregion

				#region "get the treeViewItem for the new item"

				// When the parent is already expanded, the container is read at once. Otherwise
				// expanding it triggers generation, and a self-removing handler selects the new
				// item once containers exist.
				TreeViewItem parentItem = currentSection.TOCItem;
				if (parentItem == null)
				{
					// An imported section may have no TOCItem; the new one then has none either.
				}
				else if (parentItem.IsExpanded)
				{
					TreeViewItem newTreeItem = parentItem.ItemContainerGenerator.ContainerFromItem(newSection) as TreeViewItem;
					newTreeItem.IsSelected = true;
					newSection.TOCItem = newTreeItem;
				}
				else
				{
					parentItem.IsExpanded = true;
					if (parentItem.ItemContainerGenerator.Status != GeneratorStatus.ContainersGenerated)
					{
						EventHandler generatorStatusChanged = null;
						generatorStatusChanged = (f, t) =>
						{
							if (parentItem.ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
							{
								TreeViewItem newTreeItem = parentItem.ItemContainerGenerator.ContainerFromItem(newSection) as TreeViewItem;
								newTreeItem.IsSelected = true;
								newSection.TOCItem = newTreeItem;

								parentItem.ItemContainerGenerator.StatusChanged -= generatorStatusChanged;
							}
						};
						parentItem.ItemContainerGenerator.StatusChanged += generatorStatusChanged;
					}
				}


				#endregion
			}
		}

		/// <summary>
		/// Removes the selected section together with all its descendants. The first root can never
		/// be removed, so startPos is at least 1 and the item before the removed block is always
		/// there to select.
		/// </summary>
		private void Remove_Click(object sender, RoutedEventArgs e)
		{
			Section section = (Section)TOC.SelectedItem;

			if (m_plugin.PublishingHost.CurrentSelection[0] != null && section != null && section != TopLvlTOCItems[0])
			{
				#region "Remove any sub markers and the selected marker"

				// First let's remove it from the proper list of toc items.... TopLvl or Subsections
				if (section.Parent == null)
				{
					TopLvlTOCItems.Remove(section);
				}
				else
				{
					section.Parent.SubSections.Remove(section);
				}

				// Now mark everything with a greater nestinglevel and greater index for deletion
				int startPos = section.TreeViewIndex;
				// Descendants form the contiguous run after the section whose NestingLevel is
				// greater. For example, with levels 1, 2, 2, 1 at indexes 3 to 6, removing index 3
				// gives endPos 6 and deletes 3 items, and the item at index 6 gets TreeViewIndex
				// 3.
				int endPos = startPos + 1;
				for (; endPos < AllTOCItems.Count; endPos++)
				{
					// when we hit an item with the same or lesser nesting level, we can stop and delete all the ones we found
					if (AllTOCItems[endPos].NestingLevel <= section.NestingLevel)
					{
						break;
					}
				}
				int numToDelete = endPos - startPos;

				// One undo group covers the whole removal. It removes the section and slide
				// commands in the run, returns the slides to AvailableSlides, and shifts later
				// indexes down by numToDelete.
				using (m_plugin.PublishingHost.CreateUndoGroup("Remove TOC item"))
				{
					for (int i = startPos; i < AllTOCItems.Count; i++)
					{
						if (i < endPos)
						{
							m_plugin.PublishingHost.CurrentSelection[0].ScriptCommands.Remove(AllTOCItems[i].TOCSC.ScriptCommand);
							m_commandMap.Remove(AllTOCItems[i].TOCSC.ScriptCommand);

							if (AllTOCItems[i].HasSlides)
							{
								foreach (Slide slide in AllTOCItems[i].Slides)
								{
									m_plugin.PublishingHost.CurrentSelection[0].ScriptCommands.Remove(slide.SlideSC.ScriptCommand);
									AvailableSlides.Add(slide);
									m_commandMap.Remove(slide.SlideSC.ScriptCommand);
								}
							}

						}
						else
						{
							AllTOCItems[i].TreeViewIndex = AllTOCItems[i].TreeViewIndex - numToDelete;
						}
					}
				}

				// Now delete all marked items from startPos to endPos
				AllTOCItems.RemoveRange(startPos, numToDelete);
				AllTOCItems[startPos - 1].TOCItem.IsSelected = true;

				string hr = "\r\nTOCItems(After):\r\n";
				for (int i = 0; i <= AllTOCItems.Count - 1; i++)
				{
					Section test = AllTOCItems[i];
					hr = hr + "AllTOCItem[" + i + "]__TreeIndex=" + test.TreeViewIndex + "__TOCTime=" + test.Time + "__SCTime" + test.TOCSC.ScriptCommand.Time + "\r\n";
				}
				WriteToLog(hr);

				#endregion
			}
		}

		#endregion

		/// <summary>
		/// Any error from the dialog or the folder scan is shown in a message box instead of
		/// propagating.
		/// </summary>
		private void btnMediaBrowse_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				WINF.FolderBrowserDialog dialog = new WINF.FolderBrowserDialog();
				dialog.Description = "Select the folder containing your Presentation media:";
				WINF.DialogResult result = dialog.ShowDialog();
				if (result == WINF.DialogResult.OK)
				{
					Configurations.MediaFolderPath = dialog.SelectedPath;
					RefreshSlides();
				}
			}
			catch (Exception ex)
			{
				WINF.MessageBox.Show("Error: " + ex.Message);
			}
		}

		/// <summary>
		/// Performs the same scan as BuildAvailableSlides. It runs after a folder change and after
		/// a PowerPoint export.
		/// </summary>
		private void RefreshSlides()
		{
			AvailableSlides.Clear();

			Slide slide = null;
			DirectoryInfo di = new DirectoryInfo(Configurations.MediaFolderPath);
			foreach (FileInfo fi in di.GetFiles())
			{
				string[] name = fi.Name.Split('.');
				string ext = name[name.Length - 1].ToLower();

				switch (ext)
				{
					case "jpeg":
					case "jpg":
					case "png":
						slide = new Slide(fi);
						slide.Type = SlideTypes.Slide;
						AvailableSlides.Add(slide);
						break;
					case "wmv":
						slide = new Slide(fi);
						slide.Type = SlideTypes.Demo;
						AvailableSlides.Add(slide);
						break;
				}
			}
		}

		/// <summary>
		/// Only stores the chosen path in LogoSource; the file is not opened or checked here.
		/// </summary>
		private void btnLogoBrowse_Click(object sender, RoutedEventArgs e)
		{
			WINF.OpenFileDialog ofd = new WINF.OpenFileDialog();
			ofd.Filter = "Image Files (*.jpeg;*.jpg;*.png)|*.jpeg;*.jpg;*.png";
			ofd.Title = "Browse for Logo:";
			if (ofd.ShowDialog() == WINF.DialogResult.OK)
			{
				Configurations.LogoSource = ofd.FileName;
			}
		}

		#region "Marker Calculations"

		/// <summary>
		/// Attaches the given slides to the selected section and spreads their times across the
		/// free space. The playhead is rebuilt from its components, which drops any ticks below one
		/// millisecond.
		/// </summary>
		public void AddSlideToCurrent(IEnumerable<Slide> Slides)
		{
			Section currentTOCItem = (Section)TOC.SelectedItem;


			if (Slides.Count() > 0)
			{
				// Copies the sequence into a list so that removing slides from AvailableSlides in
				// the loop does not disturb the items being enumerated.
				List<Slide> sd = new List<Slide>();
				foreach (Slide item in Slides)
				{
					sd.Add(item);
				}

				#region "Calculate new slides' time values"

				// Start point: after the last existing slide when adding several to a section that
				// already has slides, at the playhead when adding one, and at the section start
				// when the section has none.
				double distanceLeft;
				double increment;
				TimeSpan slideTime;
				if (currentTOCItem.HasSlides)
				{
					if (sd.Count > 1)
					{
						slideTime = currentTOCItem.Slides[currentTOCItem.Slides.Count - 1].Time;
					}
					else
					{
						slideTime = new TimeSpan(
							m_plugin.PublishingHost.CurrentPlayHeadPosition.Days,
							m_plugin.PublishingHost.CurrentPlayHeadPosition.Hours,
							m_plugin.PublishingHost.CurrentPlayHeadPosition.Minutes,
							m_plugin.PublishingHost.CurrentPlayHeadPosition.Seconds,
							m_plugin.PublishingHost.CurrentPlayHeadPosition.Milliseconds
							);
					}
				}
				else
				{
					slideTime = currentTOCItem.Time;
				}

				// Before another section, the gap up to the next section in flat order is split
				// into count + 1 steps. For example, a section at 60 s, the next at 120 s and 2
				// new slides give 60/3 = 20, so slides land at 60 and 80 s.
				if (currentTOCItem != AllTOCItems[AllTOCItems.Count - 1])
				{
					distanceLeft = (AllTOCItems[currentTOCItem.TreeViewIndex + 1].Time.TotalSeconds - slideTime.TotalSeconds);
					increment = distanceLeft / (sd.Count + 1);
				}
				else
				{
					// Make sure there are enough spare seconds in the media file to add some slides
					distanceLeft = m_plugin.PublishingHost.CurrentSelection[0].FileDuration.TotalSeconds - slideTime.TotalSeconds;
					// In the last section, the step is 10 s unless less than 10 s per slide
					// remains. For example, start 100 s, 3 slides, duration 200 s gives 100, 110,
					// 120; with duration 120 s the step is 20/4 = 5, giving 100, 105, 110.
					if ((int)distanceLeft < (sd.Count * 10))
					{
						increment = distanceLeft / (sd.Count + 1);
					}
					else
					{
						increment = 10;
					}
				}

				#endregion

				#region "Add a toc item if the first has not been added"

				if (TopLvlTOCItems.Count == 1 && !m_plugin.PublishingHost.CurrentSelection[0].ScriptCommands.Contains(TopLvlTOCItems[0].TOCSC.ScriptCommand))
				{
					using (m_plugin.PublishingHost.CreateUndoGroup("Add TOC item"))
					{
						m_plugin.PublishingHost.CurrentSelection[0].ScriptCommands.Add(TopLvlTOCItems[0].TOCSC.ScriptCommand);
						m_commandMap.Add(TopLvlTOCItems[0].TOCSC.ScriptCommand, TopLvlTOCItems[0].TOCSC);
					}
				}

				#endregion

				// With several slides appended after existing ones, the start advances one step
				// first, so the first new slide does not land on the last existing slide's time.
				if (currentTOCItem.HasSlides)
				{
					if (sd.Count > 1)
					{
						slideTime = TimeSpanFromSeconds(slideTime.TotalSeconds + increment);
					}
				}

				foreach (Slide slide in sd)
				{
					#region "Reset slide start time, assign it to the current toc item, add it to the TOC, create a new regular script command, wrap it, and add it to the script commands"

					slide.Time = slideTime;
					slide.Section = currentTOCItem;
					currentTOCItem.Slides.Add(slide);
					ScriptCommandWrapper tswc = new ScriptCommandWrapper(slide.Time, slide.Type.ToString(), slide.MediaShortName);
					slide.SlideSC = tswc;
					tswc.Container = slide;
					tswc.ScriptCommand.PropertyChanged += new PropertyChangedEventHandler(slideSC_PropertyChanged);

					using (m_plugin.PublishingHost.CreateUndoGroup("Add Slide item"))
					{
						m_plugin.PublishingHost.CurrentSelection[0].ScriptCommands.Add(tswc.ScriptCommand);
					}
					m_commandMap.Add(tswc.ScriptCommand, tswc);

					AvailableSlides.Remove(slide);

					slideTime = TimeSpanFromSeconds(slideTime.TotalSeconds + increment);
					#endregion
				}

				// Clears the selection so the moved slides are no longer referenced by the
				// ListBox.
				lbAvailableSlides.UnselectAll();
			}
		}

		/// <summary>
		/// Same placement and timing rules as AddSlideToCurrent, but it takes the slides from the
		/// available-slides ListBox selection and uses the playhead value directly.
		/// </summary>
		public void AddSlide_Click(object sender, RoutedEventArgs e)
		{
			Section currentTOCItem = (Section)TOC.SelectedItem;

			if (lbAvailableSlides.SelectedItems.Count != 0)
			{
				// The selection is copied because removing each slide from AvailableSlides also
				// removes it from SelectedItems.
				IEnumerable<Slide> sls = lbAvailableSlides.SelectedItems.Cast<Slide>();
				List<Slide> sd = new List<Slide>();
				foreach (Slide item in sls)
				{
					sd.Add(item);
				}

				#region "Calculate new slides' time values"

				double distanceLeft;
				double increment;
				TimeSpan slideTime;
				if (currentTOCItem.HasSlides)
				{
					if (sd.Count > 1)
					{
						slideTime = currentTOCItem.Slides[currentTOCItem.Slides.Count - 1].Time;
					}
					else
					{
						slideTime = m_plugin.PublishingHost.CurrentPlayHeadPosition;
					}
				}
				else
				{
					slideTime = currentTOCItem.Time;
				}

				if (currentTOCItem != AllTOCItems[AllTOCItems.Count - 1])
				{
					distanceLeft = (AllTOCItems[currentTOCItem.TreeViewIndex + 1].Time.TotalSeconds - slideTime.TotalSeconds);
					increment = distanceLeft / (sd.Count + 1);

				}
				else
				{
					// Make sure there are enough spare seconds in the media file to add some slides
					distanceLeft = m_plugin.PublishingHost.CurrentSelection[0].FileDuration.TotalSeconds - slideTime.TotalSeconds;
					if ((int)distanceLeft < (sd.Count * 10))
					{
						increment = distanceLeft / (sd.Count + 1);
					}
					else
					{
						increment = 10;
					}
				}

				#endregion

				#region "Add a toc item if the first has not been added"
				if (TopLvlTOCItems.Count == 1 && !m_plugin.PublishingHost.CurrentSelection[0].ScriptCommands.Contains(TopLvlTOCItems[0].TOCSC.ScriptCommand))
				{
					using (m_plugin.PublishingHost.CreateUndoGroup("Add TOC item"))
					{
						m_plugin.PublishingHost.CurrentSelection[0].ScriptCommands.Add(TopLvlTOCItems[0].TOCSC.ScriptCommand);
					}
					m_commandMap.Add(TopLvlTOCItems[0].TOCSC.ScriptCommand, TopLvlTOCItems[0].TOCSC);
				}
				#endregion

				if (currentTOCItem.HasSlides)
				{
					if (sd.Count > 1)
					{
						slideTime = TimeSpanFromSeconds(slideTime.TotalSeconds + increment);
					}
				}

				foreach (Slide slide in sd)
				{
					#region "Reset slide start time, assign it to the current toc item, add it to the TOC, create a new regular script command, wrap it, and add it to the script commands"

					slide.Time = slideTime;
					slide.Section = currentTOCItem;
					currentTOCItem.Slides.Add(slide);
					ScriptCommandWrapper tswc = new ScriptCommandWrapper(slide.Time, slide.Type.ToString(), slide.MediaShortName);
					slide.SlideSC = tswc;
					tswc.Container = slide;
					tswc.ScriptCommand.PropertyChanged += new PropertyChangedEventHandler(slideSC_PropertyChanged);

					using (m_plugin.PublishingHost.CreateUndoGroup("Add Slide item"))
					{
						m_plugin.PublishingHost.CurrentSelection[0].ScriptCommands.Add(tswc.ScriptCommand);
					}
					m_commandMap.Add(tswc.ScriptCommand, tswc);

					AvailableSlides.Remove(slide);

					slideTime = TimeSpanFromSeconds(slideTime.TotalSeconds + increment);

					#endregion
				}

				lbAvailableSlides.UnselectAll();
			}
		}

		// Remove a selected marker from selected markers
		private void RemoveSlide_Click(object sender, RoutedEventArgs e)
		{
			// Each slide's command is removed in its own undo group. The slide then leaves its
			// section's list and returns to the available list.
			IEnumerable<Slide> sls = SelectedSlides.SelectedItems.Cast<Slide>().ToList();
			foreach (Slide slide in sls)
			{
				// Remove it from the clip's script commands
				using (m_plugin.PublishingHost.CreateUndoGroup("Remove marker"))
				{
					m_plugin.PublishingHost.CurrentSelection[0].ScriptCommands.Remove(slide.SlideSC.ScriptCommand);
				}
				m_commandMap.Remove(slide.SlideSC.ScriptCommand);

				slide.Section.Slides.Remove(slide);
				AvailableSlides.Add(slide);
			}
		}

		#endregion

		/// <summary>
		/// Takes both text boxes as they are. Empty names or URLs and duplicate entries are
		/// accepted.
		/// </summary>
		private void AddResource_Click(object sender, RoutedEventArgs e)
		{
			Resource newResource = new Resource();
			newResource.ResourceName = tbResourceName.Text;
			newResource.ResourceUrl = tbResourceUrl.Text;
			ResourceList.Add(newResource);
		}

		/// <summary>
		/// When nothing is selected, SelectedItem is null and the click does nothing.
		/// </summary>
		private void DeleteResource_Click(object sender, RoutedEventArgs e)
		{
			Resource resource = (Resource)PresentationResources.SelectedItem;

			if (resource != null)
			{
				ResourceList.Remove(resource);
			}
		}

		// Jump the user to the next logical textbox after hitting enter
		private void tbTimeInput_KeyDown(object sender, KeyEventArgs e)
		{
			// Enter in the time box returns focus to the tree.
			if (e.Key == Key.Return)
			{
				TOC.Focus();
			}
		}

		private void tbNameInput_KeyDown(object sender, KeyEventArgs e)
		{
			// Enter in the name box moves focus on to the time box.
			if (e.Key == Key.Return)
			{
				tbTimeInput.Focus();
			}
		}

		/// <summary>
		/// Saves the outline with the job: the plugin's table-of-contents XML is turned into ASCII
		/// bytes, Base64-encoded and stored on DataModal.
		/// </summary>
		private void jamespersist_Click(object sender, RoutedEventArgs e)
		{
			var tableOfContents = m_plugin.GenerateTocXml();
			// Encoding.ASCII replaces every character outside ASCII with '?', so accented titles
			// are stored that way.
			var data = Encoding.ASCII.GetBytes(tableOfContents);
			var datab64 = Convert.ToBase64String(data);
			((PresentationTemplateParameters)m_plugin.DataModal).TableOfContents = datab64;
		}

		#region "Selecting and Deselecting Logic"

		/// <summary>
		/// Only a single newly selected slide moves the playhead; multi-selection changes are
		/// ignored.
		/// </summary>
		private void SelectedSlides_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (e.AddedItems.Count == 1)
			{
				if (e.AddedItems[0] is Slide)
				{
					// Move the playhead to the selected slide
					m_plugin.PublishingHost.CurrentPlayHeadPosition = (e.AddedItems[0] as Slide).Time;
				}
			}
		}

		/// <summary>
		/// Selection set by code also lands here, so the edit handlers that select a section move
		/// the playhead as well.
		/// </summary>
		private void TOC_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
			if (TOC.SelectedItem is Section)
			{
				m_plugin.PublishingHost.CurrentPlayHeadPosition = (TOC.SelectedItem as Section).Time;
			}
		}

		#endregion

		#region "Power Point"

		public void btnPowerPointImport_Click(object sender, RoutedEventArgs e)
		{
			ImportSlides();
		}

		/// <summary>
		/// Opens a .ppt file through PowerPoint automation and exports each slide as an 800x600 PNG
		/// into the media folder. It then rescans the folder so the exported images become
		/// available slides.
		/// </summary>
		public void ImportSlides()
		{
			WINF.OpenFileDialog ofd = new WINF.OpenFileDialog();
			ofd.Filter = "PPT Files (*.ppt)|*.ppt";
			ofd.Title = "Browse for Presentation:";
			WINF.DialogResult result = ofd.ShowDialog();
			if (result == WINF.DialogResult.OK)
			{
				// Create the Powerpoint application
				PPT.ApplicationClass pptApplication = new PPT.ApplicationClass();
				// The three flags are ReadOnly, Untitled and WithWindow, all false: the file opens
				// for editing, keeps its name and shows no window.
				PPT.Presentation pptPresentation = pptApplication.Presentations.Open(ofd.FileName, MsoTriState.msoFalse, MsoTriState.msoFalse, MsoTriState.msoFalse);

				// The PowerPoint slide collection is 1-based. Names are zero-padded, as in "slide
				// 001.png", so they sort in slide order.
				for (int i = 1; i <= pptPresentation.Slides.Count; i++)
				{
					pptPresentation.Slides[i].Export(
						System.IO.Path.Combine(Configurations.MediaFolderPath, 
						string.Format("slide {0}.png", i.ToString("000")))
						, "png", 800, 600);
				}

				RefreshSlides();
			}
		}

		/// <summary>
		/// Turns the Insert Slide button back on; InsertSlide_Click turns it off when it opens the
		/// Slides window.
		/// </summary>
		public void enableInsert()
		{
			InsertSlide.IsEnabled = true;
		}

		/// <summary>
		/// Shows the folder dialog when no media folder path is set, and stops if none is chosen.
		/// It then disables Insert Slide and opens the Slides window with this control.
		/// </summary>
		private void InsertSlide_Click(object sender, RoutedEventArgs e)
		{
			if (string.IsNullOrEmpty(Configurations.MediaFolderPath))
			{
				// We need a valid Media Folder in order to properly add slides/demos from ppt
				btnMediaBrowse_Click(sender, e);
				if (string.IsNullOrEmpty(Configurations.MediaFolderPath)) return;
			}

			InsertSlide.IsEnabled = false;
			Slides slidesWindow = new Slides(this);
			slidesWindow.Show();
		}
		#endregion
	}
}
