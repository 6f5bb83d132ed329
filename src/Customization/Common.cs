/*
 * Defines the customizable body and bike parts as bit flags, model categories, types and genders,
 * and a mask of color channels.
 */
using UnityEngine;

using Fenrivel.ContentLock;

namespace Fenrivel.Customization
{
	/// <summary>
	/// Each part has its own bit, so a set of parts such as HEAD | HELMET is 1 | 2 = 3 and any mix
	/// fits in one value.
	/// </summary>
	[System.Flags]
	public enum EPart
	{
		NONE		   = 0,
		HEAD		   = ( 1 << 0 ),
		HELMET		   = ( 1 << 1 ),
		SHOES		   = ( 1 << 2 ),
		PANT		   = ( 1 << 3 ),
		SHIRT		   = ( 1 << 4 ),
		GLOVES		   = ( 1 << 5 ),
		BIKE_FRAME	   = ( 1 << 6 ),
		BIKE_WHEELS	   = ( 1 << 7 ),
	}

	public enum EModelCategory
	{
		NONE,
		HUMANOID,
		BIKE,
	}

	public enum EModelType
	{
		NONE=-1,
		MALE,
		FEMALE,
		BIKE,
	}

	/// <summary>
	/// Gender values copy the model type values, so casting MALE or FEMALE between the two enums
	/// keeps the meaning.
	/// </summary>
	public enum EModelGender
	{
		MALE = EModelType.MALE,
		FEMALE = EModelType.FEMALE,
	}

	/// <summary>
	/// Channels combine like the part flags, so RED | BLUE is 1 | 4 = 5.
	/// </summary>
	[System.Flags]
	public enum EColorMask
	{
		NONE  = 0,
		RED   = 1<<0,
		GREEN = 1<<1,
		BLUE  = 1<<2
	}
}
