/*
 * Declares the outfit buy-button states (three ways to pay, then owned, worn and upgrade) and an
 * interface giving the current model's type and category.
 */
using Fenrivel.Customization;
using UnityEngine;

namespace Fenrivel.HUD.NewMainMenuHUD.Outfitter
{
    public enum EOutfitBuyButtonType
    {
        BUY_BY_COIN,
        BUY_BY_DIAMOND,
        BUY_WITH_REAL_MONEY,

        OWNED,
        WEAR,
        UPGRADE
    }

    public interface IModelInfo
    {
        EModelType m_currentModelType { get; }
        EModelCategory m_currentModelCategory { get; }
    }
}
