/*
 * An input source receives its PlayerInputManager through Initialize.
 */
namespace Fenrivel.PlayerInput
{
    public interface IPlayerInput
    {
        void Initialize(PlayerInputManager inputManager);
    }
}
