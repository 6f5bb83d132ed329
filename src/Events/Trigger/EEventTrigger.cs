/*
 * Declares EEventTrigger, with trigger kinds from START to ENTER_TRICK_AREA, and ETutorialSteps,
 * whose INVALID member is zero and so is the default of an unset field.
 */
using UnityEngine;

namespace Fenrivel.Events.Trigger
{
    public enum EEventTrigger
    {
        START,
        MIDDLE,
        END,
		
		JUNCTION_LEFT,
		JUNCTION_RIGHT,
		
	    FAILED,
		
	    JUNCTION_LEFT_FF,
	    JUNCTIOn_RIGHT_FF,
	
		ENTER_TRICK_AREA

    };

    public enum ETutorialSteps
    {       
        INVALID,

        START_TEACH_TURNING,
        START_TEACH_JUMPING,
        START_TEACH_DUCKING     
    }

}
