// Stand-in for the Unity engine's platform enums (not the real engine).
namespace UnityEngine
{
	public enum RuntimePlatform
	{
		WindowsPlayer = 2,
		OSXWebPlayer = 3,
		WindowsWebPlayer = 5,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		WP8Player = 21
	}
}
