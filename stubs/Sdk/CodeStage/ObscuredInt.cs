// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredInt (not the real toolkit): holds a plain int, no obfuscation.
using System;
using Newtonsoft.Json;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	/// <summary>
	/// An int that converts implicitly to and from int; arithmetic, == and comparisons go through int.
	/// Written to JSON as the plain number.
	/// </summary>
	[Serializable]
	[JsonConverter(typeof(ObscuredJsonConverter))]
	public struct ObscuredInt : IEquatable<ObscuredInt>, IComparable<ObscuredInt>, IComparable, IFormattable
	{
		private int _value;

		private ObscuredInt(int value)
		{
			_value = value;
		}

		public static implicit operator ObscuredInt(int value)
		{
			return new ObscuredInt(value);
		}

		public static implicit operator int(ObscuredInt value)
		{
			return value._value;
		}

		public bool Equals(ObscuredInt other)
		{
			return _value == other._value;
		}

		public override bool Equals(object obj)
		{
			if (obj is ObscuredInt)
			{
				return Equals((ObscuredInt)obj);
			}
			if (obj is int)
			{
				return _value == (int)obj;
			}
			return false;
		}

		public override int GetHashCode()
		{
			return _value.GetHashCode();
		}

		public int CompareTo(ObscuredInt other)
		{
			return _value.CompareTo(other._value);
		}

		public int CompareTo(object obj)
		{
			if (obj == null)
			{
				return 1;
			}
			if (obj is ObscuredInt)
			{
				return CompareTo((ObscuredInt)obj);
			}
			if (obj is int)
			{
				return _value.CompareTo((int)obj);
			}
			throw new ArgumentException("Object must be an ObscuredInt or an int.");
		}

		public override string ToString()
		{
			return _value.ToString();
		}

		public string ToString(string format, IFormatProvider provider)
		{
			return _value.ToString(format, provider);
		}
	}
}
