/*
 * Keeps a queue of unopened mystery boxes, rolls random box contents, and opens a box by crediting
 * the Wallet and showing the MysteryBoxUI prefab. Only the number of unopened boxes is saved. On
 * quit the count is stored, and on Awake that many boxes are rolled again, so their contents can
 * differ from before.
 */
using UnityEngine;
using System.Collections.Generic;
using Core;
using UnityEngine.UI;

public class MysteryBoxManager : Singleton<MysteryBoxManager> {

	private List <MysteryBox> unOpenedMysteryBoxes = new List <MysteryBox>();

	public GameObject mysteryBoxUI;
	public GameObject rewardCoins;
	public GameObject rewardHearts;
	public GameObject rewardAmount;
	
	/// <summary>
	/// A missing key reads as 0, so no boxes are added.
	/// </summary>
	void Awake(){
		int giftCountPersisted = PlayerPrefs.GetInt("MysteryBoxManager.FreeGiftCount");
		for(int i=0 ; i < giftCountPersisted ; i++){
			this.AddAMysteryBox( this.GetFreeGift() );
		}
	}
	
	private void OnApplicationQuit(){
		// save to playerprefs
		PlayerPrefs.SetInt("MysteryBoxManager.FreeGiftCount", unOpenedMysteryBoxes.Count);
	}

    public void AddAMysteryBox(MysteryBox mysteryBox){
		this.unOpenedMysteryBoxes.Add(mysteryBox);
	}

	/// <summary>
	/// Opens the oldest box, at index 0, and removes it. An empty queue does nothing.
	/// </summary>
	public void TriggerMysteryBoxChainReaction(){
		MysteryBox FIFOReward = unOpenedMysteryBoxes.Count > 0 ? unOpenedMysteryBoxes[ 0 ] : null ;
		if(FIFOReward != null) {
        	OpenMysteryBox( FIFOReward );
       		unOpenedMysteryBoxes.Remove(FIFOReward);
        }
	}
	
	/// <summary>
	/// Each call instantiates a new UI and overwrites the public fields. The wallet is credited
	/// before the display. Coins take precedence over hearts. A box with only helmets is still
	/// credited, but both icons stay hidden.
	/// </summary>
	public void OpenMysteryBox(MysteryBox mysteryBox) {
		
		this.mysteryBoxUI = Instantiate( Resources.Load( "Prefabs/MysteryBoxUI") ) as GameObject;
			
		this.rewardCoins=this.mysteryBoxUI.transform.Find("Panel/Reward/Coins").gameObject;
		this.rewardHearts=this.mysteryBoxUI.transform.Find("Panel/Reward/Hearts").gameObject;
		
		this.rewardAmount = this.mysteryBoxUI.transform.Find("Panel/Reward/RewardAmount").gameObject;
		
		if( null == this.mysteryBoxUI) {
			throw new System.NullReferenceException("mysteryBoxUI");
		}
		if( null == this.rewardCoins) {
			throw new System.NullReferenceException("rewardCoins");
		}
		if( null == this.rewardHearts) {
			throw new System.NullReferenceException("rewardHearts");
		}
		if( null == this.rewardAmount) {
			throw new System.NullReferenceException("rewardAmount");
		}
		
		
		rewardCoins.SetActive( false );
		rewardHearts.SetActive( false );
		
		if(mysteryBox!=null){
			mysteryBox.AddContentsToWallet();
		
			if(mysteryBox.CoinCount > 0){
				rewardCoins.SetActive( true );
				this.rewardAmount.GetComponent<Text>().text = mysteryBox.CoinCount.ToString() + " Coins";
			}
			else if(mysteryBox.HeartCount > 0){
				rewardHearts.SetActive( true );
				this.rewardAmount.GetComponent<Text>().text = mysteryBox.HeartCount.ToString() + " Hearts";
			}
			else{
				return;
			}
		}
	}
	
	/// <summary>
	/// Uses the same random roll as GetCollectableBox.
	/// </summary>
	public MysteryBox GetFreeGift()
	{
		return GetMysteryBox();
	}

	public MysteryBox GetCollectableBox()
	{
		return GetMysteryBox();
	}
	
	private MysteryBox GetMysteryBox(){
		
		// The int overload excludes its maximum, so the roll is 1 to 99. The bands are 15, 5, 25,
		// 10, 10, 5, 10 and 19 values wide. For example, a roll of 30 gives 600 coins.
		int random = UnityEngine.Random.Range(1, 100);
		
		if(random >= 1 && random <= 15 ) { 
			return new MysteryBox( 0 , 1 , 0 );
		}
		else if(random >= 16 && random <= 20 ) {
			return new MysteryBox( 0 , 5 , 0 );
		}
		else if(random >= 21 && random <= 45 ) {
			return new MysteryBox( 600 , 0 , 0 );
		}
		else if(random >= 46 && random <= 55 ) {
			return new MysteryBox( 1500 , 0 , 0 );
		}
		else if(random >= 56 && random <= 65 ) {
			return new MysteryBox( 500,0,0 );
		}
		else if(random >= 66 && random <= 70 ) {
			return new MysteryBox( 0,3,0 );
		}
		else if(random >= 71 && random <= 80 ) {
			return new MysteryBox( 1500,0,0 );
		}
		else if(random >= 81 && random <= 100 ) {
			return new MysteryBox( 1000,0,0 );
		}
		return null;	
	}


}
