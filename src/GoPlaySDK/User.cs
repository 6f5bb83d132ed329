/*
 * Declares Gender and Vip, whose Description attributes hold lowercase text forms; these are read
 * through reflection, while ToString gives the member name.
 */
using System.ComponentModel;

namespace GoPlaySDK
{
    public enum Gender
    {
        [Description("male")]
        Male,
        [Description("female")]
        Female,
        [Description("other")]
        Other
    }

    public enum Vip
    {
        /// <summary>
        /// Null is an actual member with its own text form, not an absent value.
        /// </summary>
        [Description("null")]
        Null,
        [Description("standard")]
        Standard,
        [Description("gold")]
        Gold
    }
}
