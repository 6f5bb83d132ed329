/*
 * Contract for the main menu: switch the screen state, react to a lack of coins or diamonds, show
 * a popup from a string key and expose the PopupManager.
 */
namespace Fenrivel.HUD.NewMainMenuHUD
{
	public interface INewMainMenu
    {
        void ChangeState(ENewMainMenuState state);

        void OnNotEnoughCoins();
        void OnNotEnoughDiamonds();

        void ShowPopupMessage(string stringKey);

        PopupManager GetPopupManager();

	}
}
