/*
 * Names the app's five states, from the splash to game over.
 */
namespace MelvaTia.JuicyBlocks
{
	public enum AppStates
	{
		Splash,
		LevelPackSelect,
		LevelSelect,
		InGame,
		GameOver,
	}
}
