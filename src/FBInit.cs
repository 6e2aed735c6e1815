using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds the friends and scores shown in a run, for a player logged in to Facebook and for one who
/// is not, and the honours screen's distance reference.
/// </summary>
public class FBInit : MonoBehaviour {
	public List<Sprite> loggedInCharacters;
	public List<int> loggedInscores;
	public List<Sprite> loggedOutCharacters;
	public List<int> loggedOutscores;
	public GameObject distanceReference;
}
