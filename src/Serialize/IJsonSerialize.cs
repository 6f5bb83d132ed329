/*
 * Writes an object's state into a caller-supplied JSON dictionary and reads it back from one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Fenrivel.Serialize
{
    public interface IJsonSerialize
    {
        void Serialize(Dictionary<string, object> jsonDictionary);

        void Deserialize(Dictionary<string,object> jsonDictionary);
    }
}
