// The scenes and prefabs that Unity's editor held: each builds its objects and sets the fields that
// the inspector set. A script's field m_NAME of an object, component or AudioSource type points at
// the object NAME of the same scene or prefab; each AudioClip field gets a clip named NAME. The art is
// missing: animations are the placeholder files of anims/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Name-to-object map of the scene or prefab being built. Build and Prefab each start a fresh one,
/// so Wire never links across scenes or prefabs. A second object with the same name replaces the
/// first in it.
/// </summary>
static class Scenes
{
	static Dictionary<string, GameObject> s_Objects;

	/// <summary>
	/// Scenes are stored as builders that run only when World.LoadScene names them. The pumpkin
	/// prefabs, by contrast, are built right away, between World.Building being set true and set
	/// false.
	/// </summary>
	public static void Register()
	{
		World.Scenes["GameInit"] = () => Build(GameInit);
		// The m_szSceneToGo set here stays, because Wire touches only fields that are still null
		// and of a clip, object or component type.
		World.Scenes["AdIntro"] = () => Build(() => O("AdIntro", null, typeof(AdIntro)).GetComponent<AdIntro>().m_szSceneToGo = "NGIntro");
		World.Scenes["NGIntro"] = () => Build(() => O("NGIntro", null, typeof(NGIntro)));
		World.Scenes["AuthorIntro"] = () => Build(AuthorIntro);
		// The inner O runs first, so GamePreloader exists before ProgressBar is made its child.
		World.Scenes["GamePreloader"] = () => Build(() => O("ProgressBar", O("GamePreloader", null, typeof(GamePreloader)), typeof(UIProgressBar)));
		World.Scenes["Main"] = () => Build(Main);
		World.Scenes["AdOutro"] = () => Build(() => O("AdOutro", null, typeof(AdOutro)));

		World.Building = true;
		foreach (string szClass in new[] { "Sugarpie", "Unripe", "Browned", "Howden", "Cinderella", "Whiteghost", "Heal" })
			Prefab(szClass + "_pumpkin_anime", typeof(Pumpkin));
		Prefab("Spikemutant_pumpkin_anime", typeof(PumpkinMutant));
		Prefab("skullmutant_pumpkin_anime", typeof(PumpkinMutant));
		Prefab("Bombmutant_pumpkin_anime", typeof(PumpkinBomb), "pumpkinbomb_edgeboom");
		World.Building = false;
	}

	/// <summary>
	/// Wiring waits until the builder has made every object, so a field can point at an object
	/// created after its own. Only MonoBehaviours on objects still in the map are wired.
	/// </summary>
	static void Build(Action build)
	{
		s_Objects = new Dictionary<string, GameObject>();
		build();
		foreach (GameObject go in s_Objects.Values)
			foreach (Component c in go.GetComponents<MonoBehaviour>())
				Wire(c);
	}

	/// <summary>
	/// An object of the scene or prefab being built, with its components.
	/// </summary>
	static GameObject O(string szName, GameObject parent, params Type[] components)
	{
		// Components are added in the order given. Because the name is registered last, a later
		// object with the same name hides this one from Wire.
		GameObject go = new GameObject(szName);
		if (parent != null)
			go.transform.parent = parent.transform;
		foreach (Type type in components)
			go.AddComponent(type);
		s_Objects[szName] = go;
		return go;
	}

	/// <summary>
	/// Sets the local position with z at 0 and returns the same object, so it can wrap a creating
	/// call.
	/// </summary>
	static GameObject At(GameObject go, float x, float y)
	{
		go.transform.localPosition = new Vector3(x, y, 0);
		return go;
	}

	/// <summary>
	/// An object whose DTFlashAnimator plays these animations of anims/, with its script, if any.
	/// </summary>
	static GameObject Anim(string szName, GameObject parent, Type script, params string[] anims)
	{
		GameObject go = O(szName, parent, typeof(DTFlashAnimator));
		DTFlashAnimator animator = go.GetComponent<DTFlashAnimator>();
		// Each name becomes the text of anims/NAME.txt beside the program, in the order given. A
		// missing file makes ReadAllText throw and stops the build.
		animator.m_AnimFiles = Array.ConvertAll(anims, szAnim => new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "anims", szAnim + ".txt"))));
		if (script != null)
			go.AddComponent(script);
		return go;
	}

	static GameObject Button(string szName, GameObject parent)
	{
		// Every button carries both UIButton, which Player's Show reports as a button, and
		// DTButton.
		return O(szName, parent, typeof(UIButton), typeof(DTButton));
	}

	static void Wire(Component c)
	{
		foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
		{
			// For example, m_ScoreLabel looks for ScoreLabel, while a name without the prefix is
			// looked up as it stands.
			string szName = f.Name.StartsWith("m_") ? f.Name.Substring(2) : f.Name;
			// Fields already set are kept, so values the builders assign win. Value-type fields
			// box to non-null and are therefore always skipped.
			if (f.GetValue(c) != null)
				continue;
			// A clip is made from the name alone, whether or not an object of that name exists.
			if (f.FieldType == typeof(AudioClip))
				f.SetValue(c, new AudioClip(szName));
			else if (s_Objects.TryGetValue(szName, out GameObject go) && f.FieldType == typeof(GameObject))
				f.SetValue(c, go);
			else if (go != null && typeof(Component).IsAssignableFrom(f.FieldType))
				f.SetValue(c, go.GetComponent(f.FieldType));
		}
	}

	static void GameInit()
	{
		GameInit init = O("GameInit", null, typeof(GameInit)).GetComponent<GameInit>();
		init.m_szNextLevel = "AdIntro";
		init.m_szUIAtlasUHD = "UIAtlas4x";
		init.m_szUIAtlasHD = "UIAtlas2x";
		init.m_szUIAtlasSD = "UIAtlas1x";
		init.m_szFontUHD = "Font4x";
		init.m_szFontHD = "Font2x";
		init.m_szFontSD = "Font1x";
	}

	static void AuthorIntro()
	{
		AuthorIntro intro = O("AuthorIntro", null, typeof(AuthorIntro)).GetComponent<AuthorIntro>();
		// The pre-increment names the objects Logo1, Logo2 and so on. Every public field of
		// AuthorIntro gets one, so each must accept a tk2dSprite, and Wire later leaves them as
		// set.
		int iLogo = 0;
		// The three logos, in the order the script declares them.
		foreach (FieldInfo f in typeof(AuthorIntro).GetFields())
			f.SetValue(intro, O("Logo" + ++iLogo, null, typeof(tk2dSprite)).GetComponent<tk2dSprite>());
	}

	static void Main()
	{
		Game game = O("Game", null, typeof(Game), typeof(AudioSource)).GetComponent<Game>();
		// Set by hand because Wire would look for an object named Camera, and the camera object is
		// named GameCamera.
		game.m_Camera = O("GameCamera", null, typeof(Camera), typeof(GameCamera)).GetComponent<GameCamera>();
		// With half the view height at 384 world units, a 768-pixel-high screen (Boot's default
		// size) shows one unit per pixel. The UI camera below uses the same scale.
		game.m_Camera.camera.orthographicSize = 384;
		O("UICamera", null, typeof(Camera)).GetComponent<Camera>().orthographicSize = 384;
		O("Flash", null, typeof(Renderer));
		// Objects with no components, there so that a script field named after one can be wired to
		// it.
		O("BlackBarLeft", null);
		O("BlackBarRight", null);
		foreach (string szMusic in new[] { "MusicGame", "MusicFail", "MusicMenu" })
			O(szMusic, null, typeof(AudioSource));
		GameObject popup = O("AchievementPopup", null);
		// Nine medals, AchievementPopupMedal1 to AchievementPopupMedal9, each a UIWidget under the
		// popup.
		for (int i = 1; i <= 9; i++)
			O("AchievementPopupMedal" + i, popup, typeof(UIWidget));

		GameObject menuWorld = O("MenuWorld", null);
		GameObject monitor = Anim("MenuScreenMonitor", menuWorld, null, "menumonitor_drop", "menumonitor_idle");
		Anim("MenuScreenMonitorScreen", monitor, null, "menumonitorscreen_Happy", "menumonitorscreen_Transition", "menumonitorscreen_Idle");
		O("MenuTitle", null);

		GameObject menu = O("MenuScreen", null);
		foreach (string szButton in new[] { "Play", "Achievements", "Options", "Credits", "HowToPlay", "Highscores", "MoreGames" })
			Button(szButton + "Button", menu);
		GameObject achievements = O("AchievementsPanel", menu);
		Button("AchievementsPanelMenuButton", achievements);
		for (int i = 1; i <= 9; i++)
			O("AchievementsPanelMedal" + i, achievements, typeof(UIWidget));
		GameObject options = O("OptionsPanel", menu);
		Button("OptionsPanelMenuButton", options);
		// Each value label is made a child of the button it belongs to.
		O("MenuScreenMusicValue", Button("MenuScreenMusic", options), typeof(UILabel));
		O("MenuScreenSoundsValue", Button("MenuScreenSounds", options), typeof(UILabel));
		Button("CreditsPanelMenuButton", O("CreditsPanel", menu));
		Button("HowToPlayPanelMenuButton", O("HowToPlayPanel", menu));
		GameObject highscores = O("HighscoresPanel", menu);
		Button("HighscoresPanelMenuButton", highscores);
		O("HighscoresPanelBestScores", highscores, typeof(UILabel));

		GameObject world = O("GameWorld", null);
		foreach (string szName in new[] { "Windows", "WindowLights", "BGConveyor", "Fog" })
			O(szName, world);
		// The default animation is set after Anim, which only loads the files.
		Anim("Engine", world, typeof(Engine), "engine_run").GetComponent<DTFlashAnimator>().m_szDefaultAnim = "engine_run";
		Anim("SpeedMeter", world, typeof(SpeedMeter), "SpeedMeter");
		Anim("Machine", world, typeof(Machine), "machine_steam");
		Anim("Pipe", world, typeof(Pipe), "pipe_steam");
		GameObject lights = O("CrusherLights", world, typeof(CrusherLights));
		for (int i = 1; i <= 3; i++)
			O("Light" + i, lights, typeof(tk2dSprite));
		Anim("RedLight", world, typeof(RedLight), "redlight_Flash", "redlight_LongFlash", "redlight_VeryLongFlash", "redlight_EndlessFlash", "redlight_Idle");
		GameObject scanner = Anim("ScanMonitor", world, typeof(ScanMonitor), "scanner_scan", "scanner_idle");
		O("ScanSound", scanner, typeof(AudioSource));
		foreach (string szDisplay in new[] { "FailDisplay", "PassDisplay", "WarningDisplay" })
			O(szDisplay, scanner, typeof(tk2dSprite));
		Anim("Charger", scanner, null, "ScanChargeFull");
		O("ScanSpot", world, typeof(tk2dSprite));
		GameObject mainMonitor = Anim("MainMonitor", world, typeof(MainMonitor), "monitor_drop", "monitor_idle", "monitor_lift");
		Anim("MainScreen", mainMonitor, null, "monitorscreen_Transition", "monitorscreen_Orange", "monitorscreen_Green", "monitorscreen_Brown",
			"monitorscreen_Yellow", "monitorscreen_Red", "monitorscreen_White", "monitorscreen_Idle", "monitorscreen_Neutral", "monitorscreen_Angry", "monitorscreen_Happy");
		O("LaughSound", mainMonitor, typeof(AudioSource));
		O("ScreamSound", mainMonitor, typeof(AudioSource));
		// Wire fills only single fields, so the list of belts is made and filled here, Belt1 then
		// Belt2.
		game.m_Belts = new List<ConveyorBelt>();
		foreach (string szBelt in new[] { "Belt1", "Belt2" })
		{
			GameObject belt = Anim(szBelt, world, typeof(ConveyorBelt), "conveyor_belt");
			belt.GetComponent<DTFlashAnimator>().m_szDefaultAnim = "conveyor_belt";
			game.m_Belts.Add(belt.GetComponent<ConveyorBelt>());
		}
		// At wraps the Crusher to place it 150 units left of its parent's origin.
		At(Anim("Crusher", world, typeof(Crusher), "crusher_idle1", "crusher_idle2", "crusher_crush1", "crusher_crush2", "crusher_blowup"), -150, 0);

		GameObject hud = O("HudScreen", null);
		// The top bar sits 350 units above its parent's origin.
		GameObject topBar = At(O("HudTopBar", hud), 0, 350);
		O("LivesLabel", topBar, typeof(UILabel));
		O("ScoreLabel", topBar, typeof(UILabel));
		Button("InGameHowToPlayPanelCloseButton", O("InGameHowToPlayPanel", hud));

		GameObject result = O("ResultWorld", null);
		Anim("ResultScreenVideo", result, null, "ending_anim");
		// ResultVideoScreen is placed at the root, not under ResultWorld.
		O("ResultVideoScreen", null);
		GameObject score = O("ResultScoreScreen", null);
		foreach (string szLabel in new[] { "ResultScreenScore", "ResultScreenBestScore", "ResultScreenBestScores" })
			O(szLabel, score, typeof(UILabel));
		Button("ResultScreenRetryButton", score);
		Button("ResultScreenMenuButton", score);
	}

	/// <summary>
	/// A pumpkin prefab, Prefabs/CLASS, with its animations, sounds and stack anchor.
	/// </summary>
	static void Prefab(string szClass, Type script, params string[] extraAnims)
	{
		// A fresh map per prefab, so its Wire call sees only the pumpkin and its StackAnchor.
		s_Objects = new Dictionary<string, GameObject>();
		// Only an exact PumpkinMutant gets the morph and walk files. For Bombmutant the list is
		// pumpkin_idle, pumpkin_explode, pumpkin_flash, pumpkinbomb_edgeboom.
		bool bMutant = script == typeof(PumpkinMutant);
		List<string> anims = new List<string> { "pumpkin_idle", "pumpkin_explode", "pumpkin_flash" };
		if (bMutant)
			anims.AddRange(new[] { "mutant_morph", "mutant_walk" });
		anims.AddRange(extraAnims);
		GameObject go = Anim(szClass, null, script, anims.ToArray());
		// The anchor sits 60 units above the pumpkin's origin.
		At(O("StackAnchor", go), 0, 60);
		DTFlashAnimator animator = go.GetComponent<DTFlashAnimator>();
		animator.m_szDefaultAnim = "pumpkin_idle";
		animator.m_bResetAnimOnActivate = true;
		Pumpkin pumpkin = go.GetComponent<Pumpkin>();
		pumpkin.m_szIdleAnim = "pumpkin_idle";
		pumpkin.m_szExplodeAnims = new List<string> { "pumpkin_explode" };
		pumpkin.m_szFlashAnim = "pumpkin_flash";
		pumpkin.m_CrushSounds = new List<AudioClip> { new AudioClip("CrushSound") };
		if (pumpkin is PumpkinMutant mutant)
		{
			mutant.m_szMorphAnim = "mutant_morph";
			mutant.m_szWalkAnim = "mutant_walk";
			mutant.m_HitSounds = new List<AudioClip> { new AudioClip("HitSound") };
		}
		// Only the Pumpkin script is wired, unlike Build, which wires every MonoBehaviour. The
		// lists set above are non-null and stay as they are.
		Wire(pumpkin);
		// The built pumpkin is registered under Prefabs/ plus its name, for example
		// Prefabs/Heal_pumpkin_anime.
		World.AddAsset("Prefabs/" + szClass, go);
	}
}
