using System.IO;
using Fenrivel.Setting;
using Xunit;

namespace Fenrivel.Tests
{
	/// <summary>
	/// The game's settings files: what is saved in one session is what the next one loads.
	/// </summary>
	public class SettingsTests
	{
		[Fact]
		public void SavedSettingsAreLoadedBackFromTheFolder()
		{
			string folder = Path.Combine(Path.GetTempPath(), "fenrivel-settings-" + Path.GetRandomFileName());
			Directory.CreateDirectory(folder);

			GameSetting setting = new GameSetting(folder);
			Assert.True(setting.m_otherSetting.m_showFBLoginPanel);
			setting.m_audioSetting.m_muteMusic = true;
			setting.m_graphicsSetting.m_currentGraphicLevel = EGraphicLevel.LOW;
			setting.m_inputSetting.m_inputType = EInputType.HUD;
			setting.m_otherSetting.m_selectedLanguage = "Malay";
			setting.m_otherSetting.m_showFBLoginPanel = false;
			setting.SaveToLocalStorage();

			GameSetting loaded = new GameSetting(folder);
			Assert.True(loaded.m_audioSetting.m_muteMusic);
			Assert.Equal(EGraphicLevel.LOW, loaded.m_graphicsSetting.m_currentGraphicLevel);
			Assert.Equal(EInputType.HUD, loaded.m_inputSetting.m_inputType);
			Assert.Equal("Malay", loaded.m_otherSetting.m_selectedLanguage);
			Assert.False(loaded.m_otherSetting.m_showFBLoginPanel);

			// An input file left empty loads the default input.
			File.WriteAllText(loaded.m_inputSetting.m_filePath, "");
			Assert.Equal(EInputType.TILTING, new GameSetting(folder).m_inputSetting.m_inputType);
		}
	}
}
