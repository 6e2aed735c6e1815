/*
 * Shows one of two completion banners, a single mission task or a whole mission set, with its text
 * filled in; both banners start hidden each time the component is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionTaskCompletePopUp : MonoBehaviour {

    public GameObject MissionTaskComplete;
    public GameObject MissionSetComplete;
    void OnEnable()
    {
        
        MissionTaskComplete.SetActive(false);
        MissionSetComplete.SetActive(false);
    }
    public void MissionTaskCompletedPopUp(string mission)
    {
        MissionTaskComplete.SetActive(true);
        // The text goes into a Text component on a child object named Mission.
        MissionTaskComplete.transform.Find("Mission").GetComponent<Text>().text = mission;
    }
    public void MissionSetCompletedPopUp(string MissionNo)
    {
        MissionSetComplete.SetActive(true);
        MissionSetComplete.transform.Find("MissionSet/Number").GetComponent<Text>().text = MissionNo;
    }
}
