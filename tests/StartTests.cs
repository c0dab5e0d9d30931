/*
 * Starting the program alone, with no lines done, must leave the overlays and bearing controls
 * hidden, set autoNextTimer to 1 and write the campaign line.
 */
using System.IO;
using UnityEngine;
using Xunit;

// The program starts, UIFunctions.Start sets the start scene and the main menu shows
[Collection("scene")]
public class StartTests
{
	[Fact]
	public void StartShowsTheMainMenu() {
		Host host = Play.Start();
		UIFunctions ui = host.scene.Get<UIFunctions>();
		Assert.False(ui.levelLoadMessage.activeSelf);
		Assert.False(ui.pacificmap.activeSelf);
		Assert.False(ui.tapeBearingSlider.activeSelf);
		Assert.False(ui.zoomToggle.gameObject.activeSelf);
		Assert.All(ui.bearinglabels, label => Assert.False(label.activeSelf));
		Assert.Equal(1f, UIFunctions.autoNextTimer);
		// The text must already be in the output, because nothing but Play.Start has run.
		Assert.Contains("Campaign: Campaign", ((StringWriter)host.output).ToString());
		Assert.Empty(Engine.Errors);
	}
}
