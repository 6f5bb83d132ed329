// Stand-in for the GoPlay SDK's Singleton helper (not the real service).
namespace GoPlaySDK
{
	/// <summary>
	/// One shared instance of T, made on first use.
	/// </summary>
	public static class Singleton<T> where T : class, new()
	{
		private static T _instance;

		public static T Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new T();
				}
				return _instance;
			}
		}
	}
}
