// Stand-in for the Facebook SDK's Utilities helper (not the real service).
using System.Collections.Generic;

namespace Facebook.Unity
{
	public static class Utilities
	{
		/// <summary>
		/// True and the value when the key is there and holds a T; otherwise false and default(T).
		/// Callable as Utilities.TryGetValue(dict, key, out v) or dict.TryGetValue&lt;T&gt;(key, out v).
		/// </summary>
		public static bool TryGetValue<T>(this IDictionary<string, object> dictionary, string key, out T value)
		{
			object found;
			if (dictionary != null && key != null && dictionary.TryGetValue(key, out found) && found is T)
			{
				value = (T)found;
				return true;
			}
			value = default(T);
			return false;
		}
	}
}
