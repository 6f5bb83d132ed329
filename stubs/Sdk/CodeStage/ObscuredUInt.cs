// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredUInt (not the real toolkit): holds a plain uint, no obfuscation.
using System;
using Newtonsoft.Json;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	/// <summary>
	/// A uint that converts implicitly to and from uint; arithmetic, == and comparisons go through uint.
	/// Written to JSON as the plain number.
	/// </summary>
	[Serializable]
	[JsonConverter(typeof(ObscuredJsonConverter))]
	public struct ObscuredUInt : IEquatable<ObscuredUInt>, IComparable<ObscuredUInt>, IComparable, IFormattable
	{
		private uint _value;

		private ObscuredUInt(uint value)
		{
			_value = value;
		}

		public static implicit operator ObscuredUInt(uint value)
		{
			return new ObscuredUInt(value);
		}

		public static implicit operator uint(ObscuredUInt value)
		{
			return value._value;
		}

		public bool Equals(ObscuredUInt other)
		{
			return _value == other._value;
		}

		public override bool Equals(object obj)
		{
			if (obj is ObscuredUInt)
			{
				return Equals((ObscuredUInt)obj);
			}
			if (obj is uint)
			{
				return _value == (uint)obj;
			}
			return false;
		}

		public override int GetHashCode()
		{
			return _value.GetHashCode();
		}

		public int CompareTo(ObscuredUInt other)
		{
			return _value.CompareTo(other._value);
		}

		public int CompareTo(object obj)
		{
			if (obj == null)
			{
				return 1;
			}
			if (obj is ObscuredUInt)
			{
				return CompareTo((ObscuredUInt)obj);
			}
			if (obj is uint)
			{
				return _value.CompareTo((uint)obj);
			}
			throw new ArgumentException("Object must be an ObscuredUInt or a uint.");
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
