/*
 * Checks UI screens and per-frame visual components by taking them from the scene or building them
 * in code, enabling them, and stepping frames. Put creates components on inactive objects so that
 * fields can be assigned before the first enable. Frames advances the engine clock. Honors shows
 * the honours screen, whose FBInit supplies sprites and a parent for honours items. Analytics
 * events are checked through the output that Printed captures.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ScreenTests : GameTest
{
	// The component on an inactive object: the test fills its fields, then activates it.
	private static T Put<T>(string name, Transform parent = null) where T : Component
	{
		GameObject holder = new GameObject(name);
		// Deactivating the holder before AddComponent holds back the component's Awake and
		// OnEnable until the test activates it.
		holder.SetActive(false);
		holder.transform.parent = parent;
		return holder.AddComponent<T>();
	}

	/// <summary>
	/// By default, one frame at 30 fps.
	/// </summary>
	private static void Frames(int count = 1, float step = 1 / 30f)
	{
		for (int i = 0; i < count; i++)
			Engine.Frame(step);
	}

	// The honours screen shown, with its FBInit.
	private static FBInit Honors()
	{
		HonorsScreen honors = SceneScreen<HonorsScreen>();
		honors.gameObject.SetActive(true);
		return honors.GetComponent<FBInit>();
	}

	[Fact]
	public void MainScreenOpensTheNextBoxShowsTheWalletAndEachTutorialOnce()
	{
		Boot();
		// The starting 3300 coins plus the 600 from this box, opened when the screen comes up,
		// give the "3900" shown below.
		MysteryBoxManager.Instance.AddAMysteryBox(new MysteryBox(600, 0, 0));
		PlayerPrefs.SetInt("MainScreen", 1);
		// Version 1.5 build 350 does not force an update, so the forced-update screen stays
		// hidden.
		Core.ForceUpdate.Instance.SetForceUpdate(true, false, 1.5f, 350);
		MainScreen screen = null;

		string printed = Printed(() => screen = SceneScreen<MainScreen>());
		// The panel is hidden here so that the frame below can be seen showing it again.
		screen.TutorialPanel.SetActive(false);

		Assert.Contains("Events:UI Flows:Main:Flows:UI_MainScreen 1", printed);
		Assert.False(screen.forcedUpdateScreen.activeSelf);
		Assert.NotNull(GameObject.Find("MysteryBoxUI(Clone)"));
		Assert.Equal("3900", screen.coinCount.text);
		Assert.Same(screen.helmetIconList[1], screen.helmetIcon.GetComponent<Image>().sprite);
		Assert.True(screen.TutorialPanel2.activeSelf);
		// Once dismissed, the second tutorial panel stays hidden on later enables.
		screen.TutorialPanel2Deactivate();
		screen.gameObject.SetActive(false);
		screen.gameObject.SetActive(true);
		Assert.False(screen.TutorialPanel2.activeSelf);

		Wallet.Instance.CoinCount = 100;
		Wallet.Instance.HelmetCount = 7;
		// The wallet labels follow the new counts on the next frame.
		Frames();
		Assert.Equal("100", screen.coinCount.text);
		Assert.Equal("7", screen.helmetCount.text);
		Assert.True(screen.TutorialPanel.activeSelf);

		// Build 361 forces an update, so after the restart the forced-update screen replaces the
		// tutorial panel.
		Core.ForceUpdate.Instance.SetForceUpdate(true, false, 1.5f, 361);
		Restart();
		screen = SceneScreen<MainScreen>();
		Frames();
		Assert.False(screen.TutorialPanel.activeSelf);
		Assert.True(screen.forcedUpdateScreen.activeSelf);
	}

	[Fact]
	public void AddHelmetBuysAndTracksTheTaskOrShowsNotEnough()
	{
		Boot();
		Engine.Quit();
		PlayerPrefs.SetInt("MissionManager.CurrentMissionID", 4);
		Boot();
		MainScreen screen = SceneScreen<MainScreen>();
		screen.gameObject.SetActive(true);
		screen.notEnoughResources.SetActive(false);
		// Mission 4 carries exactly one BuyHelmet task, and Single throws if that changes.
		var buyHelmet = MissionManager.Instance.CurrentMission.tasks.Single(t => t.Type == "BuyHelmet");

		// One helmet costs 300: 3300 coins fall to 3000, the helmet count goes from 5 to 6, and
		// the task counts once.
		screen.AddHelmet();
		Assert.Equal(3000, Wallet.Instance.CoinCount);
		Assert.Equal(6, Wallet.Instance.HelmetCount);
		Assert.Equal(1, buyHelmet.Achieved);

		Wallet.Instance.CoinCount = 299;
		// With 299 coins nothing is bought, the task count stays, and the not-enough panel opens.
		screen.AddHelmet();
		Assert.Equal(6, Wallet.Instance.HelmetCount);
		Assert.Equal(1, buyHelmet.Achieved);
		Assert.True(screen.notEnoughResources.activeSelf);
	}

	[Fact]
	public void ButtonsSendTheirAnalyticsEvents()
	{
		Boot();
		MainScreen main = SceneScreen<MainScreen>();
		ScoreBoardScreen score = SceneScreen<ScoreBoardScreen>();
		main.gameObject.SetActive(true);
		score.gameObject.SetActive(true);

		string printed = Printed(() =>
		{
			main.OnMeClicked();
			main.OnTapToPlayClicked();
			main.OnAddCoinsClicked();
			main.OnAddHeartsClicked();
			score.OnHomeButtonClicked();
			score.OnRePlayButtonClicked();
		});

		// Filtering to lines that start with "GameAnalytics:" leaves the button events in click
		// order, each with a count of 1.
		Assert.Equal(new[] { "Main:Flows:UI_MainScreen_Me", "Main:Flows:UI_MainScreen_TapToPlay", "Main:Flows:UI_MainScreen_AddCoins",
			"Main:Flows:UI_MainScreen_AddHearts", "ScoreScreen:Flows:UI_ScoreScreen_MainScreen", "ScoreScreen:Flows:UI_ScoreScreen_PlayAgain" }
			.Select(e => "GameAnalytics: Events:UI Flows:" + e + " 1"), printed.Split('\n').Where(l => l.StartsWith("GameAnalytics:")));
	}

	[Fact]
	public void PanelsCloseAndAlertRefusesAnUnassignedField()
	{
		Boot();
		AlertScreen alert = SceneScreen<AlertScreen>();
		MainScreenHighScore highScore = SceneScreen<MainScreenHighScore>();
		alert.gameObject.SetActive(true);
		highScore.gameObject.SetActive(true);
		alert.OnCloseClicked();
		highScore.Exit();
		Assert.False(alert.alertScreen.activeSelf);
		Assert.False(highScore.gameObject.activeSelf);

		Restart();
		alert = SceneScreen<AlertScreen>();
		// With the close button unassigned, enabling throws a message of the form "screen:field".
		alert.closeButton = null;
		Assert.Equal("AlertScreen:alertScreenCloseButton", Assert.Throws<NullReferenceException>(() => alert.gameObject.SetActive(true)).Message);
	}

	[Fact]
	public void MissionScreenScalesDownOnShorterScreens()
	{
		Boot();
		MissionScreenResize screen = SceneScreen<MissionScreenResize>();
		screen.gameObject.SetActive(true);
		Assert.Equal(new Vector2(-4, -574), ((RectTransform)screen.Task.transform).anchoredPosition);

		screen.gameObject.SetActive(false);
		// 768x1024 is squatter than 1080x1920, so the mission header scales to 0.8 and the task
		// moves from y -574 to -497. The finally restores the resolution for later tests.
		UnityEngine.Screen.SetResolution(768, 1024, true);
		try { screen.gameObject.SetActive(true); }
		finally { UnityEngine.Screen.SetResolution(1080, 1920, true); }
		Assert.Equal(new Vector3(0.8f, 0.8f, 0.8f), screen.MissionHeader.transform.localScale);
		Assert.Equal(new Vector2(-4, -497), ((RectTransform)screen.Task.transform).anchoredPosition);
	}

	[Fact]
	public void GridSnapModeFollowsTheReferenceAndIsOutOfBoundsNearIt()
	{
		Boot();
		// The reference sits at the origin. Only its name differs between the two halves, and it
		// selects screen state 0 or 1.
		GameObject reference = new GameObject("DistanceReference");
		GridSnap item = Put<GridSnap>("Item");
		item.transform.position = new Vector3(0, 2, 0);
		item.gameObject.SetActive(true);
		Animator animator = item.GetComponent<Animator>();
		Frames();
		// With "DistanceReference", an item at y 2 is out of bounds and one at y 3 is not. With
		// the HS reference, y 59 is still out of bounds.
		Assert.Equal(0, animator.GetInteger("ScreenState"));
		Assert.True(animator.GetBool("OutOfBounds"));
		item.transform.position = new Vector3(0, 3, 0);
		Frames();
		Assert.False(animator.GetBool("OutOfBounds"));

		UnityEngine.Object.Destroy(reference);
		new GameObject("DistanceReferenceHS");
		item = Put<GridSnap>("Item");
		item.transform.position = new Vector3(0, 59, 0);
		item.gameObject.SetActive(true);
		animator = item.GetComponent<Animator>();
		Frames();
		Assert.Equal(1, animator.GetInteger("ScreenState"));
		Assert.True(animator.GetBool("OutOfBounds"));
	}

	[Fact]
	public void HonoursItemsShrinkNearTheReferenceAndVanishBelowThirtyPercent()
	{
		Boot();
		FBInit honors = Honors();
		GridSnapHonors item = Put<GridSnapHonors>("Item", honors.transform);
		// The scale follows y / distanceLimit: 30/60 gives 0.5, 17/60 ≈ 0.28 falls below 0.3 and
		// gives 0, and 60/60 gives 1.
		item.distanceLimit = 60;
		item.transform.position = new Vector3(0, 30, 0);
		item.gameObject.SetActive(true);

		Frames();
		Assert.Equal(new Vector3(0.5f, 0.5f, 0.5f), item.transform.localScale);
		item.transform.position = new Vector3(0, 17, 0);
		Frames();
		Assert.Equal(new Vector3(0, 0, 0), item.transform.localScale);
		item.transform.position = new Vector3(0, 60, 0);
		Frames();
		Assert.Equal(new Vector3(1, 1, 1), item.transform.localScale);
	}

	[Fact]
	public void ScoreboardBackgroundFollowsTheScrollPast95()
	{
		Boot();
		RectTransform scroll = (RectTransform)new GameObject("ScrollImage").transform;
		ScoreboardBackground background = Put<ScoreboardBackground>("Background");
		RectTransform panel = (RectTransform)background.transform;
		background.scrollImage = scroll.gameObject;
		// The panel starts at y 10. A scroll at 95 moves it to -38.505, and one unit further, at
		// 96, sends it to -86.
		panel.anchoredPosition = new Vector2(0, 10);
		background.gameObject.SetActive(true);

		Frames();
		scroll.anchoredPosition = new Vector2(0, 95);
		Frames();
		Assert.Equal(-38.505f, panel.anchoredPosition.y);
		scroll.anchoredPosition = new Vector2(0, 96);
		Frames();
		Assert.Equal(-86, panel.anchoredPosition.y);
	}

	[Fact]
	public void FriendToBeatShowsTheGapMovesOnWhenBeatenAndHidesAfterTheLast()
	{
		Boot();
		FBInit honors = Honors();
		InGameFriendImage friend = Put<InGameFriendImage>("FriendImage");
		// Program.Fill assigns the component's references before the first enable.
		Program.Fill(friend);
		friend.gameObject.SetActive(true);
		Image image = friend.image.GetComponent<Image>();
		// The first friend to beat uses loggedOutCharacters[2]. With myScore 400, the label shows
		// a gap of 600 after sixteen frames.
		Assert.Same(honors.loggedOutCharacters[2], image.sprite);

		friend.myScore = 400;
		Frames(16);
		Assert.Equal("600", friend.friendscore.GetComponent<Text>().text);

		friend.myScore = 1000;
		Frames();
		// Reaching 1000 moves on to index 1, and 6000 moves on to index 0, the last. The "over"
		// image shows for one frame and is hidden on the next.
		Assert.Same(honors.loggedOutCharacters[1], image.sprite);
		friend.myScore = 6000;
		Frames();
		Assert.Same(honors.loggedOutCharacters[0], image.sprite);
		Assert.True(friend.imageOver.activeSelf);
		Frames();
		Assert.False(friend.imageOver.activeSelf);
	}

	[Fact]
	public void ParticleColoursCycleEvery015SecondsAndTheParticlesSway()
	{
		Boot();
		ChangeColor sway = Put<ChangeColor>("Particles");
		ChangeColorExust exhaust = Put<ChangeColorExust>("Exhaust");
		Color a = new Color(1, 0, 0), b = new Color(0, 1, 0), c = new Color(0, 0, 1);
		sway.a = exhaust.a = a;
		sway.b = exhaust.b = b;
		sway.c = exhaust.c = c;
		sway.gameObject.SetActive(true);
		exhaust.gameObject.SetActive(true);
		ParticleSystem particles = sway.GetComponent<ParticleSystem>();
		particles.SetParticles(new ParticleSystem.Particle[2], 2);

		// The colour timer restarts on each change and changes at most once a frame: 0.1 stays a,
		// 0.2 passes 0.15 and gives b, the next 0.2 gives c, 0.1 stays c, and another 0.1 makes
		// 0.2 and gives a.
		foreach (var (step, colour) in new[] { (0.1f, a), (0.1f, b), (0.2f, c), (0.1f, c), (0.1f, a) })
		{
			Engine.Frame(step);
			Assert.Equal(colour, particles.startColor);
			Assert.Equal(colour, exhaust.GetComponent<ParticleSystem>().startColor);
		}
		ParticleSystem.Particle[] moved = new ParticleSystem.Particle[2];
		particles.GetParticles(moved);
		// Each particle gets an x velocity of sin(2π · timeAngle · 2) · 9, with z fixed at 35.
		Assert.All(moved, p => Assert.Equal(new Vector3(Mathf.Sin(2 * Mathf.PI * sway.timeAngle * 2) * 9, 0, 35), p.velocity));
	}

	[Fact]
	public void ExhaustPuffsAfterIdlingAndStopsAfterThePuffOnBothSilencers()
	{
		Boot();
		ScooterExust exhaust = Put<ScooterExust>("Exhaust");
		GameObject smoke = new GameObject("BlackSmoke");
		smoke.transform.parent = exhaust.transform;
		exhaust.doubleSilencer = true;
		exhaust.gameObject.SetActive(true);
		ParticleSystem[] systems = { exhaust.GetComponent<ParticleSystem>(), smoke.GetComponent<ParticleSystem>() };

		// With one-second frames, emission is off for five seconds, on at the sixth, and off again
		// within six more. Because doubleSilencer is set, the BlackSmoke child follows the same
		// pattern.
		Frames(5, 1);
		Assert.All(systems, s => Assert.False(s.enableEmission));
		Frames(1, 1);
		Assert.All(systems, s => Assert.True(s.enableEmission));
		Frames(6, 1);
		Assert.All(systems, s => Assert.False(s.enableEmission));
	}

	[Fact]
	public void HelmetOutlinePulsesAndRestartsOnEnable()
	{
		Boot();
		HelmetMaterial helmet = Put<HelmetMaterial>("Helmet");
		helmet.gameObject.SetActive(true);
		Material material = helmet.GetComponent<Renderer>().material;

		Engine.Frame(0.1f);
		// 0.1 s after enabling, the outline is 0.5 + sin(1) / 2. Re-enabling sets it back to 0.
		Assert.Equal(0.5f + Mathf.Sin(1) / 2, material.GetFloat("_Outline"), 4);
		helmet.gameObject.SetActive(false);
		helmet.gameObject.SetActive(true);
		Assert.Equal(0, material.GetFloat("_Outline"));
	}
}
