// Stand-in for the Unity engine's Boo and UnityScript libraries, used to run the game outside Unity.
namespace Boo.Lang.Runtime {
	public static class RuntimeServices {
		public static string op_Addition(object a, object b) => "" + a + b;
	}
}

namespace UnityScript.Lang {
	static class Marker { }
}
