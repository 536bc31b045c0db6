using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the game as a user does: a start of the player, then its commands; what it printed is
/// read back. The saved data lives in a file of the tests' own, fresh for each start unless kept.
/// </summary>
static class Play
{
	static StringWriter s_Out = new StringWriter();
	public static readonly string PrefsFile = Path.Combine(Path.GetTempPath(), "pumpkin-tests-" + Environment.ProcessId + ".dat");

	public static void Boot(string szScene, bool bKeepSavedData = false)
	{
		Environment.SetEnvironmentVariable("PREFS_FILE", PrefsFile);
		if (!bKeepSavedData)
			File.Delete(PrefsFile);
		s_Out = new StringWriter();
		Player.Boot(szScene, s_Out);
	}

	/// <summary>
	/// A start with no scene of the game's (it logs that the name isn't one): for components built
	/// by a test.
	/// </summary>
	public static void Empty()
	{
		Boot("none");
	}

	/// <summary>
	/// Runs the commands and returns what they printed.
	/// </summary>
	public static string Do(params string[] commands)
	{
		int iStart = s_Out.GetStringBuilder().Length;
		foreach (string szCommand in commands)
			Player.Command(szCommand);
		return s_Out.ToString().Substring(iStart);
	}

	public static string All { get { return s_Out.ToString(); } }

	/// <summary>
	/// Main's menu, then a game started past the how-to-play panel, conveyor rolling.
	/// </summary>
	public static void Game(int iSeed = 1)
	{
		Boot("Main");
		UnityEngine.Random.seed = iSeed;
		Do("wait 1", "press PlayButton", "press InGameHowToPlayPanelCloseButton", "wait 2.1");
	}

	/// <summary>
	/// Main's menu, then a new game held at its start, criterion orange: the belt stands and no
	/// pumpkin comes but those a test places.
	/// </summary>
	public static Game NewGame()
	{
		Boot("Main");
		Do("wait 1", "press PlayButton", "press InGameHowToPlayPanelCloseButton");
		Set(global::Game.Instance, "m_iGameplayState", global::Game.GameplayState_HowToPlay);
		Do("wait 0.2");
		return global::Game.Instance;
	}

	/// <summary>
	/// The object of that name in the loaded scene, active or not.
	/// </summary>
	public static GameObject Obj(string szName)
	{
		return World.Objects().First(go => go.name == szName);
	}

	public static int Lives { get { return Get<int>(global::Game.Instance, "m_iLives"); } }
	public static int Score { get { return Get<int>(global::Game.Instance, "m_iScore"); } }

	public static List<Pumpkin> Pumpkins()
	{
		return Get<List<Pumpkin>>(global::Game.Instance, "m_Pumpkins");
	}

	/// <summary>
	/// Takes a pumpkin of that class from the game's pool and puts it on the belt at x, as a spawn
	/// does.
	/// </summary>
	public static Pumpkin Place(string szClass, bool bPossessed, float x)
	{
		List<Pumpkin> pool = Get<List<Pumpkin>>(global::Game.Instance, "m_AllPumpkins");
		Pumpkin pumpkin = pool.First(p => p.m_MCClass == szClass + "_pumpkin_anime");
		pool.Remove(pumpkin);
		pumpkin.ResetPumpkin();
		pumpkin.m_bPossessed = bPossessed;
		pumpkin.m_bCheckedActive = true;
		Pumpkins().Add(pumpkin);
		pumpkin.gameObject.SetActive(true);
		pumpkin.transform.position = new Vector3(x, -120, 300);
		return pumpkin;
	}

	public static T Get<T>(object target, string szField)
	{
		return (T)Field(target, szField).GetValue(target);
	}

	public static void Set(object target, string szField, object value)
	{
		Field(target, szField).SetValue(target, value);
	}

	static FieldInfo Field(object target, string szField)
	{
		for (Type t = target.GetType(); t != null; t = t.BaseType)
			if (t.GetField(szField, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic) is FieldInfo f)
				return f;
		throw new ArgumentException(szField);
	}
}
