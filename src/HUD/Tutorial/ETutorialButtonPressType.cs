/*
 * Tells which tutorial button was pressed, jump or duck; JUMP is zero and the default.
 */
using UnityEngine;
using Fenrivel.Level;

using Fenrivel.Events;
using Fenrivel.Events.Trigger;

using Fenrivel.IGP.IAP;
namespace Fenrivel.HUD.Tutorial
{
    public enum ETutorialButtonPressType
    {
        JUMP,
        DUCK
    }
}
