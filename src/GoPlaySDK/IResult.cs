/*
 * Describes an outcome as a settable success flag, a message and an Error code.
 */
using UnityEngine;

namespace GoPlaySDK
{
    public interface IResult
    {
        bool Succeeded { get; set; }
        string Message { get; set; }
        Error ErrorCode { get; set; }
    }
}
