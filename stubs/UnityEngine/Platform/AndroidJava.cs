// Stand-in for the Unity engine's Java bridge (not the real engine): no Java here; calls answer through Engine.AndroidJavaHandler or return defaults.
using System;
using UnityEngine.Host;

namespace UnityEngine
{
	/// <summary>
	/// A Java object handle. Every call goes to Engine.AndroidJavaHandler when the host set one;
	/// otherwise it returns default(T), except that a Java-object result is a new placeholder
	/// handle so chained calls do not fail.
	/// </summary>
	public class AndroidJavaObject : IDisposable
	{
		internal readonly string m_ClassName;

		public AndroidJavaObject(string className, params object[] args)
		{
			m_ClassName = className;
			Engine.CallJava(className, "<init>", args, typeof(void));
		}

		internal AndroidJavaObject(string className, bool noInit)
		{
			m_ClassName = className;
		}

		internal static T Answer<T>(string className, string member, object[] args)
		{
			object r = Engine.CallJava(className, member, args, typeof(T));
			if (r is T t)
			{
				return t;
			}
			if (r != null)
			{
				try
				{
					return (T)Convert.ChangeType(r, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
				}
				catch (Exception)
				{
				}
			}
			if (typeof(T) == typeof(AndroidJavaObject))
			{
				return (T)(object)new AndroidJavaObject(className + "." + member, true);
			}
			if (typeof(T) == typeof(AndroidJavaClass))
			{
				return (T)(object)new AndroidJavaClass(className + "." + member, true);
			}
			return default(T);
		}

		public T Call<T>(string methodName, params object[] args)
		{
			return Answer<T>(m_ClassName, methodName, args);
		}

		public void CallStatic(string methodName, params object[] args)
		{
			Engine.CallJava(m_ClassName, methodName, args, typeof(void));
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			return Answer<T>(m_ClassName, methodName, args);
		}

		public T GetStatic<T>(string fieldName)
		{
			return Answer<T>(m_ClassName, fieldName, new object[0]);
		}

		public void Dispose()
		{
		}
	}

	/// <summary>A Java class handle, for static calls.</summary>
	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className, true)
		{
		}

		internal AndroidJavaClass(string className, bool noInit) : base(className, true)
		{
		}
	}
}
