/*
 * Starts the plug-in as the encoder host does: a host with one clip, the plug-in given that host,
 * and its panel shown in a window.
 */
using System;
using System.Windows;
using Microsoft.Expression.Encoder;
using Microsoft.Expression.Encoder.Plugins;

static class Program
{
	[STAThread]
	static void Main()
	{
		MediaItem clip = new MediaItem { FileDuration = TimeSpan.FromMinutes(10), ActualOutputFileName = "presentation.wmv" };
		PresentationPlugin.PresentationPlugin plugin = new PresentationPlugin.PresentationPlugin();
		plugin.InitPublishingHost(new PluginHost(clip));
		new Application().Run(new Window { Title = "Presentation", Content = plugin.CreateUserInterface() });
	}
}
