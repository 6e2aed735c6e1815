/*
 * Pairs a description with a grant callback. The constructor rejects null for either argument and
 * stores a new delegate built from the one passed in.
 */
using System;

namespace Core.Missions {
    public class Reward
    {
        public delegate void grant();
        public grant Grant;
        private string description = string.Empty;
        public Reward (string description, grant Grant)
        {
            if (description == null)
                throw new ArgumentNullException("description");
            if (Grant == null)
                throw new ArgumentNullException("grant");

            this.description = description;
            this.Grant = new grant(Grant);
        }
        public string Description {
        	get { return description; }
        }
    }
}
