using UnityEngine;
using Core;
using Parse;

namespace Core {
	public class Init : MonoBehaviour {
		protected void Awake() {
			// This is to instantiate the initial singletons
			var x = FrameRate.Instance;
			var y = IAPManager.Instance;
			var a = BuildInfo.Instance;
			var b = ForceUpdate.Instance;
		}
	}
}
