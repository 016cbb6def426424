/*
 * The plug-in the encoder host loads. The host hands it the publishing host, shows the panel that
 * CreateUserInterface makes and reads DataModal as the template parameters, where Save stores the
 * outline that GenerateTocXml writes.
 */
using System.Linq;
using System.Xml.Linq;
using Microsoft.Expression.Encoder.Plugins.Templates;

namespace PresentationPlugin
{
	public class PresentationPlugin : TemplatePlugin
	{
		#region fields

		private UserInterface ui;
		private PresentationTemplateParameters dataModal;

		#endregion

		#region properties

		/// <summary>
		/// One set of template parameters, made on the first read.
		/// </summary>
		public override TemplateParameterProperties DataModal
		{
			get
			{
				if (dataModal == null)
				{
					dataModal = new PresentationTemplateParameters();
				}
				return dataModal;
			}
		}

		#endregion

		public override object CreateUserInterface()
		{
			ui = new UserInterface(PublishingHost, this);
			return ui;
		}

		/// <summary>
		/// Writes the outline in the shape LoadTOC reads: sections/section with title and
		/// startTime, a slides/slide list with source and startTime, and a subsections list of
		/// section elements. Times are written as TimeSpan text, such as 00:01:30, which
		/// TimeSpan.Parse reads back.
		/// </summary>
		public string GenerateTocXml()
		{
			XElement sections = new XElement("sections", ui.TopLvlTOCItems.Select(SectionToXml));
			return sections.ToString();
		}

		private XElement SectionToXml(Section section)
		{
			XElement element = new XElement("section",
				new XAttribute("title", section.Name),
				new XAttribute("startTime", section.Time.ToString()));
			if (section.HasSlides)
			{
				element.Add(new XElement("slides", section.Slides.Select(slide => new XElement("slide",
					new XAttribute("source", slide.MediaShortName),
					new XAttribute("startTime", slide.Time.ToString())))));
			}
			if (section.HasSubSections)
			{
				element.Add(new XElement("subsections", section.SubSections.Select(SectionToXml)));
			}
			return element;
		}
	}

	/// <summary>
	/// The plug-in's template parameters: the saved outline, as Base64 of its ASCII TOC XML.
	/// </summary>
	public class PresentationTemplateParameters : TemplateParameterProperties
	{
		private string tableOfContents;

		public string TableOfContents
		{
			get { return tableOfContents; }
			set { tableOfContents = value; }
		}
	}
}
