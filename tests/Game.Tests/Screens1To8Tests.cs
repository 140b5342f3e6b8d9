using UnityEngine;
using Xunit;

public class Screens1To8Tests : GameTest
{
	[Fact]
	public void Screen1GoesFromTheFlowerThroughTheRedLightToItsFinishOnItsSequencesEnds()
	{
		ContinueAt(2, screen => CanvasHolds(screen, "UIFlowerImage", "UIRedBallImage", "UIOutImage", "UIWomanImage"));
		GAF.Core.GAFBakedMovieClip man = GameObject.Find("man_desk").GetComponent<GAF.Core.GAFBakedMovieClip>();
		Assert.Equal("heroIdle1", man.currentSequence.name);

		Click("UIFlowerImage");
		Assert.Equal("heroRed", man.currentSequence.name);
		Click("UIRedBallImage");
		Assert.Equal("heroRed", man.currentSequence.name); // not clickable until the red light is up
		EngineHost.Run(1f);
		Assert.Equal("heroRedIdle", man.currentSequence.name);
		Click("UIRedBallImage", 1.1f);
		Assert.Equal("heroIdle2", man.currentSequence.name);

		Click("UIWomanImage", 1.1f);
		Assert.Equal(3, Game.playerData.general.lastScreenPlayed);
		Assert.Equal(3, SavedData().general.lastScreenPlayed);
		EngineHost.Run(2f);
		Assert.Equal(3, Screens.currentScreen);
		Assert.Empty(EngineHost.Exceptions);
	}
}
