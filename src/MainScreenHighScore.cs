/*
 * Exit deactivates the GameObject this component is attached to.
 */
using UnityEngine;

public class MainScreenHighScore : MonoBehaviour {

    public void Exit()
    {
        gameObject.SetActive(false);
    }
}
