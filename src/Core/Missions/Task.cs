using System;
using UnityEngine;
using System.Collections.Generic;

namespace Core.Missions {
    public class Task 
    {
        #region types
        public enum UpdateType {
            Increment,
            Overwrite
        }
        public delegate void CompleteEvent(Task task);
        #endregion
        #region Fields
        private const string TASK = "Core.Missions.Task.";
        private const string ACHIEVED = ".Achieved";
        private int id;
        private UpdateType updateType;
        private bool inOneRun;
        private long skipCost;
        private bool isComplete;
        private long goal;
        private long achieved;
        private string type = string.Empty;
        private string description = string.Empty;
        private List<Reward> rewards = new List<Reward> ();
        #endregion
        #region Events
        /// <summary>
        /// Occurs when on complete.
        /// </summary>
        public event CompleteEvent OnComplete;
        public event CompleteEvent OnSkipped;
        #endregion
        #region Properties
        /// <summary>
        /// Gets a value indicating whether this <see cref="Task"/> is complete.
        /// </summary>
        /// <value><c>true</c> if is complete; otherwise, <c>false</c>.</value>
        public bool IsComplete {
            get { return isComplete; }
        }
        /// <summary>
        /// Gets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        public int Id {
            get { return id; }
        }
        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>The type.</value>
        public string Type {
            get { return type; }
        }
        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <value>The description.</value>
        public string Description {
            get { return description; }
        }
        /// <summary>
        /// Gets the skip cost.
        /// </summary>
        /// <value>The skip cost.</value>
        public long SkipCost {
            get { return skipCost; }
        }
        /// <summary>
        /// Gets the goal.
        /// </summary>
        /// <value>The goal.</value>
        public long Goal {
            get { return goal; }
        }
        /// <summary>
        /// Gets the achieved.
        /// Have been made public to save and load preferences.
        /// </summary>
        /// <value>The achieved.</value>
        public long Achieved {
            get { return achieved; }
            set{ achieved = value;}
        }
        /// <summary>
        /// Gets the rewards.
        /// </summary>
        /// <value>The rewards.</value>
        public List<Reward> Rewards {
            get { return rewards; }
        }
        #endregion

        #region Public APIs
        /// <summary>
        /// Update the specified value.
        /// </summary>
        /// <param name="value">Value.</param>
        public void Update (long value)
        {
            //update is called once again but is_complete
            //is not reset until we change the mission
            if (isComplete == true)
                return;
            if (updateType == UpdateType.Increment) {
                achieved += value;
            } else {
                achieved = value;
            }
            if (achieved >= goal && isComplete == false) {
                isComplete = true;
                OnComplete (this);
                foreach (Reward r in rewards) {
                    r.Grant ();
                }
            }
            WriteToPlayerPrefs ();
        }

        public void Skip()
        {
            long value = 0;
            if (updateType == UpdateType.Increment) {
                value = goal - achieved;
            } else {
                value = goal;
            }
            if(OnSkipped != null)
                OnSkipped(this);
            Update (value);
        }

        public void ResetTracker ()
        {
            if (inOneRun == true && isComplete == false)
            {
                achieved = 0;
            }
        }
        
        public void WriteToPlayerPrefs ()
        {
            if (Core.Singleton<GameStateManager>.Instance.IsRunning == true)
                return;
            PlayerPrefs.SetString (TASK + id + ACHIEVED, achieved.ToString ());
        }
        
        public void LoadFromPlayerPrefs ()
        {
            if (Core.Singleton<GameStateManager>.Instance.IsRunning == true)
                return;
            achieved = long.Parse (PlayerPrefs.GetString (TASK + id + ACHIEVED,"0"));
            if(achieved >= goal)
            {
                isComplete = true;
            }
            else
            {
                isComplete = false;
            }
        }
        #endregion
        #region Constructors
        public Task (int id, string description, string type, long goal, UpdateType updateType, bool inOneRun, long skipCost, List<Reward> rewards)
        {
            if (id < 0)
                throw new ArgumentOutOfRangeException ("id");
            if (rewards == null) {
                rewards = new List<Reward> ();
            }
            if (description == null)
                throw new ArgumentNullException ("description");
            if (type == null)
                throw new ArgumentNullException ("type");
            if (goal <= 0)
                throw new ArgumentOutOfRangeException ("goal");

            this.id = id;
            this.type = type;
            this.updateType = updateType;
            this.description = description;
            this.inOneRun = inOneRun;
            this.skipCost = skipCost;
            this.goal = goal;
            this.rewards = rewards;
        }
        #endregion
    }
}
