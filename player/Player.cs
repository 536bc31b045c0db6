// The start: plays Unity's part. It loads a scene (GameInit when none is named), runs the frames,
// and turns the commands read from standard input into touches, button presses and screen dumps.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Player
{
	public static void Main(string[] args)
	{
		Boot(args.Length > 0 ? args[0] : "GameInit", Console.Out);
		string szLine;
		while (!World.Quit && (szLine = Console.In.ReadLine()) != null)
		{
			Command(szLine);
			Console.Out.Flush();
		}
	}

	/// <summary>
	/// A new start of the program: everything of the last one is gone, the saved data is read
	/// again, and the scene is loaded.
	/// </summary>
	public static void Boot(string szScene, TextWriter output)
	{
		World.Reset();
		World.Out = output;
		AdMob.Reset();
		CodeStage.AntiCheat.PlayerPrefsObscured.Reset();
		tk2dSystem.CurrentPlatform = null;
		string[] size = (Environment.GetEnvironmentVariable("SCREEN") ?? "1024x768").Split('x');
		Screen.width = int.Parse(size[0]);
		Screen.height = int.Parse(size[1]);
		Screen.dpi = 160;
		Scenes.Register();
		World.LoadScene(szScene);
	}

	public static void Command(string szLine)
	{
		string[] words = szLine.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
			return;
		switch (words[0])
		{
			case "wait":
				Frames(Seconds(words[1]), null, TouchPhase.Stationary);
				break;
			case "tap":
				Touch(words, 0);
				break;
			case "hold":
				Touch(words, Seconds(words[3]));
				break;
			case "press":
				Press(words[1]);
				break;
			case "show":
				Show();
				break;
			default:
				World.Print("unknown command " + words[0]);
				break;
		}
	}

	static int Seconds(string szSeconds)
	{
		return (int)Math.Round(float.Parse(szSeconds, CultureInfo.InvariantCulture) * 30);
	}

	/// <summary>
	/// Runs frames while a finger, if any, stays on its point.
	/// </summary>
	static void Frames(int iFrames, Vector2? point, TouchPhase phase)
	{
		for (int i = 0; i < iFrames && !World.Quit; i++)
		{
			Touch[] touches = point == null ? new Touch[0] : new[] { new Touch { fingerId = 0, position = point.Value, phase = phase } };
			Input.Set(touches, point ?? Input.mousePosition, phase == TouchPhase.Began, phase == TouchPhase.Ended);
			World.Step();
			phase = TouchPhase.Stationary;
		}
		Input.Set(new Touch[0], Input.mousePosition, false, false);
	}

	/// <summary>
	/// A finger down for a frame, held the given frames, then lifted; the mouse follows it.
	/// </summary>
	static void Touch(string[] words, int iHeldFrames)
	{
		Vector2 point = new Vector2(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture));
		Frames(1, point, TouchPhase.Began);
		Frames(iHeldFrames, point, TouchPhase.Stationary);
		Frames(1, point, TouchPhase.Ended);
	}

	public static GameObject Find(string szName)
	{
		foreach (GameObject go in World.Objects())
			if (go.name == szName && go.activeInHierarchy)
				return go;
		return null;
	}

	/// <summary>
	/// As NGUI does for a tap on a button: OnPress(true), a frame, OnPress(false).
	/// </summary>
	static void Press(string szName)
	{
		GameObject button = Find(szName);
		if (button == null)
		{
			World.Print("no button " + szName);
			return;
		}
		button.SendMessage("OnPress", true);
		Frames(1, null, TouchPhase.Stationary);
		button.SendMessage("OnPress", false);
	}

	static void Show()
	{
		foreach (GameObject go in World.Objects())
		{
			if (!go.activeInHierarchy)
				continue;
			if (go.GetComponent<UILabel>() is UILabel label)
				World.Print(go.name + " \"" + label.text.Replace("\n", "\\n") + "\"");
			else if (go.GetComponent<UIWidget>() is UIWidget widget)
				World.Print(go.name + " alpha " + Format(widget.alpha));
			else if (go.GetComponent<UIButton>())
				World.Print(go.name + " button");
			else if (go.GetComponent<tk2dSprite>() is tk2dSprite sprite)
				World.Print(go.name + " sprite alpha " + Format(sprite.color.a));
			else if (go.GetComponent<DTFlashAnimator>() is DTFlashAnimator animator)
			{
				DTFlashAnim anim = animator.GetCurrentAnim();
				World.Print(go.name + " " + (anim ? anim.m_szName : "-") + " x=" + Format(go.transform.position.x));
			}
		}
	}

	static string Format(float f)
	{
		return f.ToString("0.##", CultureInfo.InvariantCulture);
	}
}
