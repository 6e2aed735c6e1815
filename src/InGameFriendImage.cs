/*
 * Shows a friend's image and the points left to pass that friend's score, stepping backwards from
 * the last entry of the score list. OnEnable picks the logged-in or logged-out lists from FBInit
 * based on the FB login state, falling back to logged-out when the chosen list is empty. Update
 * refreshes the points label every half second. Once myScore reaches the shown score, ReEvaluate
 * moves to the previous entry, and when no entries remain it hides imageOver.
 */
using UnityEngine;
using System.Collections.Generic;

public class InGameFriendImage : MonoBehaviour {
	public List<Sprite> friends ;
	public List<int> scores ;
	public int myRank ;
	public int myScore ;
	public GameObject image ;
	public GameObject imageOver ;
	public GameObject score ;
	private int lastScore ;
	private int prevLastScore ;
	private int count ;
	public bool top ;
	public bool evaluated;
	public int friendDist ;
	public int rank ;
	UnityEngine.UI.Text text ;
	public GameObject friendscore ;
	float time ;
	FBInit init;
	int totalnumberOfScore;
	int friendNumber;
	private void  Awake (){
		init=(GameObject.Find("UI Screens Folder/HonorsScreen")).GetComponent<FBInit>();
	}
	
	private void  OnEnable (){
		imageOver.SetActive(true);
		if (Facebook.Unity.FB.IsLoggedIn) {
			friends=init.loggedInCharacters;
			scores=init.loggedInscores;
			totalnumberOfScore=scores.Count;
		}else{
			friends=init.loggedOutCharacters;
			scores=init.loggedOutscores;
			totalnumberOfScore=scores.Count;
		}
		//Just to Be safe in case logged in but no scores...
		if(totalnumberOfScore<1 ){
			friends=init.loggedOutCharacters;
			scores=init.loggedOutscores;
			totalnumberOfScore=scores.Count;
		}
		text = friendscore.GetComponent<UnityEngine.UI.Text>() ;
		top = false ;
		// Starts from the last entry of both scores and friends.
		lastScore = scores[scores.Count-1] ;
		image.GetComponent<UnityEngine.UI.Image>().sprite = friends[scores.Count-1] ;
		friendNumber = 0;
		evaluated=true;
	}
	
	private void  Update (){
		time = time+ Time.deltaTime;
		// The label updates at most every half second and only while the friend is still ahead;
		// evaluated makes sure ReEvaluate runs once per pass.
		if(time >0.5 && lastScore > myScore)
		{
			text.text =Mathf.Clamp(lastScore-myScore,0,999999999).ToString() ; 
			time = 0;
		}
		else if(lastScore <= myScore && evaluated)
		{
			evaluated=false;
			ReEvaluate();
		}
	}
	
	private void  ReEvaluate (){
		friendNumber = friendNumber+1;
		// With 5 scores, friendNumber values 1 to 4 show indices 3, 2, 1 and 0; at 5 the list is
		// used up and the image is hidden.
		if(friendNumber <= totalnumberOfScore-1)
		{
			lastScore = scores[scores.Count-friendNumber-1] ;
			image.GetComponent<UnityEngine.UI.Image>().sprite = friends[totalnumberOfScore-friendNumber-1] ;
		}
		else
		{
			imageOver.SetActive(false);
		}
		evaluated=true;
	}
}
