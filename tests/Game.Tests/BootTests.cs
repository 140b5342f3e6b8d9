/*
 * Boots a fresh game and checks that it lands on the opening screen, index 0, with the open
 * sequence playing, the first-run flag already cleared, the privacy popup up and nothing thrown.
 */
using UnityEngine;
using Xunit;

public class BootTests : GameTest
{
	[Fact]
	public void KickStartBootsToTheOpeningScreenWithTheMovieOpen()
	{
		Boot();

		Assert.Equal(0, Screens.currentScreen);
		Assert.Equal("open", Screens.mOpeningMovie.currentSequence.name);
		Assert.True(GameObject.Find("OpeningScreen").activeSelf);
		Assert.False(Game.playerData.general.isFirstTime);
		Assert.True(Game.popupsManager.PrivacyPolicyPopupOpen);
		Assert.Empty(EngineHost.Exceptions);
	}
}
