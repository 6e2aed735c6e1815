/*
 * Holds the coin, heart and helmet amounts of one mystery box. It credits them to the shared
 * Wallet at most once, logging a GameAnalytics design event for each amount above zero.
 */
using UnityEngine;
using Core;
using GameAnalyticsSDK;

public class MysteryBox {

	private long coinCount;
	private int heartCount;
	private int helmetCount;
	
	/// <summary>
	/// Set after the first credit, so a later call to AddContentsToWallet adds nothing.
	/// </summary>
	private bool isAddedToWallet = false;
	
	public MysteryBox(long coinCount,int heartCount,int helmetCount){
		
		this.coinCount = coinCount;
		this.heartCount = heartCount;
		this.helmetCount = helmetCount;
	}
	
	public long CoinCount{ get { return coinCount; } }
	public long HeartCount { get { return heartCount; } }
	public long HelmetCount { get { return helmetCount; } }
	
	public void AddContentsToWallet(){
		if(!isAddedToWallet){	
			if(coinCount > 0){
				Singleton<Wallet>.Instance.CoinCount += coinCount;
				
				// The event name carries the amount. For example, a 600-coin box logs
				// "...CreditedToWallet_Coins_600".
				GameAnalytics.NewDesignEvent("Events:Misc Events:MysteryBox:CreditedToWallet_Coins_" + coinCount.ToString(),1);	
			}
			
			if(heartCount > 0){
				Singleton<Wallet>.Instance.HeartCount += heartCount;
				
				GameAnalytics.NewDesignEvent("Events:Misc Events:MysteryBox:CreditedToWallet_Hearts_" + heartCount.ToString(),1);	
			}
			
			if(helmetCount > 0){
				Singleton<Wallet>.Instance.HelmetCount += helmetCount;
				
				GameAnalytics.NewDesignEvent("Events:Misc Events:MysteryBox:CreditedToWallet_Helmets_" + helmetCount.ToString(),1);	
			}
			
			isAddedToWallet = true;
		}
	}
}
