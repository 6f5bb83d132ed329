/*
 * Gathers the scene names as string constants, each value spelled the same as its identifier, so
 * scene loads and scene-name comparisons share one spelling.
 */
namespace Fenrivel.Scene
{
	/// <summary>
	/// Names of the game's scenes, as loaded by Application.LoadLevel.
	/// </summary>
	public static class SceneCollection
	{
		public const string ChoosingLanguageScene = "ChoosingLanguageScene";
		public const string SplashScene = "SplashScene";
		public const string TitleScene = "TitleScene";
		public const string ChoosingControlScene = "ChoosingControlScene";
		public const string NewMainMenuScene = "NewMainMenuScene";
		public const string GameScene = "GameScene";
		/// <summary>
		/// Unlike most entries here, this value has no Scene suffix; it has to match the scene's
		/// actual name, not the naming pattern.
		/// </summary>
		public const string NewScoreSummary = "NewScoreSummary";
		public const string NewRankScene = "NewRankScene";
		public const string CustomizationScene = "CustomizationScene";
		public const string ShopScene = "ShopScene";
		public const string SlotScene = "SlotScene";
		public const string IAPScene = "IAPScene";
	}
}
