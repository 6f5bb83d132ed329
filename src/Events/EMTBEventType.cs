/*
 * Names the events passed through the IEventClient.EventRecieved overloads. They cover pickups,
 * steering, crashes, game flow, tutorial HUD steps, tricks, checkpoints, boosters, junctions,
 * environment changes, power-up effects, countdown beeps and input taps.
 */
namespace Fenrivel.Events
{
    /// <summary>
    /// No member is given a value, so each takes its position counted from zero: COIN_COLLECTED is
    /// 0, JUMP is 5, and CLOSE_AD_EVENT is the highest. Inserting a member anywhere shifts the
    /// number of every member after it, which changes any value stored or compared as an int.
    /// </summary>
    public enum EMTBEventType
    {
        COIN_COLLECTED,
        COIN_COLLECTED_ANIM_FIN,
        WRENCH_COLLECTED,
        SCORE_COLLECTED,
        SCORE_COLLECTED_ANIM_FIN,
        JUMP,
        TURN_LEFT,
        TURN_RIGHT,
        TURN_NONE,
        PLAYER_HURT,
        BIKE_DEAD,
        BIKE_REVIVED,
        BIKE_LAND,
        BIKE_TURNING_EVENT_SUCCESS,
        REQUEST_INPUT_TURN_LEFT,
        REQUEST_INPUT_TURN_RIGHT,

        GAME_RESET,
        GAME_PAUSE,
        GAME_RESUME_FROM_PAUSE,
        GAME_CONTINUE_TIMEOUT,
        GAME_QUIT_REQUEST,
        TUTORIAL_PAUSE,
        TUTORIAL_RESUME,

        TUTORIAL_PHONE_HUD_INPUT_SHOW_ALL,
        TUTORIAL_PHONE_HUD_INPUT_HIDE_ALL,
        TUTORIAL_PHONE_HUD_INPUT_SHOW_THUMB,
        TUTORIAL_PHONE_HUD_INPUT_SHOW_JUMP,
        TUTORIAL_PHONE_HUD_INPUT_SHOW_DUCK,

        AFTER_PUBLISH_SCORE,

        REQUEST_INPUT_TRICK_START,
        BEGIN_TRICK_EVENT,
        SHOW_TRICK_TUTORIAL,
        /// <summary>
        /// JUMP_EVENT is a separate member from JUMP, with its own number, so a switch or
        /// comparison on one does not match the other.
        /// </summary>
        JUMP_EVENT,
        TICK_ANIM_FINISHED,

        CHECK_POINT_START,
        CHECK_POINT_END,
        RETRY_AT_CHECK_POINT,

        BROOSTER_FAST_START_ACTIVATE,
        BROOSTER_SECOND_CHANCE_ACTIVATE,

        END_TRICK_EVENT,

        ENTER_TRICK_AREA,

        TRICK_EVENT_FAILED,
        TRICK_EVENT_TRY_TO_END,
        TRICK_INPUT_ACTIVATED,
        TRICK_INPUT_TARGET_HIT,
        TRICK_EVENT_SUCCESS,
        TRICK_BONUS_REQUEST,
        TRICK_BONUS_SHOW_TEXT,
        TRICK_INPUT_SUCESS,
        PLAY_TRICK,
        END_REQUEST_INPUT,

        NEW_DIFFICULTY_LEVEL,

        JUNCTION_SELECT_LEFT,
        JUNCTION_SELECT_RIGHT,
        JUNCTION_SELECT_FAILED,

        NEW_ENVIRONMENT,
        TURTORIAL_SUCCESSFUL,

        ELEPHANT_START_SPAWN,
        ELEPHANT_STOP_SPAWN,

        MENU_BACK_TO_MAINMENU_REQUEST,

        GENERATE_ITEMS_ON_SMASHED,

        CAMERA_LIGHT_SHAKE_REQUEST,
        CAMERA_HEAVY_SHAKE_REQUEST,

        ENTERING_CAVE,
        LEAVING_CAVE,
        LEAVING_CLOSED_AREA,
        ENTERING_CASTLE_INDOOR,

        MAGNET_EFFECT_ON,
        MAGNET_EFFECT_OFF,
        INVINCIBLE_EFFECT_ON,
        INVINCIBLE_EFFECT_OFF,

        ENERGY_REGEN_EFFECT,

        PLAY_COUNT_DOWN_BEEP,

        INPUT_TAP,

        CLOSE_AD_EVENT
    }

}
