/*
 * Chooses steering by tilting or by HUD; TILTING is zero and the default.
 */
namespace Fenrivel.Setting
{
    public enum EInputType
    {
        TILTING,
        HUD
    }
}
