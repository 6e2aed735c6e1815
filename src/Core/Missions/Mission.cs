using System;
using System.Collections.Generic;

namespace Core.Missions {
	/// <summary>
	/// Contains list of tasks for specific mission
	/// </summary>
	public class Mission {
		public int id;
		public List<Task> tasks = new List<Task>();
		public List<Reward> rewards = new List<Reward>();

		/// <summary>
		/// Null lists throw. The given lists are stored as passed, not copied.
		/// </summary>
		public Mission(int id, List<Task> tasks, List<Reward> rewards) {
			if (tasks == null) {
				throw new ArgumentNullException("tasks");
			}
			if (rewards == null) {
				throw new ArgumentNullException("rewards");
			}

			this.id = id;
			this.tasks = tasks;
			this.rewards = rewards;
		}

		public delegate void CompleteEvent(Mission mission);
		public event CompleteEvent OnComplete;

		public void Update(string taskType, long value) {
			foreach (var t in tasks) {
				// Every task whose Type equals taskType gets the value. This uses exact string
				// equality.
				if (t.Type.Equals(taskType)) {
					t.Update(value);
				}
			}
			
			// Saves after every update, but the save is skipped while the game reports itself
			// running.
			WriteToPlayerPrefs();
		}

		// Call to intially set the tasks datatype
		public void ResetTrackers() {
			foreach (var t in tasks) {
				t.ResetTracker();
			}
		}

		// Writes mission data to player prefs
		public void WriteToPlayerPrefs() {
			if (!GameStateManager.Instance.IsRunning) {
				foreach (var i in tasks) {
					i.WriteToPlayerPrefs();
				}
			}
		}

		// Loads mission data from player prefs
		public void LoadFromPlayerPrefs() {
			// Loading is skipped while the game is running, so tasks keep their in-memory state.
			if (!GameStateManager.Instance.IsRunning) {
				foreach (var i in tasks) {
					i.LoadFromPlayerPrefs();
				}
			}
		}
	}
}
