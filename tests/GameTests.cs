/*
 * Tests the game end to end by starting it afresh for each test and replaying player clicks as
 * handler names through Scenes.Do, then checking scene objects, saved preferences and console
 * output. Console output is captured in a per-instance buffer, and Logged drains it so a test can
 * isolate what a given click printed. The Map helper seeds dream and player level, then walks from
 * the splash to the mission map. Parallel runs are switched off for the assembly because every
 * test shares static state such as Console, Engine, the game singletons and the GoogleIABAgent
 * callbacks.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

// Each test is a new launch of the game from the start's first scene, driven by the player's clicks.
public class GameTests
{
	/// <summary>
	/// Receives everything the game writes to the console, such as "Audio: play click" or "Ad:
	/// interstitial", which the tests match as text.
	/// </summary>
	readonly StringWriter log = new StringWriter ();

	/// <summary>
	/// xUnit builds a new instance for each test, so this runs before every test; redirecting the
	/// console first means output from the launch itself is captured too.
	/// </summary>
	public GameTests ()
	{
		Console.SetOut (log);
		Scenes.Launch ();
	}

	/// <summary>
	/// Stops at the first step that Scenes.Do reports as failed and uses that step's text as the
	/// failure message, so a mistyped handler name is named in the error.
	/// </summary>
	static void Do (params string[] _lines)
	{
		foreach (string _line in _lines) {
			Assert.True (Scenes.Do (_line), _line);
		}
	}

	/// <summary>
	/// First throws if no object has the name and picks the earliest match if several do.
	/// </summary>
	static GameObject Obj (string _name) { return Engine.objects.First (_o => _o.name == _name); }
	static string Text (string _name) { return Obj (_name).GetComponent<Text> ().text; }
	static string Sprite (string _name) { return Obj (_name).GetComponent<Image> ().sprite.name; }
	/// <summary>
	/// Values written as ints through SetPref are read back here as strings, so assertions compare
	/// text such as "1000".
	/// </summary>
	static string Pref (EKeys _key) { return PlayerPrefs.GetString (_key.ToString ()); }
	static void SetPref (EKeys _key, int _value) { PlayerPrefsPlus.Instance.SetInt (_key.ToString (), _value); }
	static InAppBase Product (int _index) { return Scenes.products.InAppList [_index]; }

	// What was logged since the last call.
	string Logged ()
	{
		// Reading and then clearing means the next call returns only output that came after this
		// one; tests call it and discard the result to drop earlier noise.
		string _text = log.ToString ();
		log.GetStringBuilder ().Clear ();
		return _text;
	}

	/// <summary>
	/// Both prefs are set before the clicks so that the map is built from them; the returned array
	/// is reused after later visits, so tests rely on the same LevelBase objects being updated.
	/// </summary>
	static LevelBase[] Map (int _dream, int _level)
	{
		SetPref (EKeys.KEY_CURRENT_DREAM, _dream);
		SetPref (EKeys.KEY_PLAYER_LEVEL, _level);
		Do ("SplashController.TapClicked", "MenuController.ComputerClicked");
		return GameManager.Instance.LevelManagerRef.GetAllLevelInfo ();
	}

	// Start and store

	[Fact]
	public void FirstLaunchSetsNewGameAndTapPromptLeadsToMenu ()
	{
		Assert.True (Obj ("TapToPlay").activeSelf);
		// A fresh game starts with no coins or candy, level 1, dream 1, and music, sound effects
		// and ads all on.
		Assert.Equal (new[] { "0", "0", "1", "1", "1", "1", "1" }, new[] { EKeys.KEY_TOTAL_GOLDCOIN, EKeys.KEY_TOTAL_CANDY, EKeys.KEY_PLAYER_LEVEL,
			EKeys.KEY_CURRENT_DREAM, EKeys.KEY_MUSIC, EKeys.KEY_SFX, EKeys.KEY_SHOW_ADS }.Select (Pref));
		Assert.All (GameManager.Instance.LevelManagerRef.GetAllLevelInfo (), _l => Assert.False (_l.isActive));
		Do ("SplashController.TapClicked");
		Assert.Equal ((int)EScenes.SCENE_MENU, Engine.scene);
	}

	/// <summary>
	/// With a store failure the prompt must appear between 4.5 and 5.5 seconds after it, and with
	/// no answer between 9.5 and 10.5 seconds.
	/// </summary>
	[Theory, InlineData (true, 5f), InlineData (false, 10f)]
	public void TapPromptWaitsWhenItemDataFailsOrNeverComes (bool _failed, float _seconds)
	{
		Scenes.Launch (0.1f);
		// Removing the data-ready callback leaves only the failure report or the timeout able to
		// reveal the prompt.
		GoogleIABAgent.OnItemDataReady = null;
		Scenes.Wait (0.1f);
		if (_failed) {
			GoogleIABAgent.OnItemDataFailed ("no data");
		}
		Scenes.Wait (_seconds - 0.5f);
		Assert.False (Obj ("TapToPlay").activeSelf);
		Scenes.Wait (1f);
		Assert.True (Obj ("TapToPlay").activeSelf);
	}

	[Fact]
	public void StoreStartKeepsOneInstanceAndMarksOwnedItemsBought ()
	{
		Assert.All (Scenes.products.InAppList, _p => Assert.True (_p.isAvailable));
		InAppManager _first = InAppManager.Instance;
		// Reports of owned items switch ads off, unlock the guns and make products 2 and 3
		// unavailable.
		GoogleIABAgent.OnOwnedItemReported ("no_ads");
		GoogleIABAgent.OnOwnedItemReported ("unlock_all_guns");
		Assert.Equal ("0", Pref (EKeys.KEY_SHOW_ADS));
		Assert.Equal ("1", Pref (EKeys.KEY_ALL_GUNS_UNLOCKED));
		Assert.False (Product (2).isAvailable || Product (3).isAvailable);
		Do ("SplashController.TapClicked", "MenuController.PiggyClicked");
		// Entering the piggy bank must reuse the store manager from launch instead of creating a
		// second one.
		Assert.Same (_first, InAppManager.Instance);
		Assert.Single (Engine.objects, _o => _o.GetComponent<InAppManager> () != null);
	}

	[Fact]
	public void ShopShowsStorePrices ()
	{
		Do ("SplashController.TapClicked", "MenuController.PiggyClicked");
		// Each price label is the object named after its product's purchase id.
		Assert.Equal (new[] { "USD 0.99", "USD 1.99", "USD 2.99", "USD 4.99" }, Scenes.products.InAppList.Select (_p => Text (_p.purchaseId)));
	}

	[Fact]
	public void PurchaseProductChecksInternetStoreAndOwnershipThenAsksTheStore ()
	{
		Do ("SplashController.TapClicked", "MenuController.PiggyClicked");
		Application.internetReachability = NetworkReachability.NotReachable;
		// The checks run in order: internet first, then store readiness, then ownership; each
		// failure shows its own message.
		InAppManager.Instance.PurchaseProduct (0);
		Assert.Equal ("No internet connection.", Text ("MessageText"));
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		GameManager.Instance.isInAppInitialized = false;
		InAppManager.Instance.PurchaseProduct (0);
		Assert.Equal ("The store is not available.", Text ("MessageText"));
		GameManager.Instance.isInAppInitialized = true;
		Product (2).isAvailable = false;
		InAppManager.Instance.PurchaseProduct (2);
		Assert.Equal ("You already own this item.", Text ("MessageText"));
		Logged ();
		InAppManager.Instance.PurchaseProduct (0);
		Assert.True (Obj ("Spinner").activeSelf);
		// After a second the store request has been logged and the spinner cleared, yet coins stay
		// 0 because no completion was reported.
		Scenes.Wait (1f);
		Assert.Contains ("Store: purchase goldcoin_pack", Logged ());
		Assert.False (Obj ("Spinner").activeSelf);
		Assert.Equal ("0", Text ("Coins"));
	}

	[Theory, InlineData (0, EKeys.KEY_TOTAL_GOLDCOIN, "1000"), InlineData (1, EKeys.KEY_TOTAL_CANDY, "10"),
		InlineData (2, EKeys.KEY_SHOW_ADS, "0"), InlineData (3, EKeys.KEY_ALL_GUNS_UNLOCKED, "1")]
	public void PaidPurchaseGivesTheProduct (int _product, EKeys _key, string _value)
	{
		Do ("SplashController.TapClicked", "MenuController.PiggyClicked");
		Logged ();
		InAppManager.Instance.PurchaseProduct (_product);
		GoogleIABAgent.OnPurchaseCompleted (new GoogleIABReceipt { sku = Product (_product).purchaseId });
		Assert.Equal (_value, Pref (_key));
		Assert.False (Obj ("Spinner").activeSelf);
		string _logged = Logged ();
		Assert.Contains ("Audio: play buy", _logged);
		// Consumable products stay purchasable while the others become unavailable once bought.
		Assert.Equal (Product (_product).isConsumable, Product (_product).isAvailable);
		if (Product (_product).isConsumable) {
			Assert.Contains ("Analytics: transaction Purchased " + Product (_product).purchaseId, _logged);
			Assert.Equal (_value, Text (_product == 0 ? "Coins" : "Candy"));
		}
	}

	[Fact]
	public void StoreFailuresTurnTheSpinnerOff ()
	{
		Do ("SplashController.TapClicked", "MenuController.PiggyClicked");
		// Every store answer, including consume results, must clear the spinner that the purchase
		// turned on.
		Action[] _answers = { () => GoogleIABAgent.OnPurchaseFailed ("a", "e"), () => GoogleIABAgent.OnPurchaseCancelled ("a"),
			() => GoogleIABAgent.OnItemAlreadyOwned ("a"), () => GoogleIABAgent.OnPurchaseCancelledByGoogle ("a"),
			() => GoogleIABAgent.OnItemConsumed ("a"), () => GoogleIABAgent.OnItemFailedToConsume ("a") };
		foreach (Action _answer in _answers) {
			InAppManager.Instance.PurchaseProduct (0);
			Assert.True (Obj ("Spinner").activeSelf);
			_answer ();
			Assert.False (Obj ("Spinner").activeSelf);
		}
	}

	// Menu

	[Fact]
	public void MenuStartsMusicShowsTotalsAndMovesTheArrowToANewPoint ()
	{
		// Set before leaving the splash so the menu's coin label shows 25.
		SetPref (EKeys.KEY_TOTAL_GOLDCOIN, 25);
		Do ("SplashController.TapClicked");
		Assert.Contains ("Audio: play music", Logged ());
		Assert.Equal ("25", Text ("Coins"));
		Assert.False (Obj ("ResetConfirm").activeSelf);
		for (int i = 0; i < 5; i++) {
			int _previous = GameManager.Instance.prevSpawnSelector;
			Do ("MenuController.ComputerClicked", "MapController.BackClicked");
			int _point = GameManager.Instance.prevSpawnSelector;
			Assert.NotEqual (_previous, _point);
			FadeInOutImage[] _images = Engine.objects.Select (_o => _o.GetComponent<FadeInOutImage> ()).Where (_f => _f != null).ToArray ();
			// Exactly one of the first five fade images starts fading, and its index is the chosen
			// spawn point; the arrow sits on the object named after that image plus "Point".
			Assert.Equal (new[] { _point }, Enumerable.Range (0, 5).Where (_i => _images [_i].fadeState == EFade.FADE_START));
			Assert.Equal (Obj (_images [_point].gameObject.name + "Point").transform.position, Obj ("Arrow").transform.position);
		}
	}

	[Theory, InlineData ("RayClicked", EScenes.SCENE_RAYGUNSHOP), InlineData ("PiggyClicked", EScenes.SCENE_PIGGYBANK),
		InlineData ("RibbonClicked", EScenes.SCENE_RIBBONSHOP), InlineData ("ToyBoxClicked", EScenes.SCENE_TOYBOX),
		InlineData ("ComputerClicked", EScenes.SCENE_COMPUTER)]
	public void SceneButtonLoadsItsScene (string _handler, EScenes _scene)
	{
		Do ("SplashController.TapClicked");
		Logged ();
		Do ("MenuController." + _handler);
		Assert.Contains ("Audio: play click", Logged ());
		Assert.Equal ((int)_scene, Engine.scene);
	}

	[Fact]
	public void SceneButtonsWorkOncePerMenuLoadUntilSettingsCloseAndClickOnlyWithSfx ()
	{
		Do ("SplashController.TapClicked", "MenuController.SettingsClicked", "MenuController.SfxToggle");
		Logged ();
		// While settings are open scene buttons are ignored, so the menu stays loaded.
		Do ("MenuController.PiggyClicked");
		Assert.Equal ((int)EScenes.SCENE_MENU, Engine.scene);
		Do ("MenuController.SettingsCloseClicked", "MenuController.PiggyClicked");
		// Sound effects were switched off, so the button that now works must not play a click.
		Assert.DoesNotContain ("Audio: play click", Logged ());
		Assert.Equal ((int)EScenes.SCENE_PIGGYBANK, Engine.scene);
	}

	[Fact]
	public void SettingsScreensOpenAndCloseBackToSettings ()
	{
		Do ("SplashController.TapClicked", "MenuController.SettingsClicked");
		// Each screen replaces the settings panel, and closing it brings settings back.
		foreach (string _screen in new[] { "Languages", "Credits", "Help" }) {
			Do ("MenuController." + _screen + "Clicked");
			Assert.True (Obj (_screen).activeSelf);
			Assert.False (Obj ("Settings").activeSelf);
			Do ("MenuController." + _screen + "CloseClicked");
			Assert.True (Obj ("Settings").activeSelf);
			Assert.False (Obj (_screen).activeSelf);
		}
		Do ("MenuController.SettingsCloseClicked");
		Assert.False (Obj ("Settings").activeSelf);
	}

	[Fact]
	public void SoundTogglesFlipTheSettingAndTheSwitch ()
	{
		Do ("SplashController.TapClicked", "MenuController.SettingsClicked", "MenuController.MusicToggle");
		Assert.Equal ("0", Pref (EKeys.KEY_MUSIC));
		Assert.Contains ("Audio: stop music", Logged ());
		Assert.Equal ("off", Sprite ("MusicSwitch"));
		Do ("MenuController.MusicToggle", "MenuController.SfxToggle");
		Assert.Contains ("Audio: play music", Logged ());
		Assert.Equal (new[] { "1", "0" }, new[] { Pref (EKeys.KEY_MUSIC), Pref (EKeys.KEY_SFX) });
		Assert.Equal (new[] { "on", "off" }, new[] { Sprite ("MusicSwitch"), Sprite ("SfxSwitch") });
	}

	[Fact]
	public void ReviewMoreGamesAndShareOpenTheStorePages ()
	{
		Do ("SplashController.TapClicked", "MenuController.ReviewClicked", "MenuController.MoreGamesClicked", "MenuController.ShareClicked");
		string _logged = Logged ();
		Assert.Contains ("OpenURL: https://play.google.com/store/apps/details?id=GAME_ID", _logged);
		Assert.Contains ("OpenURL: https://play.google.com/store/apps/dev?id=DEVELOPER_ID", _logged);
		Assert.Contains ("Share: Come and chase the nightmares away with me! https://play.google.com/store/apps/details?id=GAME_ID", _logged);
		ProChecker.controller.isPro = true;
		Do ("MenuController.ReviewClicked", "MenuController.ShareClicked");
		// With the pro flag set, the review link and the shared text both use the pro id, giving
		// exactly two occurrences.
		Assert.Equal (2, Logged ().Split ("GAME_PRO_ID").Length - 1);
		// Without a share controller, sharing logs nothing.
		ShareGameController.controller = null;
		Do ("MenuController.ShareClicked");
		Assert.DoesNotContain ("Share:", Logged ());
	}

	[Fact]
	public void ResetAsksThenPutsBackANewGame ()
	{
		Map (4, 1);
		// Music and sound effects are switched off before reset, and candy is later set to 7, so
		// the reset visibly restores both.
		Do ("MapController.BackClicked", "MenuController.SettingsClicked", "MenuController.MusicToggle", "MenuController.SfxToggle",
			"MenuController.ResetGameClicked");
		Assert.True (Obj ("ResetConfirm").activeSelf);
		Do ("MenuController.ResetNoClicked");
		Assert.False (Obj ("ResetConfirm").activeSelf);
		SetPref (EKeys.KEY_TOTAL_CANDY, 7);
		Do ("MenuController.ResetGameClicked", "MenuController.ResetYesClicked");
		// Reset puts candy back to 0, turns music and sound effects on, clears missions and
		// restarts the music.
		Assert.Equal (new[] { "0", "1", "1" }, new[] { Pref (EKeys.KEY_TOTAL_CANDY), Pref (EKeys.KEY_MUSIC), Pref (EKeys.KEY_SFX) });
		Assert.All (GameManager.Instance.LevelManagerRef.GetAllLevelInfo (), _l => Assert.False (_l.isActive));
		Assert.Contains ("Audio: play music", Logged ());
		Assert.Equal (new[] { "on", "on" }, new[] { Sprite ("MusicSwitch"), Sprite ("SfxSwitch") });
	}

	[Fact]
	public void TutorialLoadsTheTutorialScene ()
	{
		Do ("SplashController.TapClicked", "MenuController.TutorialClicked");
		Assert.Equal ((int)EScenes.SCENE_TUTORIAL, Engine.scene);
	}

	[Fact]
	public void BoogeymanSaysOneOfItsLines ()
	{
		Do ("SplashController.TapClicked");
		Assert.Contains (Text ("Speech"), new[] { "Boo!", "Who is under your bed?", "Sweet dreams..." });
	}

	[Fact]
	public void CameraCirclesItsTargetFacingIt ()
	{
		Do ("SplashController.TapClicked");
		Transform _camera = Obj ("Camera").transform, _target = Obj ("House").transform;
		Vector3 _before = _camera.position;
		Scenes.Wait (1f);
		Vector3 _after = _camera.position;
		// The camera stays at height 5.
		Assert.Equal (5f, _after.y, 3);
		// The dot product of the horizontal positions equals 100 times cos 10°, which holds for a
		// circle of radius 10 about the origin turning 10 degrees in one second.
		Assert.Equal (100f * MathF.Cos (10f * Mathf.Deg2Rad), _before.x * _after.x + _before.z * _after.z, 2);
		// A dot product of 1 means the camera looks straight at the house.
		Assert.Equal (1f, Vector3.Dot (_camera.forward, (_target.position - _after).normalized), 3);
	}

	// Map

	[Theory, InlineData (0, 0), InlineData (1, 1), InlineData (2, 2), InlineData (4, 3)]
	public void MapShowsMissionsByDream (int _dream, int _count)
	{
		LevelBase[] _levels = Map (_dream, 1);
		Assert.Contains ("Ad: interstitial", Logged ());
		Assert.Equal ((int)EScenes.SCENE_COMPUTER, Engine.scene);
		Assert.Equal (_count, _levels.Count (_l => _l.isActive));
		Assert.Equal (_count, Engine.objects.Count (_o => _o.GetComponent<Button> () != null));
		// Each mission button shows the sprite "<sceneId> button" and a mode label, in the order
		// of the active levels.
		Assert.Equal (_levels.Where (_l => _l.isActive).Select (_l => _l.sceneId + " button"),
			Engine.objects.Where (_o => _o.name == "ImageLoc").Select (_o => _o.GetComponent<Image> ().sprite.name));
		string[] _modes = { "Kill all", "Survival", "Boss fight" };
		Assert.Equal (_levels.Where (_l => _l.isActive).Select (_l => _modes [(int)_l.levelMode]), Engine.objects.Where (_o => _o.name == "TextMode").Select (_o => _o.GetComponent<Text> ().text));
	}

	[Theory, InlineData (4, false), InlineData (5, true)]
	public void MissionRulesByDreamAndLevel (int _dream, bool _boss)
	{
		LevelBase[] _levels = Map (_dream, 4);
		Assert.Equal (new[] { 1, 2, 3 }, _levels.Select (_l => (int)_l.sceneId).OrderBy (_s => _s));
		// Only dream 5 yields a boss fight at player level 4.
		Assert.Equal (_boss ? 1 : 0, _levels.Count (_l => _l.levelMode == ELevelMode.LEVEL_MODE_BOSSFIGHT && _l.isBossMode));
		foreach (LevelBase _l in _levels) {
			bool _survival = _l.levelMode == ELevelMode.LEVEL_MODE_SURVIVAL;
			// Survival missions run 82 seconds and spawn nothing; other missions spawn 6 to 8
			// enemies.
			Assert.Equal (_survival ? 82 : 0, _l.survivalTimer);
			Assert.InRange (_l.spawnCount, _survival ? 0 : 6, _survival ? 0 : 8);
			Assert.Equal (_l.isBossMode ? new[] { 1750, 3, 70 } : new[] { 1150, 1, 30 }, new[] { _l.rewardCoins, _l.rewardCandy, _l.rewardXP });
			// Each mission's HUD x is 200 per scene after the first, so scene 3 sits at 400.
			Assert.Equal (200f * ((int)_l.sceneId - 1), _l.hudPosition.x);
		}
	}

	[Fact]
	public void ActiveMissionsKeepSceneAndModeButRefreshRewards ()
	{
		LevelBase[] _levels = Map (4, 1);
		var _before = _levels.Select (_l => (_l.sceneId, _l.levelMode, _l.hudPosition)).ToArray ();
		Do ("MapController.BackClicked");
		SetPref (EKeys.KEY_PLAYER_LEVEL, 4);
		// Ads off means re-entering the map must show no interstitial.
		SetPref (EKeys.KEY_SHOW_ADS, 0);
		Logged ();
		Do ("MenuController.ComputerClicked");
		Assert.DoesNotContain ("Ad:", Logged ());
		Assert.Equal (_before, _levels.Select (_l => (_l.sceneId, _l.levelMode, _l.hudPosition)));
		// Scene, mode and position stay as first rolled, but enemy level and rewards are
		// recomputed for level 4.
		Assert.All (_levels, _l => Assert.Equal (new[] { 4, 1150 }, new[] { _l.enemyLevel, _l.rewardCoins }));
	}

	[Fact]
	public void MissionButtonOpensItsOwnMissionAndStartLoadsIt ()
	{
		LevelBase[] _levels = Map (4, 1);
		// Starting before choosing a mission does nothing, so the map stays loaded.
		Do ("MapController.StartMissionClicked");
		Assert.Equal ((int)EScenes.SCENE_COMPUTER, Engine.scene);
		// The second button opens the second level, whose banner sprite is "<sceneId> banner".
		Do ("click 2");
		LevelBase _mission = _levels.First (_l => Sprite ("Banner") == _l.sceneId + " banner");
		Assert.Same (_mission, _levels [1]);
		Assert.Equal (new[] { "" + _mission.rewardCoins, "" + _mission.rewardCandy, "" + _mission.rewardXP },
			new[] { Text ("RewardCoins"), Text ("RewardCandy"), Text ("RewardXp") });
		Do ("MapController.CloseMissionPopup");
		Assert.False (Obj ("StartMission").activeSelf);
		Do ("click 2", "MapController.StartMissionClicked");
		// Starting marks the mission as playing and loads the scene whose index is its sceneId.
		Assert.True (_mission.isPlaying);
		Assert.Equal ((int)_mission.sceneId, Engine.scene);
	}

	[Fact]
	public void MapBackLoadsTheMenu ()
	{
		Map (1, 1);
		Do ("MapController.BackClicked");
		Assert.Equal ((int)EScenes.SCENE_MENU, Engine.scene);
	}
}
