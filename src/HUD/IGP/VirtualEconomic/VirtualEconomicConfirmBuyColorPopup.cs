/*
 * A popup that shows the wrench and nut prices of a colour virtual good. Confirm asks the virtual
 * economic manager to buy the good and then hides the popup; cancel only hides it.
 */
using Fenrivel.Factory;
using Fenrivel.IGP.VirtualEconomic;

namespace Fenrivel.HUD.IGP.VirtualEconomic
{
    public class VirtualEconomicConfirmBuyColorPopup : Popup
    {
        public UILabel m_wrenchPrice;
        public UILabel m_nutPrice;

        public ButtonCallBack m_buttonConfirmCallBack;
        public ButtonCallBack m_buttonCancleCallBack;

        private VirtualGoodColor _virtualGoodColor;

        protected override void OnInitialize()
        {
            // Both handlers act only when isPress is false, that is, on release of the press.
            m_buttonConfirmCallBack.m_OnPress = OnConfirmPressed;
            m_buttonCancleCallBack.m_OnPress = OnCanclePressed;
        }

        public override void Setting(params object[] setting)
        {
            base.Setting();

            // The colour good is read from setting[1], so callers must pass at least two values
            // with a VirtualGoodColor at index 1.
            _virtualGoodColor = setting[1] as VirtualGoodColor;
            m_wrenchPrice.text = _virtualGoodColor.m_wrenchCoinPrice.ToString();
            m_nutPrice.text = _virtualGoodColor.m_nutCoinPrice.ToString();
        }

        private void OnConfirmPressed(bool isPress)
        {
            if (!isPress)
            {
                VirtualEconomicManager virtualEconomicManager = ApplicationFactory.GetVirtualEconomicManager();

                virtualEconomicManager.BuyVirtualGood(_virtualGoodColor.m_id, false);

                // Hide runs straight after the buy call returns, whatever that call did.
                Hide();
            }
        }

        private void OnCanclePressed(bool isPress)
        {
            if (!isPress)
            {
                Hide();
            }
        }
    }
}
