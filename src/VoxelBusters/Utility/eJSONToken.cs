/*
 * Lists JSON token kinds: braces, brackets, colon, comma, string, number, whitespace, true, false,
 * null, and NONE as the last member.
 */
using UnityEngine;

namespace VoxelBusters.Utility
{
	public enum eJSONToken
	{
		CURLY_OPEN,
		CURLY_CLOSE,
		SQUARED_OPEN,
		SQUARED_CLOSE,
		COLON,
		COMMA,
		STRING,
		NUMBER,
		WHITE_SPACE,
		TRUE,
		FALSE,
		NULL,
		NONE
	}
}
