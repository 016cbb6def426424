/*
 * Stand-in for PowerPoint's interop (Microsoft.Office.Interop.PowerPoint and Microsoft.Office.Core),
 * a host program that is not rebuilt here. It cannot read a real deck: Open counts one slide per
 * non-empty line of the chosen file, and Export writes a blank PNG of the asked size.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Microsoft.Office.Core;

namespace Microsoft.Office.Core
{
	public enum MsoTriState
	{
		msoFalse = 0,
		msoTrue = -1
	}
}

namespace Microsoft.Office.Interop.PowerPoint
{
	public class ApplicationClass
	{
		public Presentations Presentations { get; } = new Presentations();
	}

	public class Presentations
	{
		public Presentation Open(string fileName, MsoTriState readOnly, MsoTriState untitled, MsoTriState withWindow)
		{
			int count = File.ReadAllLines(fileName).Count(line => line.Trim().Length > 0);
			return new Presentation(count);
		}
	}

	public class Presentation
	{
		public Presentation(int slideCount)
		{
			Slides = new Slides(slideCount);
		}

		public Slides Slides { get; }
	}

	/// <summary>
	/// The deck's slides, numbered from 1.
	/// </summary>
	public class Slides
	{
		private readonly List<Slide> slides = new List<Slide>();

		public Slides(int count)
		{
			for (int i = 0; i < count; i++)
			{
				slides.Add(new Slide());
			}
		}

		public int Count
		{
			get { return slides.Count; }
		}

		public Slide this[int index]
		{
			get { return slides[index - 1]; }
		}
	}

	public class Slide
	{
		public void Export(string fileName, string filterName, int scaleWidth, int scaleHeight)
		{
			using (Bitmap image = new Bitmap(scaleWidth, scaleHeight))
			{
				image.Save(fileName, ImageFormat.Png);
			}
		}
	}
}
