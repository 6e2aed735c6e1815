/*
 * Tracks this object's vertical distance from a reference object and passes the result to its
 * Animator as OutOfBounds. Awake chooses the reference and threshold by which reference exists in
 * the scene.
 */
using UnityEngine;

public class GridSnap : MonoBehaviour {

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
	// Use this for initialization

    void Awake()
    {
        scoreBoardScreen = GameObject.Find("ScoreboardCamera");
        honourScreen = GameObject.Find("HonorsScreen");
        distanceReferenceHS = GameObject.Find("DistanceReferenceHS");
        distanceReference = GameObject.Find("DistanceReference");
        // A missing DistanceReference selects the HS reference, limit 60 and ScreenState 1; a
        // missing DistanceReferenceHS selects the other, limit 3 and ScreenState 0. If both exist,
        // bounds keeps its inspector value.
        if (null == distanceReference)
        {
            bounds = distanceReferenceHS;
            distanceLimit = 60;
            gameObject.GetComponent<Animator>().SetInteger("ScreenState", 1);
            
        }
        if (null == distanceReferenceHS)
        {
            bounds = distanceReference;
            distanceLimit = 3;
            gameObject.GetComponent<Animator>().SetInteger("ScreenState", 0);
        }
    }
    void Start()
    {
        originalScale = new Vector3(transform.localScale.x, transform.localScale.y, transform.localScale.z);
        targetScale = new Vector3(0,0,0);
       
    }
	void Update () 
    {
        time = 0;
        distance = Mathf.Abs(bounds.transform.position.y - transform.position.y);
        
        // OutOfBounds becomes true when the object is closer than the limit, e.g. 2 units away
        // with limit 3.
        if (distance < distanceLimit) 
        { 
           gameObject.GetComponent<Animator>().SetBool("OutOfBounds", true); 
        }
        
        else
        { 
            gameObject.GetComponent<Animator>().SetBool("OutOfBounds", false);
        }
      
	}
}
