/*
 * Holds the highlighted state of one pattern target: setting m_active swaps its UISprite between
 * the "comboSelect" highlight and the plain "combo" sprite. TrickButtonPanel clears the state
 * while building a pattern and sets it on whichever target is next.
 */
using UnityEngine;

namespace Fenrivel.HUD.WhilePlayHUD
{
    public class TrickTarget : MonoBehaviour
    {
        private bool _active =false;
        
        public TrickButtonPanel m_trickButtonPanel {get; set;}
        /// <summary>
        /// The sprite swap runs on every set, even when the value is unchanged; a target without a
        /// UISprite only records the flag.
        /// </summary>
        public bool m_active
        {
            set
            {
                if(value)
                {
                    OnActivated();
                }
                else
                {
                    OnDeactivated();
                }
                _active = value;
            }
            get
            {
                return _active;
            }
        }
        
        private Plane mPlane;
        private UIPanel mPanel;
                    
        private void OnActivated()
        {
            UISprite uiSprite = gameObject.GetComponent(typeof(UISprite)) as UISprite;
            
            if(uiSprite != null)
            {
                uiSprite.spriteName = "comboSelect";
            }
        }

        private void OnDeactivated()
        {
            UISprite uiSprite = gameObject.GetComponent(typeof(UISprite)) as UISprite;
            
            if(uiSprite != null)
            {
                uiSprite.spriteName = "combo";
            }
        }
    }
}
