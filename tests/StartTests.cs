/*
 * Starts the game from a fresh engine, checks the screen size and intro end are logged, then runs
 * 299 frames.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void StartRunsToTheTitleAndDrawsEachFrame()
	{
		Harness.Start();
		Assert.Contains("1024/768", Harness.log.ToString());
		Assert.Contains("AfterIntro End", Harness.log.ToString());
		Assert.Equal(299, Player.Run(299));
		// The title screen is expected either on top or second in the active screens.
		Assert.IsType<TitleScreen>(Harness.Top() is TitleScreen ? Harness.Top() : ScreenManager.getinstance().activeFactoryObjects[1]);
	}
}
