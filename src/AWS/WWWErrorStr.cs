/*
 * Holds an error message text to match against WWW errors.
 */
namespace Fenrivel.AWS {
	public class WWWErrorStr {
		public static readonly string m_couldNotConnect = "couldn't connect to host";
	}

}
