/*
 * Character selection screen. A panel holding all character models is slid to a fixed x offset for
 * the focused character, and swipes move focus one character at a time, wrapping at both ends.
 * Every focus change goes through BringTheCharacterToFocus, which refreshes the name, models and
 * buy/select widgets and starts a one-second easing that Update drives through FixedLerp.
 * Selecting, with a purchase attempt when selecting throws, goes through OnCharacterSelected.
 * Tutorial steps advance through the saved ProfileScreenState value and the Animator two levels
 * up.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class CharacterScreen : MonoBehaviour
{

    public Text characterName;
    public GameObject characterNameObj;
    public GameObject characterNamePosition;
    public GameObject characterPanel;
    public GameObject[] characterModels;
    public GameObject[] vehicleModels;
    public GameObject[] characterSelectionCircle;
    public GameObject characterSelectOrCostButton;
    public GameObject characterCostObject;
    public GameObject characterSelectObject;
    public Text characterCost;
    public GameObject inGameCurrencyCoin;
    public GameObject inGameCurrencyHeart;
    public GameObject notEnoughResources;
    public GameObject bonus;
    public Text bonusHeartCount;
    public Text bonusHelmetCount;
    /// <summary>
    /// Index into Characters, characterModels and charactersPostions for the character currently
    /// shown.
    /// </summary>
    private int focusedCharacterIndex;
    private float[] charactersPostions;
     /// <summary>
     /// fixedstabilize is true while the panel is still easing; fixedstabilizetime counts the
     /// seconds since the last focus change.
     /// </summary>
     bool fixedstabilize;
     float fixedstabilizetime;
     Vector2 startscroll;
     Vector2 scrollend;
     Vector2 diff;
     /// <summary>
     /// SmoothDamp's velocity state, carried across frames and across focus changes.
     /// </summary>
     float strapvelo=0.01f;

     void Awake()
     {
         int j = 0;
         charactersPostions=new float[Core.Singleton<CharacterManager>.Instance.Characters.Count];
         // Character i sits at panel x = 150 - 150·i, so index 2 is at -150; the array length
         // follows the character count, but only five slots are set.
         charactersPostions[j++] = 150;
         charactersPostions[j++] = 0;
         charactersPostions[j++] = -150;
         charactersPostions[j++] = -300;
         charactersPostions[j++] = -450;
     }

    void OnEnable()
    {
        foreach (GameObject circle in characterSelectionCircle)
        {
            circle.SetActive(false);
        }
        characterNameObj.transform.position = characterNamePosition.transform.position;
        // The selected character's ID is used as a list index here and in SelectCharacter, so IDs
        // are expected to match positions in Characters, characterModels and
        // characterSelectionCircle.
        BringTheCharacterToFocus(CharacterManager.Instance.SelectedCharacter.ID);
        SelectCharacter();
    }

    void Start()
    {
        characterNameObj.transform.position = characterNamePosition.transform.position;
    }
    void Update()
    {
        
        // Keeps easing the panel for up to one second after each focus change.
        if (fixedstabilize)
        {
            FixedLerp(charactersPostions[focusedCharacterIndex]);
        }
        
        // Swipes are ignored entirely while the UI tutorial is running.
        if (!Core.Singleton<GameStateManager>.Instance.InUiTutorial)
        {
            foreach (Touch touch in Input.touches) { 
                switch (touch.phase)
                {
                    case TouchPhase.Began:
                        {
                            startscroll = touch.position;
                            diff.x = 0;
                        
                        }
                        break;
                    case TouchPhase.Ended:
                        {
                       
                  
                            scrollend = touch.position;
                            // diff is start minus end, so a leftward swipe gives a positive x and
                            // moves focus to the next index.
                            diff = startscroll - scrollend;
                            // Movements under 15 px are ignored; larger ones are reduced to ±1, so
                            // any swipe moves exactly one character.
                            if (Mathf.Abs(diff.x) >= 15)
                            {
                                diff.x = diff.x / Mathf.Abs(diff.x);
                                // Only swipes that began above the bottom fifth of the screen
                                // count.
                                if (startscroll.y > Screen.height / 5 && startscroll.y < Screen.height)
                                {
                                    // C# % keeps the sign: with five characters, 4+1 gives 0, but
                                    // 0-1 gives -1, which is wrapped to the last index below.
                                    int anotherfocusedCharcterIndex = ((int)(focusedCharacterIndex + diff.x)) % Core.Singleton<CharacterManager>.Instance.Characters.Count;
                                    if (anotherfocusedCharcterIndex <= -1)
                                    {
                                        anotherfocusedCharcterIndex = Core.Singleton<CharacterManager>.Instance.Characters.Count - 1;
                                    }
                                    gameObject.GetComponent<AudioSource>().Play();
                                    GameAnalyticsSDK.GameAnalytics.NewDesignEvent(new System.Text.StringBuilder("Events:UI Flows:Characters:Events:UI_Characters_Swipe_Char_From_").Append(focusedCharacterIndex.ToString()).Append("_To_").Append(anotherfocusedCharcterIndex.ToString()).ToString(), 1f);
                                    OnCharacterFocus(anotherfocusedCharcterIndex);
                                }
                            
                                }
                        }
                        break;
                }
             
              }

        }
        // The name label is re-pinned to its anchor object every frame.
        characterNameObj.transform.position = characterNamePosition.transform.position;
    }


    /// <summary>
    /// Eases the panel's anchored x toward postion with a 0.1 s smooth time and keeps y. Easing
    /// stops after one accumulated second, even if the target was not reached.
    /// </summary>
    private void FixedLerp(float postion)
    {
          fixedstabilizetime += Time.deltaTime;
        
           if (fixedstabilizetime > 1)
            {
                fixedstabilize = false;
            }
            else
            {
                
                float newx=Mathf.SmoothDamp(characterPanel.GetComponent<RectTransform>().anchoredPosition.x, postion, ref strapvelo, .1f);
                Vector2 newpos = new Vector2(newx,characterPanel.GetComponent<RectTransform>().anchoredPosition.y);
                characterPanel.GetComponent<RectTransform>().anchoredPosition = newpos;
            }
        
    }

    /// <summary>
    /// Changes which character is shown, not which one is selected, and restarts the panel easing.
    /// </summary>
    private void BringTheCharacterToFocus(int index)
    {
        focusedCharacterIndex = index;

        // Every optional widget is hidden first, so each branch below only switches on what it
        // needs.
        characterSelectOrCostButton.SetActive(false);
        characterCostObject.SetActive(false);
        characterSelectObject.SetActive(false);
        inGameCurrencyCoin.SetActive(false); 
        inGameCurrencyHeart.SetActive(false);

        bonus.SetActive(false);
        bonusHeartCount.gameObject.SetActive(false);
        bonusHelmetCount.gameObject.SetActive(false);
        
        characterName.text = Core.Singleton<CharacterManager>.Instance.Characters[focusedCharacterIndex].Name;
        foreach (GameObject model in characterModels)
        {
            model.SetActive(false);
        }
        characterModels[focusedCharacterIndex].SetActive(true);
        
        foreach (GameObject vehicle in vehicleModels)
        {
            vehicle.SetActive(false);
        }
        // The vehicle shown follows the selected vehicle's ID, independent of the focused
        // character.
        vehicleModels[Core.Singleton<VehicleManager>.Instance.SelectedVehicle.ID].SetActive(true);


        // Unlocked and already selected leaves the button area empty; unlocked but not selected
        // shows the select button; locked shows the price and any bonuses.
        if (Core.Singleton<CharacterManager>.Instance.Characters[focusedCharacterIndex].IsUnlocked)
        {
            if (Core.Singleton<CharacterManager>.Instance.SelectedCharacter.ID != focusedCharacterIndex)
            {

                characterSelectOrCostButton.SetActive(true);
                characterSelectObject.SetActive(true);        
            }
        }
        else
        {
            characterSelectOrCostButton.SetActive(true);
            characterCostObject.SetActive(true);
            if (Core.Singleton<CharacterManager>.Instance.Characters[focusedCharacterIndex].Bonus.Hearts > 0)
            {
                bonus.SetActive(true);
                bonusHeartCount.gameObject.SetActive(true);
                bonusHeartCount.text = Core.Singleton<CharacterManager>.Instance.Characters[focusedCharacterIndex].Bonus.Hearts + " +";
            }
            if (Core.Singleton<CharacterManager>.Instance.Characters[focusedCharacterIndex].Bonus.Helmets > 0)
            {
                bonus.SetActive(true);
                bonusHelmetCount.gameObject.SetActive(true);
                bonusHelmetCount.text = "+ " + Core.Singleton<CharacterManager>.Instance.Characters[focusedCharacterIndex].Bonus.Helmets;
            }
            // A coin price takes precedence; the heart price is shown only when the coin price is
            // zero or less.
            if (Core.Singleton<CharacterManager>.Instance.Characters[focusedCharacterIndex].Price.Coins > 0)
            {
                characterCost.text = Core.Singleton<CharacterManager>.Instance.Characters[focusedCharacterIndex].Price.Coins.ToString();
                
                inGameCurrencyCoin.SetActive(true);
            }
            else
            {

                characterCost.text = Core.Singleton<CharacterManager>.Instance.Characters[focusedCharacterIndex].Price.Hearts.ToString();
                 inGameCurrencyHeart.SetActive(true);
            }
            
        }

        fixedstabilizetime = 0;
        fixedstabilize = true;
         
    }

    /// <summary>
    /// At tutorial step 2, a focus change moves the Animator to step 2, saves step 3 and disables
    /// the buttons on the Sardar and TeenBoy children before focusing.
    /// </summary>
    public void OnCharacterFocus(int index)
    {
        if (Core.Singleton<GameStateManager>.Instance.InUiTutorial && PlayerPrefs.GetInt("ProfileScreenState") == 2)
        {
            transform.parent.parent.GetComponent<Animator>().SetInteger("Tutorial", 2);
            PlayerPrefs.SetInt("ProfileScreenState",3);
            characterPanel.transform.Find("Sardar").GetComponent<Button>().interactable = false;
            characterPanel.transform.Find("TeenBoy").GetComponent<Button>().interactable = false;
        }
        BringTheCharacterToFocus(index);
    }

    /// <summary>
    /// If the assignment throws, the analytics event, button hiding and circle update are skipped,
    /// and the exception reaches the caller.
    /// </summary>
    private void SelectCharacter()
    {
        Core.Singleton<CharacterManager>.Instance.SelectedCharacter = Core.Singleton<CharacterManager>.Instance.Characters[focusedCharacterIndex];
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent(new System.Text.StringBuilder("Events:UI Flows:Characters:Events:UI_Characters_SelectChar_").Append(focusedCharacterIndex.ToString()).ToString(), 1f);
        characterSelectOrCostButton.SetActive(false);
        foreach (GameObject circle in characterSelectionCircle)
        {
            circle.SetActive(false);
        }
        characterSelectionCircle[Core.Singleton<CharacterManager>.Instance.SelectedCharacter.ID].SetActive(true);
    }

    public void OnCharacterSelected()
    {
        if (Core.Singleton<GameStateManager>.Instance.InUiTutorial && PlayerPrefs.GetInt("ProfileScreenState") == 3)
        {
            transform.parent.parent.GetComponent<Animator>().SetInteger("Tutorial", 3);
            PlayerPrefs.SetInt("ProfileScreenState", 4);
        }
        // Any exception from selecting is treated as needing a purchase: Unlock is tried and the
        // selection repeated. If either step throws, a failure event is logged and the
        // not-enough-resources panel is shown.
        try
        {
            SelectCharacter();
        }
        catch (Exception)
        {
            try
            {
                // The buy event is logged before Unlock; the _Confirm event is logged only after
                // Unlock returns.
                GameAnalyticsSDK.GameAnalytics.NewDesignEvent(new System.Text.StringBuilder("Events:UI Flows:Characters:Events:UI_Characters_BuyChar_").Append(focusedCharacterIndex.ToString()).ToString(), 1f);
                Core.Singleton<CharacterManager>.Instance.Characters[focusedCharacterIndex].Unlock();
                GameAnalyticsSDK.GameAnalytics.NewDesignEvent(new System.Text.StringBuilder("Events:UI Flows:Characters:Events:UI_Characters_BuyChar_").Append(focusedCharacterIndex.ToString()).Append("_Confirm").ToString(), 1f);
                SelectCharacter();
            }
            catch (Exception)
            {
                GameAnalyticsSDK.GameAnalytics.NewDesignEvent(new System.Text.StringBuilder("Events:UI Flows:Characters:Events:UI_Characters_BuyChar_").Append(focusedCharacterIndex.ToString()).Append("NER").ToString(), 1f);
                notEnoughResources.SetActive(true);
            }
        }
    }
}
