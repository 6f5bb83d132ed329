using Fenrivel.GameLocalization;
using Fenrivel.HUD;
using UnityEngine;
/// <summary>
/// Shows an upgrade's icon and level on a button. The icon comes from the info asset's sprite list.
/// </summary>
public class UpgradeButton : MonoBehaviour
{
    public enum EUpgradeType
    {
        EUT_SCORE = 0,
        EUT_TIME,
        EUR_ENERGY,
    }

    [SerializeField]
    private UILabel _levelLabel;
    [SerializeField]
    private UISprite _itemSprite;

    private void Start()
    {
    }

    /// <summary>
    /// Uses sprite index level - 1, clamped to the last sprite. With 3 sprites, level 5 shows index
    /// 2. Unlike the info panel, the label shows the current level, not level + 1.
    /// </summary>
    public void SetUpgradeAndBroosterInfo(UpgradeAndBroostInfo info, int level)
    {
        int textIndex = level - 1;

        if (textIndex >= info.m_iconSpriteNames.Length)
        {
            textIndex = info.m_iconSpriteNames.Length - 1;
        }

        _itemSprite.spriteName = info.m_iconSpriteNames[textIndex];

        _levelLabel.text = string.Format(GameLocalizationManager.GetTranslateText("LvlNo"), level);
    }
}
