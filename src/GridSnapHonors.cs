/*
 * Shrinks this object as it approaches a reference object taken from the HonorsScreen's FBInit
 * component. Scale falls linearly with vertical distance inside distanceLimit and snaps to zero
 * once it gets small.
 */
using UnityEngine;

public class GridSnapHonors : MonoBehaviour {

    public GameObject distanceReference;
    public GameObject distanceReferenceHS;
    public GameObject bounds;
    public GameObject scoreBoardScreen;
    public GameObject honourScreen;
    public float distance;
    public float distanceLimit;
    Vector3 originalScale;
    Vector3 targetScale;
    float time;
    Vector3 scale;
    // Use this for initialization

    void Awake()
    {
        distanceReference = (GameObject.Find("HonorsScreen").GetComponent<FBInit>()).distanceReference;
        bounds = distanceReference;
        
    }
    void Start()
    {
        originalScale = new Vector3(transform.localScale.x, transform.localScale.y, transform.localScale.z);
        targetScale = new Vector3(0, 0, 0);

    }
    void Update()
    {
        distance = Mathf.Abs(bounds.transform.position.y - transform.position.y);

        if (distance < distanceLimit)
        {
            // Scale is original times distance/limit; e.g. original x 1, limit 10 and distance 2
            // give 0.2, which is under 0.3 and collapses to zero.
            scale = originalScale * distance / distanceLimit;
            if (scale.x < 0.3)
            {
                scale = new Vector3(0, 0, 0);
            }
            transform.localScale = scale;
        }

        else
        {
            scale = originalScale;
            transform.localScale = scale;
        }

    }
}
