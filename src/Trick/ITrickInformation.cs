/*
 * Declares trick IDs and trick ranks. It also declares an interface that returns the next
 * available tricks through an out list and tells whether a trick can be played.
 */
using System.Collections.Generic;

using UnityEngine;


namespace Fenrivel.Trick
{
    /// <summary>
    /// NONE is zero, so each TRICKn has value n: TRICK1 is 1 and TRICK30 is 30.
    /// </summary>
    public enum ETrick
    {
        NONE,

        TRICK1,
        TRICK2,
        TRICK3,
        TRICK4,
        TRICK5,
        TRICK6,
        TRICK7,
        TRICK8,
        TRICK9,
        TRICK10,

        TRICK11,
        TRICK12,
        TRICK13,
        TRICK14,
        TRICK15,
        TRICK16,
        TRICK17,
        TRICK18,
        TRICK19,
        TRICK20,

        TRICK21,
        TRICK22,
        TRICK23,
        TRICK24,
        TRICK25,
        TRICK26,
        TRICK27,
        TRICK28,
        TRICK29,
        TRICK30
    }

    public enum ETrickRank
    {
        FREE,
        BASIC,
        ADVANCE
    }

    public interface ITrickInformation
    {
        void GetNextAvailableTrick(out List<ETrick> availableTrick);
        bool CanPlayTrick(ETrick trickType);
    }
}
