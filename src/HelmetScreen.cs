/*
 * Runs a helmet carousel. Swiping moves focus between helmets and slides the panel into place, and
 * the focused helmet is shown on the selected character together with a select, price or add
 * button. OnEnable focuses the currently selected helmet. Update reads touches and, while
 * fixedstabilize is set, eases the panel toward the focused helmet's position for up to one
 * second. The button handlers select, unlock or buy helmets through HelmetManager and show
 * notEnoughResources when that fails. The helmet count label follows Wallet's change event.
 */
using UnityEngine;
using GameAnalyticsSDK;

public class HelmetScreen : MonoBehaviour {
	public GameObject selectButtonPosition ;
	public GameObject unlockButtonPosition ;
	public GameObject helmetNamePosition ;
	public UnityEngine.UI.Text helmetName;
	public GameObject helmetNameObj ;
	public GameObject helmetPanel ;
	public GameObject[] characterModels;
	public GameObject[] blueHelmetModels;
	public GameObject[] greenHelmetModels;
	public GameObject[] pinkHelmetModels;
	public GameObject[] helmetSelectionCircle;
	public GameObject helmetSelectOrCostButton;
	public GameObject helmetCostObject;
	public GameObject helmetSelectObject;
	public GameObject helmetAddButton;
	public UnityEngine.UI.Text helmetCost;
	public GameObject inGameCurrencyCoin;
	public GameObject inGameCurrencyHeart;
	public GameObject notEnoughResources;
	public UnityEngine.UI.Text helmetCount;
	public UnityEngine.UI.Text helmetAddCost;
	private Vector2 startscroll ;
	private Vector2 scrollend ;
	private Vector2 diff ;
	/// <summary>
	/// Index into HelmetManager.Helmets and into helmetsPostions.
	/// </summary>
	private int focusedHelmetIndex ;
	/// <summary>
	/// Panel x offset for each helmet index.
	/// </summary>
	private float[] helmetsPostions ;
	private bool fixedstabilize = false;
	private float fixedstabilizetime = 0.0f;
	/// <summary>
	/// Velocity carried between SmoothDamp calls.
	/// </summary>
	private float strapvelo = 0.01f;
	private void Awake (){
		int i = 0;
		helmetsPostions = new float[Core.Singleton<HelmetManager>.Instance.Helmets.Count ];
		// Helmet indices 0, 1 and 2 get panel x offsets of 150, 0 and -150.
		helmetsPostions[i] = 150.0f ;
		helmetsPostions[++i] = 0.0f ;
		helmetsPostions[++i] = -150.0f ;
		helmetAddCost.text = Core.Singleton<HelmetManager>.Instance.HelmetCost.Coins.ToString();
		helmetSelectOrCostButton.transform.position = unlockButtonPosition.transform.position ;
	}
	private void  OnEnable (){
		foreach (GameObject circle in helmetSelectionCircle) {
			circle.SetActive(false);
		}
		helmetNameObj.transform.position = helmetNamePosition.transform.position ;
		helmetSelectOrCostButton.transform.position = unlockButtonPosition.transform.position ;
		// Focus comes first because SelectHelmet uses focusedHelmetIndex; together they reapply
		// the saved selection and its circle.
		OnHelmetFocus(Core.Singleton<HelmetManager>.Instance.SelectedHelmet.ID);
		SelectHelmet();
	}
	private void  Start (){
		// Subscribed here and removed in OnDestroy, so the label stays current even while the
		// screen is disabled; the direct call fills it in right away.
		Wallet.OnHelmetCountChanged += HandleOnHelmetCountChanged;
		HandleOnHelmetCountChanged();
	}
	private void  OnDestroy (){
		Wallet.OnHelmetCountChanged -= HandleOnHelmetCountChanged;
	}
	private void  HandleOnHelmetCountChanged (){
		helmetCount.text = Core.Singleton<Wallet>.Instance.HelmetCount.ToString();
	}
	private void  Update (){
		// Easing runs each frame until FixedLerp has used more than one second, and stays off
		// until OnHelmetFocus restarts it.
		if(fixedstabilize)
		{
			this.FixedLerp(helmetsPostions[focusedHelmetIndex]) ;
		}
        foreach (Touch touch in Input.touches)
        {
            if (touch.phase == TouchPhase.Began)
            {
                startscroll = touch.position;
                diff.x = 0.0f ;
            }
            //If a finger is lifts, compare the current touch position
            //with the initial one, to work out if any scolling is required.
            if (touch.phase == TouchPhase.Ended)
            {
                scrollend = touch.position;
                // diff is start minus end, so a leftward swipe gives a positive x and moves focus
                // to the next index.
                diff = startscroll - scrollend;
                // Horizontal swipes under 15 pixels are ignored; longer ones are reduced to +1 or
                // -1.
                if (Mathf.Abs(diff.x) >= 15.0f)
                {
                    diff.x /= Mathf.Abs(diff.x);
                    // Counts only swipes that start above the bottom fifth of the screen.
                    if (startscroll.y > Screen.height / 5 && startscroll.y < Screen.height)
                    {
                        // Wraps around: with 3 helmets, index 2 plus 1 gives 3 % 3 = 0, and index
                        // 0 minus 1 gives -1, which the check below turns into 2.
                        int nexthelmet = (int)((focusedHelmetIndex + diff.x) % Core.Singleton<HelmetManager>.Instance.Helmets.Count);
                        if (nexthelmet <= -1)
                        {
                            nexthelmet = Core.Singleton<HelmetManager>.Instance.Helmets.Count - 1;
                        }
                        this.gameObject.GetComponent<AudioSource>().Play();
                        GameAnalytics.NewDesignEvent("Events:UI Flows:Characters:Events:UI_Characters_Swipe_Helmet_From_" + focusedHelmetIndex + "_To_" + nexthelmet, 1f);
                        OnHelmetFocus(nexthelmet);
                    }

                }
            }
		}
	}
	private void  FixedLerp ( float postion   ){
		fixedstabilizetime = fixedstabilizetime + Time.deltaTime;
		if (fixedstabilizetime > 1.0f) {
			fixedstabilize = false ;
			return ;
		}
		// SmoothDamp with 0.1 s smoothing moves only the x of the anchored position and keeps y.
		float xpos = Mathf.SmoothDamp(helmetPanel.GetComponent<RectTransform>().anchoredPosition.x,postion,ref strapvelo,0.1f);
		Vector2 twod = new Vector2(xpos,helmetPanel.GetComponent<RectTransform>().anchoredPosition.y);
		helmetPanel.GetComponent<RectTransform>().anchoredPosition = twod;
	}
	public void  OnHelmetFocus ( int index   ){
		focusedHelmetIndex = index;
		// Hides every button, currency icon and model first, then turns on only those that match
		// the focused helmet.
		helmetSelectOrCostButton.SetActive(true);
		helmetCostObject.SetActive(false);
		helmetSelectObject.SetActive(false);
		inGameCurrencyCoin.SetActive(false);
		inGameCurrencyHeart.SetActive(false);
		helmetAddButton.SetActive(false);
		helmetName.text = Core.Singleton<HelmetManager>.Instance.Helmets[focusedHelmetIndex].Name ;
		foreach (GameObject model in characterModels) {
			model.SetActive(false);
		}
		// Character models and each helmet colour array are all indexed by the selected
		// character's ID.
		characterModels[Core.Singleton<CharacterManager>.Instance.SelectedCharacter.ID].SetActive(true);
		foreach (GameObject model in blueHelmetModels) {
			model.SetActive(false);
		}
		foreach (GameObject model in greenHelmetModels) {
			model.SetActive(false);
		}
		foreach (GameObject model in pinkHelmetModels) {
			model.SetActive(false);
		}
		// Helmet indices 0, 1 and 2 show the blue, green and pink models; any other index logs a
		// message and shows no helmet.
		switch (this.focusedHelmetIndex) {
        case 0:
            {
                blueHelmetModels[Core.Singleton<CharacterManager>.Instance.SelectedCharacter.ID].SetActive(true);
                break;
            }
        case 1:
            {
                greenHelmetModels[Core.Singleton<CharacterManager>.Instance.SelectedCharacter.ID].SetActive(true);
                break;
            }
        case 2:
            {
                pinkHelmetModels[Core.Singleton<CharacterManager>.Instance.SelectedCharacter.ID].SetActive(true);
                break;
            }
        default:
            {
                Debug.Log("HelmetScreen:Wrong Helmet Index");
                break;
            }
		}
		// An unlocked, selected helmet shows the add button; an unlocked helmet that is not
		// selected shows select. A locked helmet shows its coin price, or its heart price when the
		// coin price is zero or less.
		if (Core.Singleton<HelmetManager>.Instance.Helmets[focusedHelmetIndex].IsUnlocked == true) {
			if (Core.Singleton<HelmetManager>.Instance.SelectedHelmet.ID == focusedHelmetIndex) {
				helmetAddButton.SetActive(true);
				helmetSelectOrCostButton.SetActive(false);
			} else {
				helmetSelectObject.SetActive(true);
			}
		} else {
			helmetCostObject.SetActive(true);
			if (Core.Singleton<HelmetManager>.Instance.Helmets[focusedHelmetIndex].Price.Coins > 0) {
				helmetCost.text = Core.Singleton<HelmetManager>.Instance.Helmets[focusedHelmetIndex].Price.Coins.ToString() ;
				inGameCurrencyCoin.SetActive(true);
			} else {
				helmetCost.text = Core.Singleton<HelmetManager>.Instance.Helmets[focusedHelmetIndex].Price.Hearts.ToString() ;
				inGameCurrencyHeart.SetActive(true);
			}
		}
		// Restarts the one-second easing toward the new helmet's position.
		fixedstabilizetime = 0.0f;
		fixedstabilize = true ;
	}
	private void  SelectHelmet (){
		// Stores the focused helmet as selected, hides the select button and moves the selection
		// circle to it.
		Core.Singleton<HelmetManager>.Instance.SelectedHelmet = Core.Singleton<HelmetManager>.Instance.Helmets[focusedHelmetIndex] ;
		GameAnalytics.NewDesignEvent("Events:UI Flows:Characters:Events:UI_Characters_SelectHelmet_"+focusedHelmetIndex, 1f);
		helmetSelectOrCostButton.SetActive(false);
		foreach (GameObject circle in helmetSelectionCircle) {
			circle.SetActive(false);
		}
		helmetSelectionCircle[Core.Singleton<HelmetManager>.Instance.SelectedHelmet.ID].SetActive(true);
	}
	public void  AddHelmet (){
		try {
			// If BuyHelmet throws NotEnoughResourcesException, mission tracking is skipped and
			// notEnoughResources is shown.
			Core.Singleton<HelmetManager>.Instance.BuyHelmet();
			GameAnalytics.NewDesignEvent("Events:UI Flows:Characters:Events:UI_Characters_HelmetAdd", 1f);
			MissionManager.Instance.TrackBuyHelmet(1);
		} catch (Wallet.NotEnoughResourcesException) {
			GameAnalytics.NewDesignEvent("Events:UI Flows:Characters:Events:UI_Characters_HelmetAdd_NER", 1f);
			notEnoughResources.SetActive(true);
		}
	}
	public void  OnHelmetSelected (){
		// Any exception from the first selection leads to an unlock attempt. If Unlock or the
		// second selection then fails, notEnoughResources is shown.
		try {
			SelectHelmet();
		} catch {
			try {
				GameAnalytics.NewDesignEvent("Events:UI Flows:Characters:Events:UI_Characters_BuyHelmet_"+focusedHelmetIndex, 1f);
				Core.Singleton<HelmetManager>.Instance.Helmets[focusedHelmetIndex].Unlock();
				GameAnalytics.NewDesignEvent("Events:UI Flows:Characters:Events:UI_Characters_BuyHelmet_"+focusedHelmetIndex+"_Confirm", 1f);
				SelectHelmet();
			} catch {
				GameAnalytics.NewDesignEvent("Events:UI Flows:Characters:Events:UI_Characters_BuyHelmet_"+focusedHelmetIndex+"NER", 1f);
				notEnoughResources.SetActive(true);
			}
		}
	}
}
