/*
 * Chooses a layout by screen aspect each time the screen is enabled. Screens taller than 1.51
 * height-to-width keep full scale with the task at y -574; other screens shrink both parts to 0.8
 * and place the task at y -497.
 */
using UnityEngine;

public class MissionScreenResize : MonoBehaviour {
    float width;
    float height;
    public GameObject MissionHeader;
    public GameObject Task;
    void OnEnable()
    {
        width = Screen.width;

        height = Screen.height;

        // E.g. 1080×1920 gives 1.78 and uses full size; 768×1024 gives 1.33 and uses the reduced
        // layout.
        if (height / width > 1.51f)
        {
            MissionHeader.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
            Task.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
            Task.GetComponent<RectTransform>().anchoredPosition = new Vector2( -4, -574);
        }
        else
        {
            MissionHeader.GetComponent<RectTransform>().localScale = new Vector3(0.8f, 0.8f, 0.8f);
            Task.GetComponent<RectTransform>().localScale = new Vector3(0.8f, 0.8f, 0.8f);
            Task.GetComponent<RectTransform>().anchoredPosition = new Vector2(-4, -497);
        }
    }
}
