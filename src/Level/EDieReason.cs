/*
 * Lists reasons for dying; OTHER is zero, so an unset reason reads as other.
 */
namespace Fenrivel.Level
{
    public enum EDieReason
    {
        OTHER,
        FALL_GAP,
        JUMP,
        DUCK,
        SIDE,
        TURN,
        TURN_JUNCTION,
        MINI_TURN,
        HILLDOWN_TURN,
        AVOID_DROP_ROCK,
        DYNAMIC,
        JUMP_BRIDGE
    }
}
