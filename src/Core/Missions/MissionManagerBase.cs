/*
 * Tracks progress through an ordered list of missions and saves the current mission index and that
 * mission's state in PlayerPrefs. Subclasses fill the missions list and pass gameplay values
 * through UpdateMission. When a task completes, HandleOnTaskComplete checks whether every task of
 * the current mission is done and, if so, calls HandleOnMissionComplete, which queues rewards,
 * raises events and advances through LoadNextMission. Awake loads the saved index and subscribes
 * to game-state events, so progress is written on pause and scoreboard display and trackers reset
 * at game end. Queued rewards wait in accumulatedRewards until GrantAccumulatedRewards runs, which
 * also happens on application quit.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Core.Missions {
	public abstract class MissionManagerBase : MonoBehaviour {
		/// <summary>
		/// Event triggered when a task is completed
		/// </summary>
		public event TaskEvent OnTaskComplete;
		public event MissionEvent OnMissionComplete;
		public event MissionEvent OnNextMissionLoad;
		public event GenericEvent OnEndOfMissions;
		/// <summary>
		/// PlayerPrefs key for the current mission index, read in LoadFromPlayerPrefs and written
		/// in WriteToPlayerPrefs and OnGameFirstLaunch.
		/// </summary>
		private const string CURRENT_MISSION_ID = "MissionManager.CurrentMissionID";
		public delegate void GenericEvent ();
		public delegate void MissionEvent (Mission mission);
		public delegate void TaskEvent (Task task);
		public Mission LastMissionCompletedInLastRun {
			get {
				return lastMissionCompletedInLastRun;
			}
		}
		public List<Reward> AccumulatedRewards {
			get {
				return accumulatedRewards;
			}
			set {
				accumulatedRewards = value;
			}
		}
		/// <summary>
		/// Gets the currently active mission.
		/// </summary>
		/// <value>The current mission.</value>
		public Mission CurrentMission {
			get {
				// An index past the end, including any index on an empty list, returns null
				// instead of throwing.
				if (missions.Count > currentMissionID)
					return missions [currentMissionID];
				return null;
			}
		}
		/// <summary>
		/// Gets the next mission.
		/// </summary>
		/// <value>The next mission.</value>
		public Mission NextMission {
			get {
				// Null when the current mission is the last one: with 3 missions and
				// currentMissionID 2, the test 3 > 3 fails.
				if (missions.Count > currentMissionID + 1)
					return missions [currentMissionID + 1];
				return null;
			}
		}
		protected uint NR_TASKS_PER_MISSION;
		/// <summary>
		/// Changed only by LoadNextMission, LoadFromPlayerPrefs and OnGameFirstLaunch.
		/// </summary>
		protected int currentMissionID;
		protected List<string> taskTypes = new List<string> ();
		protected List<Mission> missions = new List<Mission> ();
		/// <summary>
		/// Set only when a mission finishes while the game is running, and cleared at each game
		/// start.
		/// </summary>
		protected Mission lastMissionCompletedInLastRun = null;
		protected List<Reward> accumulatedRewards = new List<Reward> ();
		protected void Awake ()
		{
			// LoadFromPlayerPrefs does nothing unless missions already has an entry at the saved
			// index, so the list must be filled before Awake runs.
			LoadFromPlayerPrefs();
			Core.Singleton<GameStateManager>.Instance.OnGamePause += HandleOnGamePause;
			Core.Singleton<GameStateManager>.Instance.OnScoreBoardDisplay +=  HandleOnScoreBoardDisplay;
			Core.Singleton<GameStateManager>.Instance.OnGameStart += HandleOnGameStart;
			Core.Singleton<GameStateManager>.Instance.OnGameEnd += HandleOnGameEnd;
		}

		private void HandleOnGameEnd ()
		{
			ResetTrackers ();
		}

		private void HandleOnGameStart ()
		{
			lastMissionCompletedInLastRun = null;
		}

		private void HandleOnScoreBoardDisplay ()
		{
			WriteToPlayerPrefs ();
		}

		private void HandleOnGamePause ()
		{
			WriteToPlayerPrefs ();
		}

		protected void HandleOnMissionComplete (Mission mission)
		{
			// Reads rewards from MissionManager.Instance.CurrentMission, not from the argument.
			// Because LoadNextMission runs only at the end, this is still the mission that just
			// finished. Mystery boxes go straight to MysteryBoxManager, and every other reward
			// waits for GrantAccumulatedRewards.
			foreach(Reward reward in MissionManager.Instance.CurrentMission.rewards)
			{
				if(reward.Description.Equals("MysteryBox"))
				{
					Core.Singleton<MysteryBoxManager>.Instance.AddAMysteryBox(Core.Singleton<MysteryBoxManager>.Instance.GetFreeGift());
				}
				else{
					accumulatedRewards.Add(reward);
				}
			}

			if (OnMissionComplete != null)
				OnMissionComplete (mission);
			if(Core.Singleton<GameStateManager>.Instance.IsRunning)
			{
				lastMissionCompletedInLastRun = mission;
			}
			// Advancing comes last, so OnMissionComplete listeners still see the finished mission
			// as CurrentMission.
			LoadNextMission ();
		}

		public void GrantAccumulatedRewards ()
		{
			// Each queued reward's Grant delegate runs once, and the list is then cleared so a
			// second call grants nothing again.
			foreach (Reward reward in accumulatedRewards)
				reward.Grant ();
			accumulatedRewards.Clear ();
		}

		protected void HandleOnTaskComplete (Task task)
		{
			if (OnTaskComplete != null)
				OnTaskComplete (task);
			// Any incomplete task ends the check; the mission completes only when every task is
			// complete, which includes the case of no tasks.
			foreach (Task t in CurrentMission.tasks) {
				if (t.IsComplete == false)
					return;
			}
			HandleOnMissionComplete (CurrentMission);
		}

		private void LoadNextMission ()
		{
			// On the last mission, for example index 2 of 3 (3 > 2), the index stays the same and
			// only OnEndOfMissions fires, so CurrentMission keeps returning the final mission.
			if (currentMissionID + 1 > missions.Count - 1) {
				if (OnEndOfMissions != null)
					OnEndOfMissions ();
				return;
			}
			currentMissionID += 1;
			// The subclass marks the tasks of the newly current mission first, and only then are
			// the index and state saved.
			MarkAlreadyFinishedTasksAsComplete ();
			WriteToPlayerPrefs ();
		}

		protected void UpdateMission (string taskType, long value)
		{
			// Captures the index so that an advance caused inside Update, through task and then
			// mission completion, can be detected and saved.
			int missionID = currentMissionID;
			if (missions.Count > currentMissionID)
				missions [currentMissionID].Update (taskType, value);
			if (missionID != currentMissionID)
				WriteToPlayerPrefs ();
		}

		/// <summary>
		/// Marks the already finished tasks as complete.
		/// This is called when the game has been played before
		/// and missions progressed. This happens everytime a new
		/// mission is loaded.
		/// </summary>
		protected abstract void MarkAlreadyFinishedTasksAsComplete ();

		protected void OnGameFirstLaunch ()
		{
			// Resets the saved index to zero, saves it, then reads it back into currentMissionID.
			PlayerPrefs.SetInt (CURRENT_MISSION_ID, 0);
			PlayerPrefs.Save ();
			currentMissionID = PlayerPrefs.GetInt (CURRENT_MISSION_ID, 0);
		}

		/// <summary>
		/// Resets the trackers.
		/// </summary>
		public void ResetTrackers ()
		{
			if (missions.Count > currentMissionID)
				missions [currentMissionID].ResetTrackers ();
		}

		public void LoadFromPlayerPrefs ()
		{
			// Skipped while a run is in progress and when the saved index has no matching mission;
			// currentMissionID then keeps its value.
			if (Core.Singleton<GameStateManager>.Instance.IsRunning == false && missions.Count > PlayerPrefs.GetInt (CURRENT_MISSION_ID, 0)) {
				currentMissionID = PlayerPrefs.GetInt (CURRENT_MISSION_ID, 0);
				missions [currentMissionID].LoadFromPlayerPrefs ();
			}
		}

		public void WriteToPlayerPrefs ()
		{
			// Nothing is written when the index is out of range, so an empty list never overwrites
			// the saved index.
			if (missions.Count > currentMissionID) {
				PlayerPrefs.SetInt (CURRENT_MISSION_ID, currentMissionID);
				missions [currentMissionID].WriteToPlayerPrefs ();
				PlayerPrefs.Save ();
			}
		}

		private void OnApplicationQuit ()
		{

			// On quit, pending rewards are granted before progress is saved, so queued rewards are
			// not dropped.
			GrantAccumulatedRewards ();
			WriteToPlayerPrefs ();
		}
	}
}
