/*
 * Builds the game's missions from comma-separated strings, saves them in PlayerPrefs, and routes
 * gameplay counts to them. Awake registers the accepted task type names. On first launch it seeds
 * 25 default missions, then rebuilds the missions from PlayerPrefs. UpdateMissions later replaces
 * them with a set read from a ParseConfig, and ValidateParseData can check that set beforehand.
 * Gameplay code reports progress through the Track methods, which pass a type name and a number to
 * the base class's UpdateMission. Mission rewards either raise a saved coin multiplier or open a
 * mystery box, and TriggerRewarsChainReaction pays out the rewards that have built up.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Core;
using Core.Missions;
using Parse;

public class MissionManager : Core.Missions.MissionManagerBase {
	
	
	/// <summary>
	/// PlayerPrefs keys. RAW_MISSION is a prefix with the mission key appended, so mission "3" is
	/// stored under MissionManager.RawMission.3. RAW_MISSION_COUNT says how many of those keys to
	/// read back.
	/// </summary>
	public class PlayerPrefsStrings {
		public const string RAW_MISSION_COUNT = "MissionManager.RawMissionCount";
		public const string RAW_MISSION = "MissionManager.RawMission.";
		public const string REWARD_COIN_MULTIPLIER = "MissionManager.Reward.CoinMultiplier";
		public const string REWARD_MYSTERY_BOX = "MissionManager.Reward.MysteryBox";
	}
	
	public GameObject mysteryBox;
	/// <summary>
	/// Set by Awake, or by the Instance getter when no component exists yet.
	/// </summary>
	private static MissionManager instance;
	private MissionManager(){ }
	/// <summary>
	/// The order matters. The type names must be present before any validation. First-launch
	/// seeding must write PlayerPrefs before the load below reads them. NR_TASKS_PER_MISSION must
	/// be 3 before CreateObjectsFromRaw runs its task loop.
	/// </summary>
	private void Awake() {
		instance = this;
		
		if (null == mysteryBox) {

		}

		// ValidateParseData accepts only these names.
		taskTypes.Clear();
		taskTypes.Add("Jump");
		taskTypes.Add("Slide");
		taskTypes.Add("EnableHelmet");
		taskTypes.Add("CollectCoins");
		taskTypes.Add("CollectMagnets");
		taskTypes.Add("UseHelmetWithoutCrashing");
		taskTypes.Add("DodgeBarriers");
		taskTypes.Add("SkipTask");
		taskTypes.Add("SlideAndDestroyObstacles");
		taskTypes.Add("TakeFlyOvers");
		taskTypes.Add("UseHearts");
		taskTypes.Add("HitThief");
		taskTypes.Add("NewHighScore");
		taskTypes.Add("MoveLeft");
		taskTypes.Add("MoveRight");
		taskTypes.Add("BuyHelmet");
		taskTypes.Add("SlideUnderTrailer");
		taskTypes.Add("CrashWithHelmet");
		taskTypes.Add("Score");
		taskTypes.Add("CollectHearts");
		taskTypes.Add("UpgradeMagnetToLevel");
		taskTypes.Add("UpgradeFlyOverToLevel");
		taskTypes.Add("UnlockedCharacters");
		taskTypes.Add("UnlockedVehicles");
		taskTypes.Add("UpgradeHelmetsToLevel");
		taskTypes.Add("UnlockedHelmets");
		taskTypes.Add("UseSaveMe");
		taskTypes.Add("SlideUnderCop");
		taskTypes.Add("SpendCoins");
		taskTypes.Add("AcquireHelmets");

		// The Installed flag is 0 only until the defaults have been seeded once, so the 25 default
		// missions are written a single time per install.
		if (PlayerPrefs.GetInt( "MissionManager.Installed", 0) == 0 ) {
			OnGameFirstLaunch();
			PlayerPrefs.SetInt( "MissionManager.Installed", 1 );
			PlayerPrefs.Save();
		}
		NR_TASKS_PER_MISSION = 3;
		// CreateObjectsFromRaw clears the mission list first, so this rebuild replaces whatever
		// OnGameFirstLaunch built above with the set just stored.
		CreateObjectsFromRaw( LoadRawMissionsFromPlayerPrefs() );
		base.Awake();
	
	}
	private void Start() {	
		// After Awake has stored the flag as 1, this check finds 1 and does nothing.
		if (PlayerPrefs.GetInt( "MissionManager.Installed", 0) == 0 ) {
			OnGameFirstLaunch();
			PlayerPrefs.SetInt( "MissionManager.Installed", 1);
			PlayerPrefs.Save();
		}
		// Each handler recounts the total rather than adding 1, so the tasks receive the full
		// unlocked count. For example, a third character unlock passes 3.
		Singleton<CharacterManager>.Instance.OnCharacterUnlock += HandleOnCharacterUnlock;
		Singleton<VehicleManager>.Instance.OnVehicleUnlock    += HandleOnVehicleUnlock;
		Singleton<HelmetManager>.Instance.OnHelmetUnlock      += HandleOnHelmetUnlock;
	}
	private void HandleOnCharacterUnlock (Character character) 
	{ CharactersUnlocked(); }
	private void HandleOnVehicleUnlock(Vehicle vehicle) 
	{ VehiclesUnlocked(); }
	private void HandleOnHelmetUnlock (Helmet helmet) 
	{ HelmetsUnlocked(); }
	/// <summary>
	/// Public so it can be called directly. MarkAlreadyFinishedTasksAsComplete uses it to report
	/// counts that existed before any unlock event fired.
	/// </summary>
	public void CharactersUnlocked() {
		TrackUnlockedCharacters(Singleton<CharacterManager>.Instance.UnlockedCharactersCount());
	}
	public void VehiclesUnlocked() {
		TrackUnlockedVehicles(Singleton<VehicleManager>.Instance.UnlockedVehiclesCount());
	}
	public void HelmetsUnlocked () {
		TrackUnlockedHelmets(Singleton<HelmetManager>.Instance.UnlockedHelmetsCount());
	}
	/// <summary>
	/// Rebuilds the keys "0" to "n-1" as strings, matching the layout WriteRawMissionsToPlayerPrefs
	/// stores. A stored count of 0 yields an empty dictionary, and so no missions.
	/// </summary>
	private Dictionary<string,string> LoadRawMissionsFromPlayerPrefs() {
		Dictionary<string,string> missionsRaw = new Dictionary<string, string>();
		int nrMissions = PlayerPrefs.GetInt( PlayerPrefsStrings.RAW_MISSION_COUNT, 0 );
		
		for(int i=0 ; i<nrMissions ; i++) {
			missionsRaw.Add(i.ToString() , PlayerPrefs.GetString( PlayerPrefsStrings.RAW_MISSION + i.ToString() ) );
		}
		
		return missionsRaw;
	}
	
	/// <summary>
	/// Writes the count, then one string per key. If a set of 25 is replaced by a set of 10, keys
	/// 10 to 24 stay in PlayerPrefs. They are not read, because loading stops at the stored count
	/// of 10.
	/// </summary>
	private void WriteRawMissionsToPlayerPrefs( Dictionary<string,string> missionsRaw ) {
		if(missionsRaw==null) {
			throw new System.ArgumentNullException("missionsRaw");
		} 
		PlayerPrefs.SetInt( PlayerPrefsStrings.RAW_MISSION_COUNT , missionsRaw.Count );
		foreach(KeyValuePair<string,string> missionRaw in missionsRaw) {
			PlayerPrefs.SetString( PlayerPrefsStrings.RAW_MISSION + missionRaw.Key , missionRaw.Value );
		}
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// Returns false at the first problem it finds, and true only when every mission passes every
	/// check.
	/// </summary>
	public bool ValidateParseData( ParseConfig gameConfig ) { 
		if(gameConfig==null) {
			throw new ArgumentNullException("gameConfig");
		}
		Dictionary<string,string> missionsRaw = gameConfig.Get< Dictionary<string,string> >("Missions");
		
		// are the keys in sequence starting at zero without gaps
		
		int expectedKey = 0;
		// Relies on the dictionary's enumeration order. Keys "0","1","3" fail at "3". Keys "1","0"
		// fail at once, because the first key must be "0".
		foreach(KeyValuePair<string,string> missionRaw in missionsRaw) {
			if( missionRaw.Key.Equals( expectedKey.ToString() ) ) {
				expectedKey++;
			}
			else {
				return false;
			}
		}
		
		// check mission string format
		
		char sep = ',';
		foreach(KeyValuePair<string,string> missionRaw in missionsRaw) {
			
			// An empty field fails the check. For example, "a,,b" splits into "a", "" and "b", and
			// a trailing comma also leaves an empty last field.
			string[] values = missionRaw.Value.Split(sep);
			
			foreach(string tmpStr in values) {
				if(values.Equals(string.Empty) || tmpStr.Equals(string.Empty)) {
					return false;
				}
			}
			// The mission builder reads 19 fields, so a shorter value is refused.
			if(values.Length < 19) {
				return false;
			}
			// Task k starts at field 6k, so its type sits at 6k+1: fields 1, 7 and 13 for tasks 0,
			// 1 and 2.
			if(!IsValidTaskType(values[1])) {
				return false;
			}
			if(!IsValidTaskType(values[7])) {
				return false;
			}
			if(!IsValidTaskType(values[13])) {
				return false;
			}
		}
		
		// Goals, update types, one-run flags, skip costs and reward names are not checked here.
		// They are checked only when CreateObjectsFromRaw parses them and throws.
		return true;
	}
	
	private bool IsValidTaskType(string taskType) {
		foreach(string str in taskTypes) {
			if(str.Equals(taskType)) {
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// During the tutorial the call returns before the null check, so a null config is ignored
	/// there. The objects are built before the write, so if parsing throws, PlayerPrefs still hold
	/// the previous set and the next Awake loads that set.
	/// </summary>
	public void UpdateMissions( ParseConfig gameConfig ) {
		if(Singleton<GameStateManager>.Instance.InTutorial == true) {
			return;
		}
		if(gameConfig==null) {
			throw new ArgumentNullException("gameConfig");
		}
		Dictionary<string,string> missionsRaw = gameConfig.Get< Dictionary<string,string> >("Missions");
		
		CreateObjectsFromRaw( missionsRaw );
		
		WriteRawMissionsToPlayerPrefs( missionsRaw );
	}
	
	/// <summary>
	/// Seeds keys "0" to "24", which passes the no-gap key rule. Mission "0" traced: task 0 is
	/// "Jump 3 times", type Jump, goal 3, Increment, not in one run, skip cost 200. Tasks 1 and 2
	/// follow in fields 6 to 17, and field 18 grants both rewards.
	/// </summary>
	public void OnGameFirstLaunch() {
		
		Dictionary<string,string> missionsRaw = new Dictionary<string,string>();
		
		missionsRaw.Add("0","Jump 3 times,Jump,3,Increment,FALSE,200,Move left 3 times,MoveLeft,3,Increment,FALSE,200,Get a score of 3500 in one run,Score,3500,Overwrite,TRUE,200,CoinMultiplier:MysteryBox");
		missionsRaw.Add("1","Slide 3 times,Slide,3,Increment,FALSE,300,Move right 3 times,MoveRight,3,Increment,FALSE,300,Collect 50 coins,CollectCoins,50,Increment,FALSE,300,CoinMultiplier:MysteryBox");
		missionsRaw.Add("2","Enable a Helmet,EnableHelmet,1,Increment,FALSE,400,Take a flyover,TakeFlyOvers,1,Increment,FALSE,400,Collect a Magnet,CollectMagnets,1,Increment,FALSE,400,CoinMultiplier:MysteryBox");
		missionsRaw.Add("3","Collect 75 coins,CollectCoins,75,Increment,FALSE,500,Continue running after a crash,UseSaveMe,1,Increment,FALSE,500,Collect a Heart,CollectHearts,1,Increment,FALSE,500,CoinMultiplier:MysteryBox");
		missionsRaw.Add("4","Collect 2 Magnets,CollectMagnets,2,Increment,FALSE,600,Buy 2 Helmets,BuyHelmet,2,Increment,FALSE,600,Collect 100 Coins,CollectCoins,100,Increment,FALSE,600,CoinMultiplier:MysteryBox");
		missionsRaw.Add("5","Use a helmet without crashing,UseHelmetWithoutCrashing,1,Increment,FALSE,700,Spend 500 Coins,SpendCoins,500,Increment,FALSE,700,Beat X's score of 5000,Score,5001,Overwrite,TRUE,700,CoinMultiplier:MysteryBox");
		missionsRaw.Add("6","Dodge 50 barriers in one run,DodgeBarriers,50,Increment,TRUE,800,Slide under cop 10 times in one run,SlideUnderCop,10,Increment,TRUE,800,Upgrade magnet powerup to level 2,UpgradeMagnetToLevel,2,Overwrite,FALSE,900,CoinMultiplier:MysteryBox");
		missionsRaw.Add("7","Collect 300 coins,CollectCoins,300,Increment,FALSE,900,Slide and destroy 5 obstacles,SlideAndDestroyObstacles,5,Increment,FALSE,900,Get a Score of 6500 in one run,Score,6500,Overwrite,TRUE,900,CoinMultiplier:MysteryBox");
		missionsRaw.Add("8","Use Skip Task once,SkipTask,1,Increment,FALSE,1000,Crash with the Helmet 5 times,CrashWithHelmet,5,Increment,FALSE,1000,Spend 750 coins,SpendCoins,750,Increment,FALSE,1000,CoinMultiplier:MysteryBox");
		missionsRaw.Add("9","Use 2 Helmets in one run,EnableHelmet,2,Increment,TRUE,1100,Collect 5 Magnets,CollectMagnets,5,Increment,FALSE,1100,Upgrade flyover to level 2,UpgradeFlyOverToLevel,2,Overwrite,FALSE,900,CoinMultiplier:MysteryBox");
		missionsRaw.Add("10","Slide and destroy 10 obstacles,SlideAndDestroyObstacles,10,Increment,FALSE,1200,Jump 15 times in one run,Jump,15,Increment,TRUE,1200,Have 3 unlocked characters,UnlockedCharacters,3,Overwrite,FALSE,2800,CoinMultiplier:MysteryBox");
		missionsRaw.Add("11","Dodge 100 barriers in one run,DodgeBarriers,100,Increment,TRUE,1300,Use 2 Hearts,UseHearts,2,Increment,FALSE,1300,Collect 1000 Coins,CollectCoins,1000,Increment,FALSE,1300,CoinMultiplier:MysteryBox");
		missionsRaw.Add("12","Slide and destroy 20 obstacles,SlideAndDestroyObstacles,20,Increment,FALSE,1400,Buy 10 Helmets,BuyHelmet,10,Increment,FALSE,1400,Upgrade Helmets to level 2,UpgradeHelmetsToLevel,2,Overwrite,FALSE,900,CoinMultiplier:MysteryBox");
		missionsRaw.Add("13","Collect 4 Magnets in one run,CollectMagnets,4,Increment,TRUE,1500,Use 10 Helmets without crashing,UseHelmetWithoutCrashing,10,Increment,FALSE,1500,Have 2 unlocked vehicles,UnlockedVehicles,2,Overwrite,FALSE,6500,CoinMultiplier:MysteryBox");
		missionsRaw.Add("14","Use 3 Helmets in one run,EnableHelmet,3,Increment,TRUE,1600,Collect 10 Magnets,CollectMagnets,10,Increment,FALSE,1600,Get a score of 25000 in one run,Score,25000,Overwrite,TRUE,1600,CoinMultiplier:MysteryBox");
		missionsRaw.Add("15","Use 3 Hearts,UseHearts,3,Increment,FALSE,1700,Buy 15 Helmets,BuyHelmet,15,Increment,FALSE,1700,Upgrade Magnet to level 3,UpgradeMagnetToLevel,3,Overwrite,FALSE,4700,CoinMultiplier:MysteryBox");
		missionsRaw.Add("16","Slide and destroy 30 obstacles,SlideAndDestroyObstacles,30,Increment,FALSE,1800,Take flyover 5 times,TakeFlyOvers,5,Increment,FALSE,1800,Collect 4000 Coins,CollectCoins,4000,Increment,FALSE,1800,CoinMultiplier:MysteryBox");
		missionsRaw.Add("17","Use 2 Hearts,UseHearts,2,Increment,FALSE,1900,Slide under cop 30 times,SlideUnderCop,30,Increment,FALSE,1900,Upgrade flyover to level 3,UpgradeFlyOverToLevel,3,Overwrite,FALSE,4700,CoinMultiplier:MysteryBox");
		missionsRaw.Add("18","Dodge 150 barriers,DodgeBarriers,150,Increment,FALSE,2000,Use Skip Task Once,SkipTask,1,Increment,FALSE,2000,Get a Score of 30000 in one run,Score,30000,Overwrite,TRUE,2000,CoinMultiplier:MysteryBox");
		missionsRaw.Add("19","Use 5 Hearts,UseHearts,5,Increment,FALSE,2100,Collect 15 Magnets,CollectMagnets,15,Increment,FALSE,2100,Upgrade Helmets to level 3,UpgradeHelmetsToLevel,3,Overwrite,FALSE,4700,CoinMultiplier:MysteryBox");
		missionsRaw.Add("20","Slide under cop 30 times in one run,SlideUnderCop,30,Increment,TRUE,2200,Acquire 20 Helmets,AcquireHelmets,20,Increment,FALSE,2200,Have 3 unlocked vehicles,UnlockedVehicles,3,Overwrite,FALSE,13000,CoinMultiplier:MysteryBox");
		missionsRaw.Add("21","Slide and destroy 100 obstacles,SlideAndDestroyObstacles,100,Increment,FALSE,2300,Use 10 Hearts,UseHearts,10,Increment,FALSE,2300,Upgrade Magnet to level 4,UpgradeMagnetToLevel,4,Overwrite,FALSE,13000,CoinMultiplier:MysteryBox");
		missionsRaw.Add("22","Ride the flyover 5 times in one run,TakeFlyOvers,5,Increment,TRUE,2400,Have 4 unlocked characters,UnlockedCharacters,4,Overwrite,FALSE,9000,Buy 30 Helmets,BuyHelmet,30,Increment,FALSE,2400,CoinMultiplier:MysteryBox");
		missionsRaw.Add("23","Beat your own High Score!,NewHighScore,1,Increment,FALSE,2500,Slide under cop 50 times,SlideUnderCop,50,Increment,FALSE,2500,Have 4 unlocked vehicles,UnlockedVehicles,4,Overwrite,FALSE,13000,CoinMultiplier:MysteryBox");
		missionsRaw.Add("24","Use 15 Hearts,UseHearts,15,Increment,FALSE,2600,Collect 20 Magnets,CollectMagnets,20,Increment,FALSE,2600,Have 5 unlocked characters,UnlockedCharacters,5,Overwrite,FALSE,13000,CoinMultiplier:MysteryBox");
		
		CreateObjectsFromRaw( missionsRaw );
		
		// The multiplier starts at 1, and each granted CoinMultiplier reward adds 1 to it.
		PlayerPrefs.SetInt( PlayerPrefsStrings.REWARD_COIN_MULTIPLIER, 1 );
		
		WriteRawMissionsToPlayerPrefs( missionsRaw );
		
		base.OnGameFirstLaunch();
	}
	
	/// <summary>
	/// Rebuilds every Mission from raw strings. Each value holds 19 comma-separated fields: three
	/// tasks of six fields each (description, type, goal, update type, one-run flag, skip cost),
	/// then field 18 with reward names joined by ':'. Any existing missions are discarded first.
	/// </summary>
	private void CreateObjectsFromRaw( Dictionary<string,string> missionsRaw ) {
		if( missionsRaw == null ){
			throw new ArgumentNullException("missionsRaw");
		}
		
		missions.Clear();
		
		char delimiter = ',';
		char rewardDelimiter = ':';

		foreach(KeyValuePair<string,string> currentRaw in missionsRaw) {
			
			// Splitting on ',' means a description cannot contain a comma. One extra comma shifts
			// every later field, and the parse then throws or reads the wrong values.
			string[] tmpStrs = currentRaw.Value.Split(delimiter);
			
			List<Task> tasks = new List<Task>();
			List<Reward> rewards = new List<Reward>();
			
			// stringClimb walks six fields per task. Task 0 reads fields 0 to 5, task 1 reads 6 to
			// 11, and task 2 reads 12 to 17.
			int currentTask = 0;
			int stringClimb = 0;
			// The parse needs NR_TASKS_PER_MISSION * 6 fields before index 18. With 3 tasks,
			// fields 0 to 17 are consumed. A shorter value throws IndexOutOfRangeException, and a
			// non-numeric goal or skip cost throws FormatException.
			while(currentTask<NR_TASKS_PER_MISSION) {
				
				string tmpDescr = tmpStrs[stringClimb++];
				string tmpType  = tmpStrs[stringClimb++];
				long   tmpGoal  = long.Parse(tmpStrs[stringClimb++]);
				Task.UpdateType tmpUpdateType;
				
				// This comparison is case-sensitive, so only the exact enum names "Increment" and
				// "Overwrite" are accepted.
				if( Task.UpdateType.Increment.ToString().Equals(tmpStrs[stringClimb]) ) {
					tmpUpdateType = Task.UpdateType.Increment ;
				} 
				else if( Task.UpdateType.Overwrite.ToString().Equals(tmpStrs[stringClimb]) ) {
					tmpUpdateType = Task.UpdateType.Overwrite ;
				}
				else {
					throw new ArgumentException("Core.Missions.Task.UpdateType");
				}
				
				stringClimb++;
				bool tmpInOneRun;
				// The flag is lowercased first, so "FALSE", "False" and "false" all parse. Any
				// other text throws.
				if( tmpStrs[stringClimb].ToLower().Equals("true") ) {
					tmpInOneRun = true ;
				}
				else if( tmpStrs[stringClimb].ToLower().Equals("false") ){
					tmpInOneRun = false ;
				} 
				else {
					throw new ArgumentException("taskinOneRun");
				}
				
				stringClimb++;
				long tmpSkipCost = long.Parse(tmpStrs[stringClimb++]);
				
				// currentTask becomes the task's index within its mission, 0 to 2. The task gets
				// an empty reward list of its own, because the mission's rewards come from field
				// 18.
				Task task = new Task(currentTask, tmpDescr, tmpType, tmpGoal, tmpUpdateType, tmpInOneRun, tmpSkipCost, new List<Reward>() );
				
				task.OnSkipped += HandleOnTaskSkipped;
				task.OnComplete += HandleOnTaskComplete;
				
				tasks.Add(task);
				currentTask++;
			}
			
			// "CoinMultiplier:MysteryBox" yields two rewards. Names other than these two are
			// skipped with no error.
			string[] rewardStrings = tmpStrs[18].Split(rewardDelimiter);
			
			foreach(string rewardString in rewardStrings) {
				if( rewardString.Equals("CoinMultiplier") ){
					rewards.Add( new Reward( rewardString , new Reward.grant( RewardCoinMultiplier )));
				}
				else if( rewardString.Equals("MysteryBox") ) {
					rewards.Add( new Reward( rewardString, new Reward.grant( RewardMysteryBox ) ));
				}
			}
			// The key becomes the mission id, so a non-numeric key throws FormatException here.
			Mission mission = new Mission( int.Parse(currentRaw.Key) , tasks, rewards) ;
			mission.OnComplete += HandleOnMissionComplete;
			missions.Add(mission);
		}
	}
	
	/// <summary>
	/// Each skip counts once toward SkipTask tasks.
	/// </summary>
	private void HandleOnTaskSkipped(Task task) { 
		TrackSkipTask(1);  
	}
	
	/// <summary>
	/// Rolls a new box and opens it at once, which credits the Wallet and shows the box UI. The box
	/// is not queued.
	/// </summary>
	private void RewardMysteryBox() { 
		Singleton<MysteryBoxManager>.Instance.OpenMysteryBox( Singleton<MysteryBoxManager>.Instance.GetFreeGift() );
	}
	
	/// <summary>
	/// Adds 1 to the saved value and saves it at once. Starting from 1 after first launch, two
	/// granted rewards make it 3.
	/// </summary>
	private void RewardCoinMultiplier() {
		PlayerPrefs.SetInt( PlayerPrefsStrings.REWARD_COIN_MULTIPLIER, PlayerPrefs.GetInt( PlayerPrefsStrings.REWARD_COIN_MULTIPLIER ) + 1 );
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// Reads 0 if the key was never written, for example before OnGameFirstLaunch has run.
	/// </summary>
	public int CoinMultiplier{
		get{
			return PlayerPrefs.GetInt( PlayerPrefsStrings.REWARD_COIN_MULTIPLIER );
		}
	}

	// tracking methods
	public void TrackJump               ( long nrJump ) { UpdateMission( "Jump"     , nrJump ); } 
	public void TrackSlide              ( long nrSlide ) { UpdateMission( "Slide"    , nrSlide ); } 
	public void TrackEnableHelmet       ( long nrEnableHelmet ) { UpdateMission( "EnableHelmet" , nrEnableHelmet ); } 
	public void TrackCollectCoins       ( long nrCollectCoins ) { UpdateMission( "CollectCoins" , nrCollectCoins ); } 
	public void TrackCollectMagnets     ( long nrCollectMagnets ) { UpdateMission( "CollectMagnets" , nrCollectMagnets ); } 
	public void TrackUseHelmetWithoutCrashing( long nrUseHelmetWithoutCrashing) { UpdateMission("UseHelmetWithoutCrashing" , nrUseHelmetWithoutCrashing ); }
	public void TrackDodgeBarriers      ( long nrDodgeBarriers ) { UpdateMission( "DodgeBarriers" , nrDodgeBarriers ); } 
	/// <summary>
	/// Also called with 1 by HandleOnTaskSkipped.
	/// </summary>
	public void TrackSkipTask           ( long nrSkipTask ) { UpdateMission( "SkipTask" , nrSkipTask ); } 
	public void TrackSlideAndDestroyObstacles( long nrSlideAndDestroyObstacles) { UpdateMission("SlideAndDestroyObstacles" , nrSlideAndDestroyObstacles ); } 
	public void TrackTakeFlyOvers       ( long nrTakeFlyOvers ) { UpdateMission( "TakeFlyOvers" , nrTakeFlyOvers ); } 
	public void TrackUseHearts          ( long nrUseHearts ) { UpdateMission( "UseHearts" , nrUseHearts ); } 
	public void TrackHitThief           ( long nrHitThief ) { UpdateMission( "HitThief" , nrHitThief ); } 
	public void TrackNewHighScore       ( long nrNewHighScore ) { UpdateMission( "NewHighScore" , nrNewHighScore ); } 
	public void TrackMoveLeft           ( long nrMoveLeft ) { UpdateMission( "MoveLeft" , nrMoveLeft ); } 
	public void TrackMoveRight          ( long nrMoveRight ) { UpdateMission( "MoveRight" , nrMoveRight ); } 
	public void TrackBuyHelmet          ( long nrBuyHelmet ) { UpdateMission( "BuyHelmet" , nrBuyHelmet ); } 
	public void TrackSlideUnderTrailer  ( long nrSlideUnderTrailer ) { UpdateMission( "SlideUnderTrailer" , nrSlideUnderTrailer ); } 
	public void TrackCrashWithHelmet    ( long nrCrashWithHelmet ) { UpdateMission( "CrashWithHelmet" , nrCrashWithHelmet ); } 
	public void TrackScore              ( long nrScore ) { UpdateMission( "Score" , nrScore ); } 
	public void TrackCollectHearts      ( long nrCollectHearts ) { UpdateMission( "CollectHearts" , nrCollectHearts ); } 
	public void TrackUpgradeMagnetToLevel( long nrUpgradeMagnetToLevel ) { UpdateMission( "UpgradeMagnetToLevel" , nrUpgradeMagnetToLevel ); } 
	public void TrackUpgradeFlyOverToLevel( long nrUpgradeFlyOverToLevel ) { UpdateMission( "UpgradeFlyOverToLevel" , nrUpgradeFlyOverToLevel ); } 
	/// <summary>
	/// CharactersUnlocked calls this with the total unlocked count, not with the change.
	/// </summary>
	public void TrackUnlockedCharacters ( long nrUnlockedCharacters ) { UpdateMission( "UnlockedCharacters" , nrUnlockedCharacters ); } 
	public void TrackUnlockedVehicles   ( long nrUnlockedVehicles ) { UpdateMission( "UnlockedVehicles" , nrUnlockedVehicles ); } 
	public void TrackUpgradeHelmetsToLevel( long nrUpgradeHelmetsToLevel ) { UpdateMission( "UpgradeHelmetsToLevel" , nrUpgradeHelmetsToLevel ); } 
	public void TrackUnlockedHelmets    ( long nrUnlockedHelmets ) { UpdateMission( "UnlockedHelmets" , nrUnlockedHelmets ); } 
	public void TrackUseSaveMe          ( long nrUseSaveMe ) { UpdateMission( "UseSaveMe" , nrUseSaveMe ); } 
	public void TrackSlideUnderCop      ( long nrSlideUnderCop ) { UpdateMission( "SlideUnderCop" , nrSlideUnderCop ); } 
	public void TrackSpendCoins         ( long nrSpendCoins ) { UpdateMission( "SpendCoins" , nrSpendCoins ); } 
	public void TrackAcquireHelmets     ( long nrAcquireHelmets ) { UpdateMission( "AcquireHelmets" , nrAcquireHelmets ); }
	

	/// <summary>
	/// Passes the current upgrade level, not a step. Helmet upgrades read the Shield entry and
	/// flyover upgrades read the SkyDrive entry of PowerUpManager.
	/// </summary>
	public void MagnetUpgraded() { Instance.TrackUpgradeMagnetToLevel (Singleton<PowerUpManager>.Instance[Singleton<PowerUpManager>.Instance.Magnet].CurrentUpgradeLevel); }
	public void HelmetsUpgraded() { Instance.TrackUpgradeHelmetsToLevel (Singleton<PowerUpManager>.Instance[Singleton<PowerUpManager>.Instance.Shield].CurrentUpgradeLevel); }
	public void FlyOverUpgraded() { Instance.TrackUpgradeFlyOverToLevel (Singleton<PowerUpManager>.Instance[Singleton<PowerUpManager>.Instance.SkyDrive].CurrentUpgradeLevel); }
	
	/// <summary>
	/// Reports current unlock counts and upgrade levels. Goals already met, such as having 3
	/// characters, are then tracked even though no unlock or upgrade event fires.
	/// </summary>
	protected override void MarkAlreadyFinishedTasksAsComplete() {
		CharactersUnlocked();
		VehiclesUnlocked();
		HelmetsUnlocked();
		MagnetUpgraded();
		HelmetsUpgraded();
		FlyOverUpgraded();
	}
	
	/// <summary>
	/// Grants every CoinMultiplier reward first, then grants at most one other reward. For example,
	/// [MysteryBox, CoinMultiplier, MysteryBox] raises the multiplier by 1, opens the first
	/// MysteryBox, and leaves one MysteryBox for a later call.
	/// </summary>
	public void TriggerRewarsChainReaction() {
		// first trigger all the multipliers
		List<Reward> toRemove = new List<Reward>();
		// Removal waits until after the loop, because changing a List inside its foreach throws
		// InvalidOperationException.
		foreach(Reward accumulatedReward in Instance.AccumulatedRewards) {
			if( accumulatedReward.Description.Equals("CoinMultiplier") ) {
				accumulatedReward.Grant();
				toRemove.Add(accumulatedReward);
			}
		}
		foreach(Reward rewardToRemove in toRemove){
			Instance.AccumulatedRewards.Remove(rewardToRemove);
		}
		// Only index 0 is granted here. Any other remaining rewards wait for later calls.
		if( Instance.AccumulatedRewards.Count > 0 ){
			Instance.AccumulatedRewards[0].Grant();
			Instance.AccumulatedRewards.Remove(Instance.AccumulatedRewards[0]);
		}
	}
	
	// singleton method
	public static MissionManager Instance {
		// Lazy lookup. The component is attached to a GameObject named "Core", which is created
		// and kept across scene loads if it is missing. AddComponent runs Awake, which also
		// assigns instance.
		get {
			if(null==instance) {
				GameObject core = GameObject.Find("Core"); 
				if(null == core) {
					core = new GameObject();
					core.name = "Core";
					GameObject.DontDestroyOnLoad(core);
				}
				instance = core.AddComponent<MissionManager>();
			}
			return instance;
		}
	}
}
