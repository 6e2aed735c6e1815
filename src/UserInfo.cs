/*
 * Gathers player progress, wallet contents, unlocked items, metrics, device hardware and screen
 * details, then sends them to Parse when the scoreboard appears between runs. Each sent snapshot
 * adds a new "UserInfoLog" row and also creates or overwrites the device's "UserInfo" row, found
 * by its DUID. A day/month/year date in PlayerPrefs plus a day count from PlayerPrefs limits how
 * often this happens. The isLogging flag blocks overlapping attempts while the async Parse calls
 * run, and isLogged marks that a chain finished. The next scoreboard display then stores today's
 * date instead of logging again. The Update methods keep running totals in PlayerPrefs as decimal
 * strings; LogIfNeeded reads the arks and EMPs ones.
 */
using System;
using Core;
using Parse;
using UnityEngine;

/// <summary>
/// Holds the Parse rows of the current log attempt and the two flags that order the steps across
/// scoreboard displays.
/// </summary>
public class UserInfo : Singleton<UserInfo> 
{
	/// <summary>
	/// The device's "UserInfo" row, created fresh or fetched by DUID; it is reassigned on each
	/// completed lookup.
	/// </summary>
	private ParseObject userInfoParseObject;
	/// <summary>
	/// A new "UserInfoLog" row built on each attempt whose config fetch succeeds, so log rows pile
	/// up as history.
	/// </summary>
	private ParseObject userInfoLogParseObject;
	/// <summary>
	/// Set from the lookup continuation once the saves are started; the next call to LogIfNeeded
	/// takes it, stores today's date and clears it.
	/// </summary>
	private bool isLogged;
	/// <summary>
	/// True from the start of an attempt until either continuation or an early return clears it;
	/// while set, further calls return at once.
	/// </summary>
	private bool isLogging;
	
	/// <summary>
	/// Run when the script is loaded
	/// </summary>
	private void Awake()
	{
		// Every scoreboard display runs a log check, and the checks below decide whether anything
		// is sent.
		GameStateManager.Instance.OnScoreBoardDisplay += HandleOnScoreBoardDisplay;
	}

	/// <summary>
	/// Only forwards the event; all gating happens in LogIfNeeded.
	/// </summary>
	private void HandleOnScoreBoardDisplay()
	{
		LogIfNeeded();
	}

	/// <summary>
	/// Takes three paths: returns at once when a run is going or an attempt is in flight; stores
	/// the date when the previous chain finished; otherwise checks the interval, snapshots all
	/// values, and chains config fetch, log save, lookup and upsert. For a full cycle it needs two
	/// eligible scoreboard displays, one that sends and a later one that stores the date. If the
	/// app exits in between, no date is stored and the next check sends again.
	/// </summary>
	private void LogIfNeeded()
	{
		// Any exception thrown while gathering values ends the method in the empty catch below.
		try
		{
			// Data is collected only between runs, never while one is in progress.
			if (GameStateManager.Instance.IsRunning == true) 
			{
				return;
			}
			if (isLogging == true) 
			{
				return;
			}
			// Set before any async call so that a second scoreboard event arriving before the
			// chain completes returns at the check above.
			isLogging = true;
			// The date is written as day/month/year without zero padding, the same format the
			// parser below splits on. This write has no PlayerPrefs.Save of its own.
			if (isLogged == true)
			{
				DateTime now = DateTime.Now;
				PlayerPrefs.SetString("userInfoLastLoggedDate", now.Day + "/" + now.Month + "/" + now.Year);
				isLogging = false;
				isLogged = false;
				return;
			}
			// Unity returns an empty string for a missing key, so the very first check skips the
			// interval test and logs at once.
			string userInfoLastLoggedDateString = PlayerPrefs.GetString("userInfoLastLoggedDate");
			if (userInfoLastLoggedDateString.Equals(string.Empty) == false)
			{
				// The tokens come out as [day, month, year], so index 2 is the year and index 0
				// the day in the DateTime constructor.
				string[] dateToken = userInfoLastLoggedDateString.Split('/');
				DateTime userInfoLastLoggedDateTime = new DateTime(Convert.ToInt32(dateToken[2]), Convert.ToInt32(dateToken[1]), Convert.ToInt32(dateToken[0]));
				// PlayerPrefs.GetInt gives 0 for a missing key; with no frequency stored,
				// nextLogDate equals the last logged date and today never falls before it.
				// Example: last logged on day d with frequency 3 gives day d+3.
				DateTime nextLogDate = userInfoLastLoggedDateTime.AddDays(PlayerPrefs.GetInt("userInfoLogFrequencyInDays"));
				// Removing the time of day makes the comparison whole-day, matching the date-only
				// value parsed above.
				DateTime now = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
				// Only a date strictly before nextLogDate returns. On day d+3 itself CompareTo
				// gives 0, so logging goes ahead.
				if (now.CompareTo(nextLogDate) < 0) 
				{
					isLogging = false;
					return;
				}
			}
			// An empty value here is replaced below with the platform's device identifier before
			// any Parse call uses it.
			string DUID = PlayerPrefs.GetString("DUID");
			
			// The totals default to "0", as in UpdateArksSpent and UpdateEMPsSpent; the last-spent
			// dates stay empty until something is spent.
			string arksSpentTillDate = PlayerPrefs.GetString("arksSpentTillDate", "0");
			string arksLastSpentDate = PlayerPrefs.GetString("arksLastSpentDate");
			string EMPsSpentTillDate = PlayerPrefs.GetString("EMPsSpentTillDate", "0");
			string EMPsLastSpentDate = PlayerPrefs.GetString("EMPsLastSpentDate");
			// Formatted with the current culture's long date pattern, so the stored text depends
			// on device locale.
			string lastCashPurchaseDate = Metrics.Instance.LastCashPurchaseAt.ToLongDateString();
			ulong numberOfRuns = (ulong)Metrics.Instance.TotalRuns;
			double totalRunLength = Metrics.Instance.RunTime;
			// Guarded against zero runs, where the average is 0. Example: 3 runs with
			// totalRunLength 90.0 give 30.0; the ulong count is widened to double for the
			// division.
			double averageRunLength = (numberOfRuns > 0)?totalRunLength/numberOfRuns:0;
			
			long arksInWallet = Wallet.Instance.CoinCount;
			int EMPsInWallet = Wallet.Instance.HeartCount;

			// The mission id is sent as id + 1, so an id of 0 is reported as "1".
			string missionCount = (MissionManager.Instance.CurrentMission.id + 1).ToString();
			// Carries the selected character's numeric ID; its display name goes out separately as
			// currentCharacter.
			int droneName = CharacterManager.Instance.SelectedCharacter.ID;
			ulong highScore = Metrics.Instance.HighScore;
			string facebookID = PlayerPrefs.GetString("facebookID");
			string deviceModel = SystemInfo.deviceModel;
			string deviceName = SystemInfo.deviceName;
			string graphicsDeviceName = SystemInfo.graphicsDeviceName;
			string graphicsDeviceVendor = SystemInfo.graphicsDeviceVendor;
			string graphicsDeviceVersion = SystemInfo.graphicsDeviceVersion;
			int graphicsMemorySize = SystemInfo.graphicsMemorySize;
			int graphicsShaderLevel = SystemInfo.graphicsShaderLevel;
			int maxTextureSize = SystemInfo.maxTextureSize;
			string noptSupport = SystemInfo.npotSupport.ToString();
			string operatingSystem= SystemInfo.operatingSystem;
			int processorCount= SystemInfo.processorCount;
			string processorType = SystemInfo.processorType;
			int supportedRenderTargetCount = SystemInfo.supportedRenderTargetCount;
			bool supports3DTextures = SystemInfo.supports3DTextures;
			bool supportsAccelerometer = SystemInfo.supportsAccelerometer;
			bool supportsComputeShaders = SystemInfo.supportsComputeShaders;
			bool supportsGyroscope = SystemInfo.supportsGyroscope;
			bool supportsImageEffects = SystemInfo.supportsImageEffects;
			bool supportsInstancing = SystemInfo.supportsInstancing;
			bool supportsLocationService = SystemInfo.supportsLocationService;
			bool supportsRenderTextures = SystemInfo.supportsRenderTextures;
			bool supportsRenderToCubemap = SystemInfo.supportsRenderToCubemap;
			bool supportsShadows = SystemInfo.supportsShadows;
			bool supportsSparseTextures = SystemInfo.supportsSparseTextures;
			int supportsStencil = SystemInfo.supportsStencil;
			bool supportsVibration = SystemInfo.supportsVibration;
			int systemMemorySize = SystemInfo.systemMemorySize;
			string textureFormat = Core.BuildInfo.Instance.GetTextureFormat();
			string buildType = Core.BuildInfo.Instance.GetBuildType();
			string gameVersion = Core.BuildInfo.Instance.GetVersionString();
			int screenResolutionHeight = Screen.currentResolution.height;
			int screenResolutionWidth = Screen.currentResolution.width;
			int screenRefreshRate = Screen.currentResolution.refreshRate;
			float screenDPI = Screen.dpi;
			// These PlayerPrefs keys come from other classes; missing keys read back as an empty
			// string or 0.
			string chosenCity = PlayerPrefs.GetString(CityLeaderboard.PlayerPrefsStrings.CHOSEN_CITY);
			int numberOfFPSRuns = PlayerPrefs.GetInt(Core.FrameRate.PlayerPrefsStrings.NUMBER_OF_FPS_RUNS);
			float maxFPS = PlayerPrefs.GetFloat(Core.FrameRate.PlayerPrefsStrings.MAX_FPS);
			float minFPS = PlayerPrefs.GetFloat(Core.FrameRate.PlayerPrefsStrings.MIN_FPS);
			string iapsBought = Metrics.Instance.IAPSBought;
			
			
			
			long coinsPlaced = Metrics.Instance.CoinsPlaced;
			long coinsPicked = Metrics.Instance.CoinsPicked;

			
			// Builds a comma-separated list of unlocked character names in collection order, and
			// an empty string when none is unlocked. Example: A and C unlocked with B locked gives
			// "A,C". The empty-string check decides whether a comma is needed.
			string charactersUnlocked = string.Empty;
			
			foreach(Character character in CharacterManager.Instance.Characters)
			{
				if(character.IsUnlocked == true)
				{
					if(string.Empty.Equals(charactersUnlocked) == true)
					{
						charactersUnlocked += character.Name;
					}
					else
					{
						charactersUnlocked += "," + character.Name;
					}
				}
			}
			
			// Same comma-joined scheme for unlocked vehicles.
			string vehiclesUnlocked = string.Empty;
			
			foreach(Vehicle vehicle in VehicleManager.Instance.Vehicles)
			{
				if(vehicle.IsUnlocked == true)
				{
					if(string.Empty.Equals(vehiclesUnlocked) == true)
					{
						vehiclesUnlocked += vehicle.Name;
					}
					else
					{
						vehiclesUnlocked += "," + vehicle.Name;
					}
				}
			}

			// Same comma-joined scheme for unlocked helmets.
			string helmetsUnlocked = string.Empty;
			
			foreach(Helmet helmet in HelmetManager.Instance.Helmets)
			{
				if(helmet.IsUnlocked == true)
				{
					if(string.Empty.Equals(helmetsUnlocked) == true)
					{
						helmetsUnlocked += helmet.Name;
					}
					else
					{
						helmetsUnlocked += "," + helmet.Name;
					}
				}
			}

			long helmetsBought = Metrics.Instance.HelmetsBought;
			long helmetsUsed = Metrics.Instance.HelmetsUsed;
			string currentCharacter = CharacterManager.Instance.SelectedCharacter.Name;
			string currentVehicle = VehicleManager.Instance.SelectedVehicle.Name;
			string currentHelmet = HelmetManager.Instance.SelectedHelmet.Name;
			long helmetsInWallet = Wallet.Instance.HelmetCount;
			
			// Captured by the lookup continuation, which assigns the row's stored numberOfRuns to
			// it before that field is overwritten.
			ulong prevNumberOfRuns = 0;
			
			// On the first log the device identifier is saved to PlayerPrefs and read back, so
			// later lookups and rows carry the stored value.
			if (DUID.Equals(string.Empty))
			{
				PlayerPrefs.SetString("DUID", SystemInfo.deviceUniqueIdentifier);
				DUID = PlayerPrefs.GetString("DUID");
			}

			// The config contents are never read; only whether the fetch faulted decides if
			// anything is sent. Every value above was captured as a local beforehand, so the
			// continuations touch only these locals and Parse objects, and the upload reflects the
			// moment of the scoreboard display.
			ParseConfig.GetAsync().ContinueWith((configTask) =>
				{
					if (configTask.IsFaulted == false)
					{
						// A new row is made for every successful attempt, each holding the same
						// field set as the UserInfo row.
						userInfoLogParseObject = new ParseObject("UserInfoLog");
						userInfoLogParseObject.Add("DUID", DUID);
						
						// LogData
						userInfoLogParseObject.Add("arksSpentTillDate", arksSpentTillDate);
						userInfoLogParseObject.Add("arksLastSpentDate", arksLastSpentDate);
						userInfoLogParseObject.Add("EMPsSpentTillDate", EMPsSpentTillDate);
						userInfoLogParseObject.Add("EMPsLastSpentDate", EMPsLastSpentDate);
						userInfoLogParseObject.Add("lastCashPurchaseDate", lastCashPurchaseDate);
						userInfoLogParseObject.Add("numberOfRuns", numberOfRuns);
						userInfoLogParseObject.Add("totalRunLength", totalRunLength);
						userInfoLogParseObject.Add("averageRunLength", averageRunLength);
						userInfoLogParseObject.Add("arksInWallet", arksInWallet);
						userInfoLogParseObject.Add("EMPsInWallet", EMPsInWallet);
						userInfoLogParseObject.Add("missionCount", missionCount);
						userInfoLogParseObject.Add("droneName", droneName);
						userInfoLogParseObject.Add("highScore", highScore);
						userInfoLogParseObject.Add("facebookID", facebookID);
						userInfoLogParseObject.Add("deviceModel", deviceModel);
						userInfoLogParseObject.Add("deviceName", deviceName);
						userInfoLogParseObject.Add("numberOfFPSRuns", numberOfFPSRuns);
						userInfoLogParseObject.Add("maxFPS", maxFPS);
						userInfoLogParseObject.Add("minFPS", minFPS);
						userInfoLogParseObject.Add("graphicsDeviceName", graphicsDeviceName);
						userInfoLogParseObject.Add("graphicsDeviceVendor", graphicsDeviceVendor);
						userInfoLogParseObject.Add("graphicsDeviceVersion", graphicsDeviceVersion);
						userInfoLogParseObject.Add("graphicsMemorySize", graphicsMemorySize);
						userInfoLogParseObject.Add("graphicsShaderLevel", graphicsShaderLevel);
						userInfoLogParseObject.Add("maxTextureSize", maxTextureSize);
						userInfoLogParseObject.Add("noptSupport", noptSupport);
						userInfoLogParseObject.Add("operatingSystem", operatingSystem);
						userInfoLogParseObject.Add("processorCount", processorCount);
						userInfoLogParseObject.Add("processorType", processorType);
						userInfoLogParseObject.Add("supportedRenderTargetCount", supportedRenderTargetCount);
						userInfoLogParseObject.Add("supports3DTextures", supports3DTextures);
						userInfoLogParseObject.Add("supportsAccelerometer", supportsAccelerometer);
						userInfoLogParseObject.Add("supportsComputeShaders", supportsComputeShaders);
						userInfoLogParseObject.Add("supportsGyroscope", supportsGyroscope);
						userInfoLogParseObject.Add("supportsImageEffects", supportsImageEffects);
						userInfoLogParseObject.Add("supportsInstancing", supportsInstancing);
						userInfoLogParseObject.Add("supportsLocationService", supportsLocationService);
						userInfoLogParseObject.Add("supportsRenderTextures", supportsRenderTextures);
						userInfoLogParseObject.Add("supportsRenderToCubemap", supportsRenderToCubemap);
						userInfoLogParseObject.Add("supportsShadows", supportsShadows);
						userInfoLogParseObject.Add("supportsSparseTextures", supportsSparseTextures);
						userInfoLogParseObject.Add("supportsStencil", supportsStencil);
						userInfoLogParseObject.Add("supportsVibration", supportsVibration);
						userInfoLogParseObject.Add("systemMemorySize", systemMemorySize);
						userInfoLogParseObject.Add("textureFormat", textureFormat);
						userInfoLogParseObject.Add("buildType", buildType);
						userInfoLogParseObject.Add("gameVersion", gameVersion);
						userInfoLogParseObject.Add("resolutionHeight", screenResolutionHeight);
						userInfoLogParseObject.Add("resolutionWidth", screenResolutionWidth);
						userInfoLogParseObject.Add("screenRefreshRate", screenRefreshRate);
						userInfoLogParseObject.Add("screenDPI", screenDPI);
						userInfoLogParseObject.Add("chosenCity", chosenCity);
						userInfoLogParseObject.Add("coinsPlaced", coinsPlaced);
						userInfoLogParseObject.Add("coinsPicked", coinsPicked);
						userInfoLogParseObject.Add("charactersUnlocked", charactersUnlocked);
						userInfoLogParseObject.Add("vehiclesUnlocked", vehiclesUnlocked);
						userInfoLogParseObject.Add("helmetsUnlocked", helmetsUnlocked);
						userInfoLogParseObject.Add("helmetsBought", helmetsBought);
						userInfoLogParseObject.Add("helmetsUsed", helmetsUsed);
						userInfoLogParseObject.Add("currentCharacter", currentCharacter);
						userInfoLogParseObject.Add("currentVehicle", currentVehicle);
						userInfoLogParseObject.Add("currentHelmet", currentHelmet);
						userInfoLogParseObject.Add("helmetsInWallet", helmetsInWallet);
						userInfoLogParseObject.Add("iapsBought", iapsBought);
						// The save is started without waiting, and the lookup below runs
						// regardless of how it turns out.
						userInfoLogParseObject.SaveAsync();
							
						// Looks for this device's existing row by the DUID captured above.
						var userInfoTable = ParseObject.GetQuery("UserInfo")
							.WhereEqualTo("DUID", DUID);
						
						userInfoTable.FirstAsync().ContinueWith(userInfoTask => 
					    {
							// Any fault of the lookup leads to creating a new row, whether the
							// cause was no matching row or a failed request.
							if (userInfoTask.IsFaulted)
							{
								// Add is used here because the object is brand new and has none of
								// these keys yet.
								userInfoParseObject = new ParseObject("UserInfo");
								userInfoParseObject.Add("DUID", DUID);
								userInfoParseObject.Add("arksSpentTillDate", arksSpentTillDate);
								userInfoParseObject.Add("arksLastSpentDate", arksLastSpentDate);
								userInfoParseObject.Add("EMPsSpentTillDate", EMPsSpentTillDate);
								userInfoParseObject.Add("EMPsLastSpentDate", EMPsLastSpentDate);
								userInfoParseObject.Add("lastCashPurchaseDate", lastCashPurchaseDate);
								userInfoParseObject.Add("numberOfRuns", numberOfRuns);
								userInfoParseObject.Add("totalRunLength", totalRunLength);
								userInfoParseObject.Add("averageRunLength", averageRunLength);
								userInfoParseObject.Add("arksInWallet", arksInWallet);
								userInfoParseObject.Add("EMPsInWallet", EMPsInWallet);
								userInfoParseObject.Add("missionCount", missionCount);
								userInfoParseObject.Add("droneName", droneName);
								userInfoParseObject.Add("highScore", highScore);
								userInfoParseObject.Add("facebookID", facebookID);
								userInfoParseObject.Add("deviceModel", deviceModel);
								userInfoParseObject.Add("deviceName", deviceName);
								userInfoParseObject.Add("numberOfFPSRuns", numberOfFPSRuns);
								userInfoParseObject.Add("maxFPS", maxFPS);
								userInfoParseObject.Add("minFPS", minFPS);
								userInfoParseObject.Add("graphicsDeviceName", graphicsDeviceName);
								userInfoParseObject.Add("graphicsDeviceVendor", graphicsDeviceVendor);
								userInfoParseObject.Add("graphicsDeviceVersion", graphicsDeviceVersion);
								userInfoParseObject.Add("graphicsMemorySize", graphicsMemorySize);
								userInfoParseObject.Add("graphicsShaderLevel", graphicsShaderLevel);
								userInfoParseObject.Add("maxTextureSize", maxTextureSize);
								userInfoParseObject.Add("noptSupport", noptSupport);
								userInfoParseObject.Add("operatingSystem", operatingSystem);
								userInfoParseObject.Add("processorCount", processorCount);
								userInfoParseObject.Add("processorType", processorType);
								userInfoParseObject.Add("supportedRenderTargetCount", supportedRenderTargetCount);
								userInfoParseObject.Add("supports3DTextures", supports3DTextures);
								userInfoParseObject.Add("supportsAccelerometer", supportsAccelerometer);
								userInfoParseObject.Add("supportsComputeShaders", supportsComputeShaders);
								userInfoParseObject.Add("supportsGyroscope", supportsGyroscope);
								userInfoParseObject.Add("supportsImageEffects", supportsImageEffects);
								userInfoParseObject.Add("supportsInstancing", supportsInstancing);
								userInfoParseObject.Add("supportsLocationService", supportsLocationService);
								userInfoParseObject.Add("supportsRenderTextures", supportsRenderTextures);
								userInfoParseObject.Add("supportsRenderToCubemap", supportsRenderToCubemap);
								userInfoParseObject.Add("supportsShadows", supportsShadows);
								userInfoParseObject.Add("supportsSparseTextures", supportsSparseTextures);
								userInfoParseObject.Add("supportsStencil", supportsStencil);
								userInfoParseObject.Add("supportsVibration", supportsVibration);
								userInfoParseObject.Add("systemMemorySize", systemMemorySize);
								userInfoParseObject.Add("textureFormat", textureFormat);
								userInfoParseObject.Add("buildType", buildType);
								userInfoParseObject.Add("gameVersion", gameVersion);
								userInfoParseObject.Add("resolutionHeight", screenResolutionHeight);
								userInfoParseObject.Add("resolutionWidth", screenResolutionWidth);
								userInfoParseObject.Add("screenRefreshRate", screenRefreshRate);
								userInfoParseObject.Add("screenDPI", screenDPI);
								userInfoParseObject.Add("chosenCity", chosenCity);
								userInfoParseObject.Add("coinsPlaced", coinsPlaced);
								userInfoParseObject.Add("coinsPicked", coinsPicked);
								userInfoParseObject.Add("charactersUnlocked", charactersUnlocked);
								userInfoParseObject.Add("vehiclesUnlocked", vehiclesUnlocked);
								userInfoParseObject.Add("helmetsUnlocked", helmetsUnlocked);
								userInfoParseObject.Add("helmetsBought", helmetsBought);
								userInfoParseObject.Add("helmetsUsed", helmetsUsed);
								userInfoParseObject.Add("currentCharacter", currentCharacter);
								userInfoParseObject.Add("currentVehicle", currentVehicle);
								userInfoParseObject.Add("currentHelmet", currentHelmet);
								userInfoParseObject.Add("helmetsInWallet", helmetsInWallet);
								userInfoParseObject.Add("iapsBought", iapsBought);
								userInfoParseObject.SaveAsync();
							}
							else
							{
								// On an existing row, fields are replaced through the indexer,
								// since ParseObject.Add is meant for keys not yet present.
								userInfoParseObject = userInfoTask.Result;
								userInfoParseObject["arksSpentTillDate"] = arksSpentTillDate;
								userInfoParseObject["arksLastSpentDate"] = arksLastSpentDate;
								userInfoParseObject["EMPsSpentTillDate"] = EMPsSpentTillDate;
								userInfoParseObject["EMPsLastSpentDate"] = EMPsLastSpentDate;
								userInfoParseObject["lastCashPurchaseDate"] = lastCashPurchaseDate;
								prevNumberOfRuns = userInfoParseObject.Get<ulong>("numberOfRuns");
								userInfoParseObject["numberOfRuns"] = numberOfRuns;
								userInfoParseObject["totalRunLength"] = totalRunLength;
								userInfoParseObject["averageRunLength"] = averageRunLength;
								userInfoParseObject["arksInWallet"] = arksInWallet;
								userInfoParseObject["EMPsInWallet"] = EMPsInWallet;
								userInfoParseObject["missionCount"] = missionCount;
								userInfoParseObject["droneName"] = droneName;
								userInfoParseObject["highScore"] = highScore;
								userInfoParseObject["facebookID"] = facebookID;
								userInfoParseObject["deviceModel"] = deviceModel;
								userInfoParseObject["deviceName"] = deviceName;
								userInfoParseObject["numberOfFPSRuns"] = numberOfFPSRuns;
								userInfoParseObject["maxFPS"] = maxFPS;
								userInfoParseObject["minFPS"] = minFPS;
								userInfoParseObject["graphicsDeviceName"] = graphicsDeviceName;
								userInfoParseObject["graphicsDeviceVendor"] = graphicsDeviceVendor;
								userInfoParseObject["graphicsDeviceVersion"] = graphicsDeviceVersion;
								userInfoParseObject["graphicsMemorySize"] = graphicsMemorySize;
								userInfoParseObject["graphicsShaderLevel"] = graphicsShaderLevel;
								userInfoParseObject["maxTextureSize"] = maxTextureSize;
								userInfoParseObject["noptSupport"] = noptSupport;
								userInfoParseObject["operatingSystem"] = operatingSystem;
								userInfoParseObject["processorCount"] = processorCount;
								userInfoParseObject["processorType"] = processorType;
								userInfoParseObject["supportedRenderTargetCount"] = supportedRenderTargetCount;
								userInfoParseObject["supports3DTextures"] = supports3DTextures;
								userInfoParseObject["supportsAccelerometer"] = supportsAccelerometer;
								userInfoParseObject["supportsComputeShaders"] = supportsComputeShaders;
								userInfoParseObject["supportsGyroscope"] = supportsGyroscope;
								userInfoParseObject["supportsImageEffects"] = supportsImageEffects;
								userInfoParseObject["supportsInstancing"] = supportsInstancing;
								userInfoParseObject["supportsLocationService"] = supportsLocationService;
								userInfoParseObject["supportsRenderTextures"] = supportsRenderTextures;
								userInfoParseObject["supportsRenderToCubemap"] = supportsRenderToCubemap;
								userInfoParseObject["supportsShadows"] = supportsShadows;
								userInfoParseObject["supportsSparseTextures"] = supportsSparseTextures;
								userInfoParseObject["supportsStencil"] = supportsStencil;
								userInfoParseObject["supportsVibration"] = supportsVibration;
								userInfoParseObject["systemMemorySize"] = systemMemorySize;
								userInfoParseObject["textureFormat"] = textureFormat;
								userInfoParseObject["buildType"] = buildType;
								userInfoParseObject["gameVersion"] = gameVersion;
								userInfoParseObject["resolutionHeight"] = screenResolutionHeight;
								userInfoParseObject["resolutionWidth"] = screenResolutionWidth;
								userInfoParseObject["screenRefreshRate"] = screenRefreshRate;
								userInfoParseObject["screenDPI"] = screenDPI;
								userInfoParseObject["chosenCity"] = chosenCity;
								userInfoParseObject["coinsPlaced"] = coinsPlaced;
								userInfoParseObject["coinsPicked"] = coinsPicked;
								userInfoParseObject["charactersUnlocked"] = charactersUnlocked;
								userInfoParseObject["vehiclesUnlocked"] = vehiclesUnlocked;
								userInfoParseObject["helmetsUnlocked"] = helmetsUnlocked;
								userInfoParseObject["helmetsBought"] = helmetsBought;
								userInfoParseObject["helmetsUsed"] = helmetsUsed;
								userInfoParseObject["currentCharacter"] = currentCharacter;
								userInfoParseObject["currentVehicle"] = currentVehicle;
								userInfoParseObject["currentHelmet"] = currentHelmet;
								userInfoParseObject["helmetsInWallet"] = helmetsInWallet;
								userInfoParseObject["iapsBought"] = iapsBought;
								// Like the other saves, started without waiting; neither branch
								// checks its outcome.
								userInfoParseObject.SaveAsync();
							}
							// Both flags change right after the save is started, not when it
							// finishes, so the next eligible scoreboard display stores the date.
							isLogging = false;
							isLogged = true;
						});
					}
					else
					{
						// On a faulted config fetch only isLogging is cleared; isLogged stays
						// false, so no date is stored and the next scoreboard display tries again.
						isLogging = false;
					}
				});
		}
		catch(Exception)
		{
		}
	}
	
	/// <summary>
	/// Adds to a running total kept as a decimal string and stores the spend date as
	/// day/month/year. Example: stored "120" plus 30 becomes "150". A non-numeric stored value
	/// makes Convert.ToInt64 throw.
	/// </summary>
	public void UpdateArksSpent(long arksSpent)
	{
		long spentSoFar = Convert.ToInt64(PlayerPrefs.GetString("arksSpentTillDate", "0")) + arksSpent;
		PlayerPrefs.SetString("arksSpentTillDate", spentSoFar.ToString());
		DateTime currentDate = DateTime.Now;
		PlayerPrefs.SetString("arksLastSpentDate", currentDate.Day.ToString() + "/" + currentDate.Month.ToString() + "/" + currentDate.Year.ToString());
		// Flushes at once so the total survives an app exit before Unity's own save.
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// Same bookkeeping as UpdateArksSpent, under the EMPs keys that LogIfNeeded also reads.
	/// </summary>
	public void UpdateEMPsSpent(long EMPsSpent)
	{
		long spentSoFar = Convert.ToInt64(PlayerPrefs.GetString("EMPsSpentTillDate", "0")) + EMPsSpent;
		PlayerPrefs.SetString("EMPsSpentTillDate", spentSoFar.ToString());
		DateTime currentDate = DateTime.Now;
		PlayerPrefs.SetString("EMPsLastSpentDate", currentDate.Day.ToString() + "/" + currentDate.Month.ToString() + "/" + currentDate.Year.ToString());
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// Adds one to the stored run count and the given length to the stored total, both kept as
	/// strings. Example: "4" and "200" with a run of 50 become "5" and "250". LogIfNeeded takes its
	/// run figures from Metrics, not from these keys.
	/// </summary>
	public void UpdateRuns(ulong runLenght)
	{
		ulong runsSoFar = (Convert.ToUInt64(PlayerPrefs.GetString("numberOfRuns", "0"))) + 1;
		PlayerPrefs.SetString("numberOfRuns", runsSoFar.ToString());
		ulong runLenghtSoFar = (Convert.ToUInt64(PlayerPrefs.GetString("totalRunLength", "0"))) + runLenght;
		PlayerPrefs.SetString("totalRunLength", runLenghtSoFar.ToString());
		
		// Writes both updated values to disk in one flush.
		PlayerPrefs.Save();
	}
}
