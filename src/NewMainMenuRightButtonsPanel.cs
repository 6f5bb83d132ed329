/*
 * Switches the right-hand main menu buttons between bike mode, which shows the shop and garage
 * buttons, and human mode, which shows the outfitter and closet buttons. Each of the four
 * references is null-checked, so any of them may be left unassigned.
 */
using UnityEngine;

public class NewMainMenuRightButtonsPanel : MonoBehaviour
{
    [SerializeField]
    private UIImageButton _bikeShopButton;
    [SerializeField]
    private UIImageButton _garageButton;
    [SerializeField]
    private UIImageButton _outfitterButton;
    [SerializeField]
    private UIImageButton _closetButton;

    /// <summary>
    /// Shows the bike shop and garage buttons and hides the outfitter and closet ones.
    /// </summary>
    public void SetButtonsForBike()
    {
        if(_bikeShopButton != null)
        {
            _bikeShopButton.gameObject.SetActive(true);
        }

        if(_garageButton != null)
        {
            _garageButton.gameObject.SetActive(true);
        }

        if (_outfitterButton != null)
        {
            _outfitterButton.gameObject.SetActive(false);
        }

        if (_closetButton != null)
        {
            _closetButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The mirror of SetButtonsForBike: hides the bike buttons and shows the outfitter and closet
    /// ones.
    /// </summary>
    public void SetButtonsForHuman()
    {
        if (_bikeShopButton != null)
        {
            _bikeShopButton.gameObject.SetActive(false);
        }

        if (_garageButton != null)
        {
            _garageButton.gameObject.SetActive(false);
        }

        if (_outfitterButton != null)
        {
            _outfitterButton.gameObject.SetActive(true);
        }

        if (_closetButton != null)
        {
            _closetButton.gameObject.SetActive(true);
        }
    }
}
