/*
 * Decides whether the installed build must be upgraded, and can schedule an upgrade notification.
 * It compares update details saved in player prefs with the hard-coded BuildInfo values.
 * SetForceUpdate stores the values that ShouldUpdateBeForced and GetVersionString later read.
 */
using System;
using System.Text;
using UnityEngine;

namespace Core {
	public class ForceUpdate : Singleton<ForceUpdate> 
	{
		public bool ShouldUpdateBeForced() 
		{
			var version = PlayerPrefs.GetFloat("ForceUpdate.Version");
			var build = PlayerPrefs.GetInt("ForceUpdate.Build");

			// Version and build are checked separately, so a higher stored build can force an
			// update even when the stored version is lower. E.g. stored 1.4 build 360 against
			// installed 1.5 build 350 returns the force flag.
			if (version > BuildInfo.Instance.GetVersion())
				return PlayerPrefs.GetInt("ForceUpdate.ForceUpdate") == 1 ? true : false;

			if (build > BuildInfo.Instance.GetBuildNumber())
				return PlayerPrefs.GetInt("ForceUpdate.ForceUpdate") == 1 ? true : false;

			return false;
		}

		public string GetVersionString() 
		{
			var version = PlayerPrefs.GetFloat("ForceUpdate.Version");
			var build = PlayerPrefs.GetInt("ForceUpdate.Build");

			return new StringBuilder(version.ToString()).Append(" (").Append(build.ToString()).Append(")").ToString();
		}

		public void SetUpdateNotification() 
		{
			// The notification is scheduled for the current UTC time, and only when the stored
			// flag is 1.
			if (PlayerPrefs.GetInt("ForceUpdate.SetLocalNotification") == 1) {
				UTNotifications.Manager.Instance.ScheduleNotification(DateTime.UtcNow, "Upgrade", "Rash Riders! New Version Available", 
					Macros.FORCED_UPDATE_LOCAL_NOTIFICATION_ID);
			}
		}

		public void SetForceUpdate(bool force, bool setLocalNotification, float version, int build)
		{
			PlayerPrefs.SetInt("ForceUpdate.ForceUpdate", force ? 1 : 0);
			PlayerPrefs.SetInt("ForceUpdate.SetLocalNotification", setLocalNotification ? 1 : 0);
			PlayerPrefs.SetFloat("ForceUpdate.Version", version);
			PlayerPrefs.SetInt("ForceUpdate.Build", build);
			
			PlayerPrefs.Save();

			// This reads the flag written just above, so it must run after those sets.
			SetUpdateNotification();
		}
	}
}
