/*
 * Holds the identifier passed when scheduling the forced-update local notification.
 */
using UnityEngine;

namespace Core {
	public class Macros : MonoBehaviour {
		public const int FORCED_UPDATE_LOCAL_NOTIFICATION_ID = 1000;
	}
}
