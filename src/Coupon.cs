using System;
using Parse;
using UnityEngine;

public class Coupon : MonoBehaviour {

	private long arkCells;
	private int reSpawners;
	private volatile bool isFetchCompleted = false;
	private ParseObject couponParseObject;
	private bool isInvalidAfterSingleUse = true;
	private bool isOperationFailed = true;

	string code = string.Empty;
	/// <summary>
	/// Coupon called for specific couponcode.
	/// it checks that for coupons remote availability and get fetched
	/// lateron when user applies it uses the result of fetch to reward user
	/// only once for every coupon individually.
	/// </summary>
	/// <returns><c>true</c>, if apply was successful <c>false</c>, if operation failed.</returns>
	public bool Apply()
	{
		if (isFetchCompleted == false)
			return false;
		if (isOperationFailed)
			return false;
		if (PlayerPrefs.GetInt (code) == 0) {
			Core.Singleton<Wallet>.Instance.CoinCount += arkCells;
			Core.Singleton<Wallet>.Instance.HeartCount += reSpawners;
			PlayerPrefs.SetInt (code, 1);//set unique remote record applied for unique device

			if (isInvalidAfterSingleUse) {
				couponParseObject.DeleteAsync();
			}

		} else {
			return false;//this is already applied and granted
		}
		return true;
	}

	/// <summary>
	/// Fetches the goodies of the given coupon.
	/// </summary>
	/// <param name="couponCode">Coupon code.</param>
	public void GetGoodies(string couponCode)
	{
		Debug.Log (couponCode);
		code = couponCode.Trim ();
		isFetchCompleted = false;
		ParseQuery<ParseObject> query = ParseObject.GetQuery("Coupon").WhereEqualTo("code",code);
		query.FirstAsync().ContinueWith((couponTask)=>{
			if(couponTask.IsFaulted)
			{
				//Coupon Fetching failed
				isOperationFailed = true;
			}else
			{
				isOperationFailed = false;
				couponParseObject = couponTask.Result;
				if(couponParseObject.TryGetValue<bool>("isInvalidAfterSingleUse", out isInvalidAfterSingleUse))
				{
					couponParseObject.TryGetValue<long>("arkCells", out arkCells);
					couponParseObject.TryGetValue<int>("reSpawners", out reSpawners);
				}else
				{
					//Coupon data incomplete
					isOperationFailed = true;
				}
			}
			//Application is completed now
			isFetchCompleted = true;
		});
	}
}
