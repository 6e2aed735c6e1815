/*
 * Shows a city's top players by high score, fetched from the Parse UserInfo class and cached in
 * PlayerPrefs between sessions. Awake loads the cached names, scores and last fetch time. OnEnable
 * asks for a refresh each time the component is enabled, and OnDestroy writes the lists back.
 * RefreshData queries Parse only when enough minutes have passed since the last successful fetch,
 * and replaces both lists with the result when the query succeeds.
 */
using Parse;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;


public class CityLeaderboard : MonoBehaviour
{
	private const int NR_TOP_PLAYERS = 100;

	public class PlayerPrefsStrings
	{
		public const string TOP_PLAYER_COUNT = "cityLeaderboardTopPlayerCount";
		public const string TOP_PLAYER_NAME = "cityLeaderboardTopPlayerName";
		public const string TOP_PLAYER_HIGH_SCORE = "cityLeaderboardTopPlayerHighScore";
		public const string LAST_FETCHED_TIMESTAMP_IN_MINUTES = "cityLeaderboardLastFetchedTimeStampInMinutes";
		public const string FETCH_FREQUENCY_IN_MINUTES = "cityLeaderboardFetchFrequencyInMinutes";
		public const string CHOSEN_CITY = "cityLeaderboardChosenCity";
	}


	private bool isDataFetched;

	private string onlineData = string.Empty;

	private double lastFetchedTimeStampInMinutes;

	/// <summary>
	/// Kept parallel to highScores: index i of each list refers to the same player.
	/// </summary>
	private List<string> playerNames = new List<string>();

	private List<ulong> highScores = new List<ulong>();

	private void Awake()
	{
		this.lastFetchedTimeStampInMinutes = double.Parse(PlayerPrefs.GetString(PlayerPrefsStrings.LAST_FETCHED_TIMESTAMP_IN_MINUTES, "0.0"));
		int topPlayerCount = PlayerPrefs.GetInt(PlayerPrefsStrings.TOP_PLAYER_COUNT, 0);
		for (int i = 0; i < topPlayerCount; i++)
		{
			this.playerNames.Add(PlayerPrefs.GetString(PlayerPrefsStrings.TOP_PLAYER_NAME + i));
			// Scores are stored as strings because PlayerPrefs holds only int, float and string
			// values; a missing entry reads as 0.
			this.highScores.Add(ulong.Parse(PlayerPrefs.GetString(PlayerPrefsStrings.TOP_PLAYER_HIGH_SCORE + i, "0")));
		}
	}

	private void OnEnable()
	{
		this.RefreshData();
	}

	private void OnDestroy()
	{
		// The count is written with the entries so that Awake reads back exactly as many entries
		// as were saved.
		PlayerPrefs.SetInt(PlayerPrefsStrings.TOP_PLAYER_COUNT, this.playerNames.Count);
		for (int i = 0; i < this.playerNames.Count; i++)
		{
			PlayerPrefs.SetString(PlayerPrefsStrings.TOP_PLAYER_NAME + i, this.playerNames[i]);
			PlayerPrefs.SetString(PlayerPrefsStrings.TOP_PLAYER_HIGH_SCORE + i, this.highScores[i].ToString());
		}
		PlayerPrefs.SetString(PlayerPrefsStrings.LAST_FETCHED_TIMESTAMP_IN_MINUTES, this.lastFetchedTimeStampInMinutes.ToString());
	}


	public void ChooseCity(string city)
	{
		PlayerPrefs.SetString(PlayerPrefsStrings.CHOSEN_CITY, city);
	}

	public void SetFetchFrequencyInMinutes(int fetchFrequencyInMinutes)
	{
		PlayerPrefs.SetInt(PlayerPrefsStrings.FETCH_FREQUENCY_IN_MINUTES, fetchFrequencyInMinutes);
	}


	private void RefreshData()
	{
		this.isDataFetched = false;
		// Minutes since the Unix epoch, on the same scale as lastFetchedTimeStampInMinutes.
		double totalMinutes = (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMinutes;
		double minutesSinceLastFetch = totalMinutes - this.lastFetchedTimeStampInMinutes;
		// With no frequency stored the threshold is 0, so every refresh fetches. Example: a last
		// fetch at minute 1000, now 1030 and a frequency of 60 give 30, which is under 60, so the
		// cached lists stay.
		if (minutesSinceLastFetch >= PlayerPrefs.GetInt(PlayerPrefsStrings.FETCH_FREQUENCY_IN_MINUTES, 0))
		{
			string chosenCity = PlayerPrefs.GetString(PlayerPrefsStrings.CHOSEN_CITY);
			ParseQuery<ParseObject> query = ParseObject.GetQuery("UserInfo").WhereEqualTo("chosenCity", chosenCity);
			query.Limit(NR_TOP_PLAYERS);
			query.OrderByDescending("highScore");
			// On failure the lists, onlineData and the timestamp keep their previous values, so
			// the cached board remains and the next refresh tries again.
			query.FindAsync().ContinueWith(delegate(Task<IEnumerable<ParseObject>> userInfoTask)
			{
				if (!userInfoTask.IsFaulted)
				{
					this.playerNames.Clear();
					this.highScores.Clear();
					this.onlineData = string.Empty;
					foreach (ParseObject parseObject in userInfoTask.Result)
					{
						this.playerNames.Add(parseObject.Get<string>("facebookID"));
						this.highScores.Add(parseObject.Get<ulong>("highScore"));
						// Builds entries of the form id,score, each followed by a colon; the
						// trailing colon is trimmed after the loop.
						this.onlineData += parseObject["facebookID"] + "," + parseObject["highScore"] + ":";
					}
					this.onlineData = this.onlineData.TrimEnd(':');
					this.lastFetchedTimeStampInMinutes = (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMinutes;
					this.isDataFetched = true;
				}
				else
				{
					Debug.Log("Query Failed");
				}
			});
		}
	}

}
