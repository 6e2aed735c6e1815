// Stand-in for the UTNotifications plug-in (local notifications): keeps one pending notification an
// id (a new schedule replaces it) and prints it. The device's tap on a notification is the call
// Click(id), for the host and tests, which raises OnNotificationClicked.
using System;
using System.Collections.Generic;

namespace UTNotifications
{
	public class ReceivedNotification
	{
		public int id;
	}

	public class Manager
	{
		public delegate void OnNotificationClickedHandler(ReceivedNotification notification);

		private static Manager instance;

		// The pending notifications live on the device, beyond the game's process.
		private static Dictionary<int, DateTime> triggers = new Dictionary<int, DateTime>();

		public event OnNotificationClickedHandler OnNotificationClicked;

		public static Manager Instance
		{
			get
			{
				if (instance == null)
					instance = new Manager();
				return instance;
			}
		}

		// When each pending notification will show, by id.
		public IDictionary<int, DateTime> Scheduled
		{
			get { return triggers; }
		}

		public bool Initialize()
		{
			return true;
		}

		public void HideAllNotifications()
		{
		}

		public void ScheduleNotification(int triggerInSeconds, string title, string text, int id)
		{
			ScheduleNotification(DateTime.UtcNow.AddSeconds(triggerInSeconds), title, text, id);
		}

		public void ScheduleNotification(DateTime triggerDateTime, string title, string text, int id)
		{
			triggers[id] = triggerDateTime;
			Console.WriteLine("Notification " + id + " at " + triggerDateTime.ToString("u") + ": " + title + " - " + text);
		}

		public void CancelAllNotifications()
		{
			triggers.Clear();
		}

		public void Click(int id)
		{
			triggers.Remove(id);
			if (OnNotificationClicked != null)
				OnNotificationClicked(new ReceivedNotification { id = id });
		}

		internal static void ProcessEnded()
		{
			instance = null;
		}
	}
}
