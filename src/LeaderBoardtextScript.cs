using UnityEngine;

/// <summary>
/// Records the offset between the background and this text once at start.
/// </summary>
public class LeaderBoardtextScript : MonoBehaviour {
    Vector2 Difference;
    public GameObject backgroundPosition;
    GameObject leaderboardtextPosition;
	// Use this for initialization
	void Start () {
        Difference = backgroundPosition.GetComponent<RectTransform>().anchoredPosition - gameObject.GetComponent<RectTransform>().anchoredPosition;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
