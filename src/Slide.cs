/*
 * A slide or demo found in the media folder. MediaShortName, the file's name, is what the lists
 * show, what TOC XML names as a slide's source and the text of the slide's script command. Setting
 * Time raises PropertyChanged, so the slides list follows a move on the timeline.
 */
using System;
using System.IO;

namespace PresentationPlugin
{
	public enum SlideTypes
	{
		Slide,
		Demo
	}

	public class Slide : PresentationPluginObject
	{
		#region fields

		private FileInfo file;
		private SlideTypes type;
		private TimeSpan time;
		private Section section;
		private ScriptCommandWrapper slideSC;

		#endregion

		#region C-tor

		public Slide(FileInfo file)
		{
			this.file = file;
		}

		#endregion

		#region properties

		public string MediaShortName
		{
			get { return file.Name; }
		}

		public SlideTypes Type
		{
			get { return type; }
			set { type = value; }
		}

		public TimeSpan Time
		{
			get { return time; }
			set
			{
				time = value;
				NotifyPropertyChanged("Time");
			}
		}

		/// <summary>
		/// The section the slide is attached to.
		/// </summary>
		public Section Section
		{
			get { return section; }
			set { section = value; }
		}

		public ScriptCommandWrapper SlideSC
		{
			get { return slideSC; }
			set { slideSC = value; }
		}

		#endregion
	}
}
