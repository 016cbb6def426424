/*
 * The Insert Slide window. It lists the panel's available slides; Import PowerPoint exports a
 * deck's slides into the media folder, which the panel then rescans, and Insert hands the picked
 * slides to the selected chapter. Closing it turns the panel's Insert Slide button back on.
 */
using System.Linq;
using System.Windows;

namespace PresentationPlugin
{
	public partial class Slides : Window
	{
		private UserInterface ui;

		public Slides(UserInterface ui)
		{
			this.ui = ui;
			InitializeComponent();
			lbSlides.ItemsSource = ui.AvailableSlides;
			btnPowerPointImport.Click += ui.btnPowerPointImport_Click;
			Closed += (sender, e) => ui.enableInsert();
		}

		private void btnInsert_Click(object sender, RoutedEventArgs e)
		{
			ui.AddSlideToCurrent(lbSlides.SelectedItems.Cast<Slide>());
		}
	}
}
