/*
 * Returns tips in rotation and stores the index in PlayerPrefs; with 3 tips and a stored 2, the
 * next index is (2+1)%3 = 0.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Core {
	public class TipsManagerBase : MonoBehaviour {
		protected List<string> tips = new List<string> ();
		protected string Get ()
		{
			int lastTip = PlayerPrefs.GetInt("lastTip");

			int nextTip = (lastTip + 1) % (tips.Count );
			PlayerPrefs.SetInt("lastTip",nextTip);
			return tips[nextTip];
		}
	}
}
