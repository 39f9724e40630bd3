// The start: it plays the engine's part and no more. It builds the objects of each scene the game loads,
// with their serialized fields, runs the frames and hands the player's clicks to the game, a line each
// from standard input: "Class.Method [int]" calls a public handler of a live component, "click N"
// clicks the N-th button on screen, "wait N" lets N seconds pass. After each line it prints the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes
{
	/// <summary>
	/// Objects made by Popup. Show lists these by name even with no button, text or sprite, so an
	/// open popup still shows; entries are never removed, but objects of earlier scenes are gone
	/// from Engine.objects and so are never printed.
	/// </summary>
	static readonly List<GameObject> popups = new List<GameObject> ();
	/// <summary>
	/// The products asset, built anew by Splash on each launch and given to each scene's
	/// InAppManager; PiggyBank reads its list, so the splash scene must be built before the shop.
	/// </summary>
	public static InAppInfo products;

	/// <summary>
	/// Prints the screen once after the launch, then after each non-blank input line; blank lines
	/// are skipped without an echo, and the loop ends when standard input ends.
	/// </summary>
	static void Main ()
	{
		Launch ();
		Show ();
		string _line;
		while ((_line = Console.ReadLine ()) != null) {
			if (_line.Trim () != "") {
				Console.WriteLine ("> " + _line);
				if (!Do (_line)) {
					Console.WriteLine ("   nothing to do for: " + _line);
				}
				Show ();
			}
		}
	}

	/// <summary>
	/// A new launch: the first scene loads, then _seconds pass.
	/// </summary>
	public static void Launch (float _seconds = 1f)
	{
		// Clearing saved settings makes every launch a first run: GameManager's Awake finds no
		// first-launch flag and resets coins, candy, level and sound settings.
		Engine.Reset ();
		// Must be set before the load below, since Engine calls it at the end of the frame that
		// applies the load.
		Engine.sceneBuilder = Build;
		// LoadScene only records the index: the splash objects are built at the end of the first
		// frame Wait runs, and their Awake and Start run in the frame after.
		SceneManager.LoadScene ((int)EScenes.SCENE_SPLASH);
		Wait (_seconds);
	}

	public static void Wait (float _seconds)
	{
		// Twenty frames of 0.05 seconds per second, rounding up: 0.5 gives 10 frames, 0.51 gives
		// 11 (i runs while below 10.2), and zero or less gives none.
		for (int i = 0; i < _seconds * 20f; i++) {
			Engine.Frame (0.05f);
		}
	}

	/// <summary>
	/// One line of the player's input, then a second passes; false when it names nothing on screen.
	/// </summary>
	public static bool Do (string _line)
	{
		// The first word is the command or Class.Method; the rest are its arguments.
		string[] _words = _line.Trim ().Split (' ');
		if (_words [0] == "wait") {
			// Parsed in invariant culture, so "wait 2.5" runs 50 frames; unlike the other commands
			// it adds no extra second.
			Wait (float.Parse (_words [1], CultureInfo.InvariantCulture));
			return true;
		}
		if (_words [0] == "click") {
			// Buttons are counted from 1 in the order Show prints them; ElementAtOrDefault gives
			// null for 0, a negative number or one past the last, which reports nothing to do.
			Button _button = Buttons ().ElementAtOrDefault (int.Parse (_words [1]) - 1);
			if (_button == null) {
				return false;
			}
			// A button with no listeners does nothing, yet the line still counts as done and a
			// second passes.
			_button.onClick.Invoke ();
		} else {
			string[] _call = _words [0].Split ('.');
			// Looked up by plain name in the assembly holding GameManager, so only classes there
			// without a namespace are found.
			Type _type = typeof (GameManager).Assembly.GetType (_call [0]);
			// The target is the first active object, in Engine.objects order, carrying that type
			// or a subclass; components on inactive popups cannot be called.
			Component _target = _type == null ? null : Engine.objects.Where (_o => _o.activeInHierarchy).Select (_o => _o.GetComponent (_type)).FirstOrDefault (_c => _c != null);
			// GetMethod finds a public method by name alone; with "Class.Method" the last part is
			// the name, and an overloaded name throws AmbiguousMatchException.
			MethodInfo _method = _target?.GetType ().GetMethod (_call.Last ());
			if (_method == null) {
				return false;
			}
			// Each further word is parsed as an int and passed in order, so the count must match
			// the method's parameters and each must accept an int; DoNotWrapExceptions lets the
			// handler's own exception through rather than a TargetInvocationException.
			_method.Invoke (_target, BindingFlags.DoNotWrapExceptions, null, _words.Skip (1).Select (_w => (object)int.Parse (_w)).ToArray (), null);
		}
		// The second lets a newly loaded scene build, wake and start, and short fades and
		// coroutines finish, before the screen is printed.
		Wait (1f);
		return true;
	}

	static IEnumerable<Button> Buttons ()
	{
		// Same filter and order as Show, so the numbers printed there match the click numbers
		// here.
		return Engine.objects.Where (_o => _o.activeInHierarchy).Select (_o => _o.GetComponent<Button> ()).Where (_b => _b != null);
	}

	/// <summary>
	/// The scene, then each active button, text, picture and popup.
	/// </summary>
	public static void Show ()
	{
		Console.WriteLine ("== " + (EScenes)Engine.scene);
		int _count = 0;
		// Objects print in creation order, so objects kept from earlier scenes come before the
		// current scene's.
		foreach (GameObject _obj in Engine.objects.Where (_o => _o.activeInHierarchy)) {
			Text _text = _obj.GetComponent<Text> ();
			Image _image = _obj.GetComponent<Image> ();
			// Each object prints once, by the first match below: a button hides any text or sprite
			// on the same object, an empty text falls through to the sprite and then to the popup
			// list, and anything else prints nothing.
			if (_obj.GetComponent<Button> () != null) {
				Console.WriteLine ("   [button " + ++_count + "]");
			} else if (!string.IsNullOrEmpty (_text?.text)) {
				Console.WriteLine ("   " + _obj.name + ": " + _text.text);
			} else if (_image?.sprite != null) {
				Console.WriteLine ("   " + _obj.name + ": " + _image.sprite.name);
			} else if (popups.Contains (_obj)) {
				Console.WriteLine ("   [" + _obj.name + "]");
			}
		}
	}

	/// <summary>
	/// Scenes without a case, such as the mission scenes, load empty apart from objects kept with
	/// DontDestroyOnLoad.
	/// </summary>
	static void Build (int _scene)
	{
		switch ((EScenes)_scene) {
		case EScenes.SCENE_SPLASH:
			Splash ();
			break;
		case EScenes.SCENE_MENU:
			Menu ();
			break;
		case EScenes.SCENE_COMPUTER:
			Map ();
			break;
		case EScenes.SCENE_PIGGYBANK:
			PiggyBank ();
			break;
		}
	}

	static void Splash ()
	{
		// Prices match the GoogleIAB listing; Product makes the gold-coin and candy packs
		// consumable and the other two one-time.
		products = new InAppInfo { InAppList = new[] {
			Product ("goldcoin_pack", EInAppProductId.INAPP_GOLDCOIN, ECurrencyType.CURRENCY_TYPE_GOLDCOIN, 1000, 0.99f),
			Product ("candy_pack", EInAppProductId.INAPP_CANDY, ECurrencyType.CURRENCY_TYPE_CANDY, 10, 1.99f),
			Product ("no_ads", EInAppProductId.INAPP_NOADS, ECurrencyType.CURRENCY_TYPE_OTHER, 0, 2.99f),
			Product ("unlock_all_guns", EInAppProductId.INAPP_UNLOCKALLGUNS, ECurrencyType.CURRENCY_TYPE_OTHER, 0, 4.99f) } };
		GameObject _game = Obj ("GameManager");
		// LevelManager and InventoryManager sit on GameManager's own object, so they are kept
		// across scene loads with it.
		Add<GameManager> (_game, "LevelManagerRef", _game.AddComponent<LevelManager> (), "InventoryManagerRef", _game.AddComponent<InventoryManager> ());
		// The sfx clips follow EGameSfx order, click then buy, as SoundManager indexes them.
		Add<SoundManager> (_game, "musicSource", Add<AudioSource> (_game, "clip", Blank<AudioClip> ("music")), "sfxSource", _game.AddComponent<AudioSource> (),
			"sfxClips", new[] { Blank<AudioClip> ("click"), Blank<AudioClip> ("buy") });
		// isPro stays false, so this runs as the free build.
		_game.AddComponent<ProChecker> ();
		Add<ShareGameController> (_game, "androidGameURL", "https://play.google.com/store/apps/details?id=GAME_ID",
			"androidProGameURL", "https://play.google.com/store/apps/details?id=GAME_PRO_ID");
		GameObject _fader = Obj ("Fader");
		// Loading is a child of the Fader object, so it is kept with it; Fader switches it on and
		// off during a load.
		Add<Fader> (_fader, "fadeImage", _fader.AddComponent<Image> (), "loadingObj", Popup ("Loading", _fader), "fadeTime", 0.3f);
		GameObject _splash = Obj ("Splash");
		InAppManager _inApp = Add<InAppManager> (Obj ("InAppManager"), "InAppAsset", products);
		Add<SplashController> (_splash, "tapObj", Popup ("TapToPlay", _splash), "inAppManagerRef", _inApp);
	}

	static InAppBase Product (string _id, EInAppProductId _productId, ECurrencyType _currency, int _count, float _price)
	{
		// isAvailable stays false here; no_ads, with CURRENCY_TYPE_OTHER, comes out not
		// consumable.
		return new InAppBase { purchaseId = _id, productId = _productId, currencyType = _currency, productBuyCount = _count, price = _price,
			isConsumable = _currency != ECurrencyType.CURRENCY_TYPE_OTHER };
	}

	static void Menu ()
	{
		GameObject _menu = Obj ("Menu");
		string[] _names = { "RayGunShop", "PiggyBank", "RibbonShop", "ToyBox", "Computer" };
		MenuData[] _points = new MenuData [_names.Length];
		for (int i = 0; i < _names.Length; i++) {
			GameObject _image = Obj (_names [i], _menu);
			_image.AddComponent<Image> ();
			GameObject _point = Obj (_names [i] + "Point", _image);
			// Points stand 100 units apart along x at height 50, so Computer, the fifth, is at
			// (400, 50, 0).
			_point.transform.position = new Vector3 (100f * i, 50f, 0f);
			// The cast holds because every GameObject's transform is a RectTransform.
			_points [i] = new MenuData { fadeImage = _image.AddComponent<FadeInOutImage> (), arrowPoints = (RectTransform)_point.transform };
		}
		// The two switches are children of Settings, so they are hidden while it is inactive.
		GameObject _settings = Popup ("Settings", _menu);
		Add<MenuController> (Obj ("MenuController", _menu), "arrowRef", Obj ("Arrow", _menu), "menuDataList", _points,
			"totalGoldCoins", Label ("Coins", _menu), "totalCandy", Label ("Candy", _menu),
			"menuScreen", new[] { _settings, Popup ("Credits", _menu), Popup ("Languages", _menu), Popup ("Help", _menu) },
			"messageScreenRef", Popup ("ResetConfirm", _menu), "switchMusicRef", Switch ("MusicSwitch", _settings), "switchSfxRef", Switch ("SfxSwitch", _settings));
		Add<BoogeymanDialogue> (Obj ("Boogeyman", _menu), "dialogues", new[] { "Boo!", "Who is under your bed?", "Sweet dreams..." },
			"textPop", Label ("Speech", _menu));
		GameObject _camera = Obj ("Camera");
		_camera.transform.position = new Vector3 (0f, 5f, -10f);
		// House is an empty root object at the origin, outside Menu.
		Add<CameraOrbit> (_camera, "target", Obj ("House").transform, "speed", 10f);
	}

	static SwitchImage Switch (string _name, GameObject _parent)
	{
		GameObject _switch = Obj (_name, _parent);
		_switch.AddComponent<Image> ();
		return Add<SwitchImage> (_switch, "spriteOn", Blank<Sprite> ("on"), "spriteOff", Blank<Sprite> ("off"));
	}

	static void Map ()
	{
		GameObject _canvas = Obj ("Map");
		GameObject _popup = Popup ("StartMission", _canvas);
		// One entry per mission scene, with sprites named from the enum, e.g. "SCENE_SWAMP
		// banner".
		ImageData[] _images = new[] { EScenes.SCENE_BARNYARD, EScenes.SCENE_SWAMP, EScenes.SCENE_CRYSTALMINE }.Select (_scene => new ImageData {
			sceneId = _scene, buttonImages = new[] { Blank<Sprite> (_scene + " button") }, popupImage = Blank<Sprite> (_scene + " banner") }).ToArray ();
		// The root points are root objects, not children of the Map canvas.
		Add<MapController> (Obj ("MapController", _canvas), "canvasParent", _canvas,
			"BarnyardRootPoint", Root ("Barnyard", 0f), "SwampRootPoint", Root ("Swamp", 200f), "CrystalMineRootPoint", Root ("CrystalMine", 400f),
			"objStartMission", _popup, "totalGoldCoins", Label ("Coins", _canvas), "totalCandy", Label ("Candy", _canvas),
			"rewardCoins", Label ("RewardCoins", _popup), "rewardCandy", Label ("RewardCandy", _popup), "rewardXp", Label ("RewardXp", _popup),
			"imagePopupBanner", Obj ("Banner", _popup).AddComponent<Image> (), "imageData", _images);
	}

	static RootPoint Root (string _name, float _x)
	{
		GameObject _root = Obj (_name);
		SpawnPoint[] _points = new SpawnPoint [2];
		for (int i = 0; i < _points.Length; i++) {
			// Both spawn points share the name _name + "Spawn" and differ by y: for Swamp, (200,
			// 0, 0) and (200, 100, 0).
			_points [i] = Obj (_name + "Spawn", _root).AddComponent<SpawnPoint> ();
			_points [i].transform.position = new Vector3 (_x, 100f * i, 0f);
		}
		return Add<RootPoint> (_root, "spawnPoints", _points);
	}

	static void PiggyBank ()
	{
		GameObject _shop = Obj ("Shop");
		GameObject _message = Popup ("Message", _shop);
		// One cost label per product, in the asset's order and named by its purchase id, the order
		// InAppController expects.
		Add<InAppController> (_shop, "totalCostInfo", products.InAppList.Select (_p => Label (_p.purchaseId, _shop)).ToArray (),
			"spinnerObj", Popup ("Spinner", _shop), "messageObj", _message, "messageText", Label ("MessageText", _message),
			"totalGoldCoins", Label ("Coins", _shop), "totalCandy", Label ("Candy", _shop));
		// The scene's own copy, which gives way to the first scene's instance.
		Add<InAppManager> (Obj ("InAppManager"), "InAppAsset", products);
	}

	static GameObject Obj (string _name, GameObject _parent = null, bool _active = true)
	{
		GameObject _obj = new GameObject (_name);
		if (_parent != null) {
			_obj.transform.SetParent (_parent.transform);
		}
		_obj.SetActive (_active);
		return _obj;
	}

	static GameObject Popup (string _name, GameObject _parent)
	{
		GameObject _popup = Obj (_name, _parent, false);
		popups.Add (_popup);
		return _popup;
	}

	static Text Label (string _name, GameObject _parent)
	{
		return Obj (_name, _parent).AddComponent<Text> ();
	}

	static T Blank<T> (string _name) where T : UnityEngine.Object, new()
	{
		// Sprites and clips carry only a name, which Show and the audio log print.
		return new T { name = _name };
	}

	/// <summary>
	/// Adds a component and sets its serialized fields, public or private, as the scene file would.
	/// </summary>
	static T Add<T> (GameObject _obj, params object[] _fields) where T : Component
	{
		// Fields are set right after AddComponent, before Awake runs on the next frame, as a
		// loaded scene's values would be.
		T _component = _obj.AddComponent<T> ();
		for (int i = 0; i < _fields.Length; i += 2) {
			// Arguments come in name/value pairs; GetField finds fields declared on T or public
			// inherited ones, and a name it cannot find makes SetValue throw
			// NullReferenceException.
			typeof (T).GetField ((string)_fields [i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue (_component, _fields [i + 1]);
		}
		return _component;
	}
}
