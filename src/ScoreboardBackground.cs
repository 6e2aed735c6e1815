/*
 * Ties this element's anchored position to a scrolling image. Once the image has moved more than
 * 95 units above its starting y, this element's y becomes minus the image's offset from this
 * element's starting y. Otherwise it is held at (0, -38.505).
 */
using UnityEngine;

public class ScoreboardBackground : MonoBehaviour {
    public GameObject scrollImage; 
    float backgroundPositionY;
    float leaderBoardPositionY;
    float diffY;
    float initialDiffY;
    Vector3 modifiedPosition;
    float initialBackgroundPositionY;
    // Use this for initialization
	void Start () {
        initialBackgroundPositionY=scrollImage.GetComponent<RectTransform>().anchoredPosition.y;
        leaderBoardPositionY = gameObject.GetComponent<RectTransform>().anchoredPosition.y;
        initialDiffY = backgroundPositionY - leaderBoardPositionY;
	}
	
	// Update is called once per frame
	void Update () {
        backgroundPositionY = scrollImage.GetComponent<RectTransform>().anchoredPosition.y;
        diffY = backgroundPositionY - leaderBoardPositionY;
        // E.g. the image starts at 0 and is now at 100, which is over 95; with this element
        // starting at -40, it moves to y -140.
        if (backgroundPositionY - initialBackgroundPositionY > 95)
        {
            modifiedPosition = new Vector3(0, -(backgroundPositionY - leaderBoardPositionY), 0);
            gameObject.GetComponent<RectTransform>().anchoredPosition = modifiedPosition;
        }
        else
        {
            gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector3(0,-38.505f,0);
        }

	}
}
