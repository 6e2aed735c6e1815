/*
 * The OK handler triggers the mystery-box chain reaction, then hides this screen.
 */
using UnityEngine;

public class MissionSetCompletedScreen : MonoBehaviour {

    public void OnOkayClicked()
    {
        MysteryBoxManager.Instance.TriggerMysteryBoxChainReaction();
        gameObject.SetActive(false);
    }
}
