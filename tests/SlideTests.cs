/*
 * Checks that a slide's file name, without its folder, becomes the text of a script command made
 * from the slide, and that setting Time raises PropertyChanged for "Time".
 */
using System;
using System.IO;
using PresentationPlugin;
using Xunit;

public class SlideTests
{
	[Fact]
	public void SlideFromMediaFileCarriesFileNameIntoItsCommand()
	{
		// FileInfo.Name drops the "media" folder, leaving "slide 001.png".
		Slide slide = new Slide(new FileInfo(Path.Combine("media", "slide 001.png"))) { Type = SlideTypes.Slide, Time = TimeSpan.FromSeconds(80) };
		ScriptCommandWrapper command = new ScriptCommandWrapper(slide.Time, slide.Type.ToString(), slide.MediaShortName);

		Assert.Equal("slide 001.png", slide.MediaShortName);
		Assert.Equal("slide 001.png", command.ScriptCommand.Command);
		// SlideTypes.Slide.ToString() gives "Slide".
		Assert.Equal("Slide", command.ScriptCommand.Type);
	}

	[Fact]
	public void NewTimeNotifiesTheSlidesList()
	{
		Slide slide = new Slide(new FileInfo("demo.wmv"));
		string changed = null;
		slide.PropertyChanged += (sender, e) => changed = e.PropertyName;

		slide.Time = TimeSpan.FromSeconds(25);

		Assert.Equal("Time", changed);
	}
}
