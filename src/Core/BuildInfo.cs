/*
 * Returns fixed build metadata from a singleton: float version, build number, display string,
 * texture format and build type.
 */
using Core;

namespace Core {
	public class BuildInfo : Singleton<BuildInfo> 
	{
		BuildInfo() {}
		public float GetVersion() { return 1.5f; }
		public int GetBuildNumber() { return 350; }
		public string GetVersionString() { return "1.5 (350)"; }
		public string GetTextureFormat() { return "ETC2"; }
		public string GetBuildType() { return "Release"; }
	}
}
