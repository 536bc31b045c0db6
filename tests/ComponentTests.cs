/*
 * Tests game helpers against the stubbed engine: event dispatch when listeners change
 * mid-dispatch, UI helpers on DTMonoBehaviour, camera shakes, PlayerPrefsX storage across a
 * restart, maths and random helpers, the viewport camera and the tile-map coin. Most tests build
 * objects straight into an empty scene, where AddComponent wakes scripts at once. Tests that need
 * the engine's frame use Play.Do waits, since Start, end-of-frame destroys and visibility messages
 * only happen when World.Step runs.
 */
using System.Collections.Generic;
using CodeStage.AntiCheat;
using UnityEngine;
using Xunit;

/// <summary>
/// On each event it hears, removes itself and adds the other listener.
/// </summary>
public class Swapper : DTMonoBehaviour
{
	public Listener Other;
	public int Calls;

	public override void OnEvent(DTEvent evt)
	{
		Calls++;
		DTMonoBehaviour sender = evt.GetSender();
		// Both changes are made while the sender is still dispatching this event, which is what
		// the dispatch test relies on.
		sender.RemoveEventListener(evt.GetName(), this);
		sender.AddEventListener(evt.GetName(), Other);
	}
}

/// <summary>
/// On each event it hears, dispatches Pong from the sender.
/// </summary>
public class Relay : DTMonoBehaviour
{
	public override void OnEvent(DTEvent evt)
	{
		// Dispatching from inside OnEvent nests a second dispatch within the first.
		evt.GetSender().DispatchEvent("Pong");
	}
}

public class ComponentTests
{
	[Fact]
	public void ListenersChangedDuringADispatchTakeEffectAfterIt()
	{
		Play.Empty();
		GameObject go = new GameObject("Dispatcher");
		DTMonoBehaviour dispatcher = go.AddComponent<DTMonoBehaviour>();
		Listener listener = go.AddComponent<Listener>();
		Swapper swapper = go.AddComponent<Swapper>();
		swapper.Other = listener;
		dispatcher.AddEventListener("Ping", swapper);
		dispatcher.AddEventListener("Ping", listener);
		// listener is registered twice, so the first Ping reaches it twice, while swapper's
		// removal of itself and its extra add of listener wait until that dispatch ends.
		dispatcher.AddEventListener("Ping", listener);
		dispatcher.DispatchEvent("Ping");
		Assert.Equal(1, swapper.Calls);
		Assert.Equal(new[] { "Ping", "Ping" }, listener.Heard);
		// The list now holds listener three times and no swapper, so Heard grows from 2 to 5.
		dispatcher.DispatchEvent("Ping");
		Assert.Equal(1, swapper.Calls);
		Assert.Equal(5, listener.Heard.Count);
		// One removal takes out all three registrations: the Ping after it reaches nobody and the
		// count stays 5.
		dispatcher.RemoveEventListener("Ping", listener);
		dispatcher.DispatchEvent("Ping");
		dispatcher.DispatchEvent("Pong");
		Assert.Equal(5, listener.Heard.Count);

		// A dispatch from inside a listener leaves the outer one's changes queued.
		Listener first = go.AddComponent<Listener>(), second = go.AddComponent<Listener>();
		Swapper outerSwapper = go.AddComponent<Swapper>();
		outerSwapper.Other = second;
		// Relay is registered first, so its nested Pong dispatch runs before outerSwapper makes
		// its change.
		dispatcher.AddEventListener("Outer", go.AddComponent<Relay>());
		dispatcher.AddEventListener("Outer", outerSwapper);
		dispatcher.AddEventListener("Outer", first);
		dispatcher.DispatchEvent("Outer");
		// first hears Outer once and second not at all, so the listener added during the outer
		// dispatch is not called within it.
		Assert.Equal(new[] { "Outer" }, first.Heard);
		Assert.Empty(second.Heard);
	}

	[Fact]
	public void PopupIndexGridClearingAndOverlayPositions()
	{
		Play.Empty();
		GameObject go = new GameObject("UI");
		DTMonoBehaviour helper = go.AddComponent<DTMonoBehaviour>();
		UIPopupList list = go.AddComponent<UIPopupList>();
		list.items.AddRange(new[] { "Low", "High" });
		list.value = "High";
		// The index is the value's position in items; a value not in the list gives -1.
		Assert.Equal(1, helper.GetUIPopupListSelectedIndex(list));
		list.value = "None";
		Assert.Equal(-1, helper.GetUIPopupListSelectedIndex(list));

		UIGrid grid = new GameObject("Grid").AddComponent<UIGrid>();
		GameObject kept = new GameObject("Kept"), gone = new GameObject("Gone");
		kept.transform.parent = grid.transform;
		// Without destroying, the child is unparented and switched off.
		helper.ClearGrid(grid, false);
		Assert.Null(kept.transform.parent);
		Assert.False(kept.activeSelf);
		gone.transform.parent = grid.transform;
		helper.ClearGrid(grid, true);
		// Destroys happen at the end of World.Step, so one frame must pass before gone compares
		// equal to null through the stub's == operator.
		Play.Do("wait 0.034");
		Assert.True(gone == null);

		Camera world = new GameObject("WorldCamera").AddComponent<Camera>();
		world.orthographicSize = 384;
		world.cullingMask = 1;
		Camera overlay = new GameObject("OverlayCamera").AddComponent<Camera>();
		// Mask 1 covers only layer 0, and 1 << 5 = 32 covers only layer 5, the widget's layer, so
		// the widget matches the overlay camera's mask and not the world camera's.
		overlay.cullingMask = 1 << 5;
		GameObject parent = new GameObject("Panel");
		parent.transform.position = new Vector3(1, 0, 0);
		GameObject widget = new GameObject("Widget");
		widget.layer = 5;
		widget.transform.parent = parent.transform;
		Vector3 position = helper.GetOverlayPosition(widget.transform, new Vector3(256, 192, 0), world);
		Assert.Equal(-1 + 10 / 3f, position.x, 4);
		Assert.Equal(2.5f, position.y, 4);
	}

	[Fact]
	public void NamedShakesFadeInHoldFadeOutAndStopShakeEndsThem()
	{
		Play.Empty();
		GameCamera camera = new GameObject("Camera").AddComponent<GameCamera>();
		camera.AddShake("fade", 10, 1, 1, 1);
		for (int i = 0; i < 10; i++)
		{
			// The position is put back at zero before each update, so each check sees one update's
			// offset; the bound 10 * 0.05 * i + 0.001 is 0.001 at the first update and 0.451 at
			// the tenth, so the shake may only grow in.
			camera.transform.position = Vector3.zero;
			camera.UpdateShake(0.05f);
			Assert.InRange(System.Math.Abs(camera.transform.position.x), 0, 10 * 0.05f * i + 0.001f);
		}
		camera.Reset();
		camera.AddShake("fade", 10, 0, 1, 0);
		// One update of 1.01 seconds runs this shake past its end, so the update after it moves
		// nothing.
		camera.UpdateShake(1.01f);
		camera.transform.position = Vector3.zero;
		camera.UpdateShake(0.1f);
		Assert.Equal(Vector3.zero, camera.transform.position);

		// With -1 as its fourth argument the shake does not end by itself: fifty one-second
		// updates still leave the camera moved.
		camera.AddShake("endless", 2, 0, -1, 0);
		for (int i = 0; i < 50; i++)
			camera.UpdateShake(1);
		Assert.NotEqual(Vector3.zero, camera.transform.position);
		// StopShake with 0 ends it by the next update, after which the shake list, read by
		// reflection, is empty.
		camera.StopShake("endless", 0);
		camera.transform.position = Vector3.zero;
		camera.UpdateShake(0.1f);
		Assert.Equal(Vector3.zero, camera.transform.position);
		Assert.Empty(Play.Get<List<CameraShake>>(camera, "m_Shakes"));
	}

	[Fact]
	public void PlayerPrefsXKeepsValuesArraysAndListsThroughARestart()
	{
		Play.Empty();
		PlayerPrefsX.SetIntArray("ints", new[] { 3, -1 });
		PlayerPrefsX.SetFloatArray("floats", new[] { 0.5f });
		PlayerPrefsX.SetStringArray("strings", new[] { "a", "b" });
		PlayerPrefsX.SetStrings("list", new List<string> { "x", "y" });
		PlayerPrefsX.SetFloats("floatList", new List<float> { 2.5f });
		PlayerPrefsX.SetBools("bools", new List<bool> { true, false, true });
		PlayerPrefsX.SetVector3("vector", new Vector3(1, 2, 3));
		PlayerPrefsX.Setbool("flag", true);
		PlayerPrefsX.SetInt("int", 4);
		PlayerPrefsX.SetFloat("float", 1.5f);
		PlayerPrefsX.SetString("string", "text");
		PlayerPrefsObscured.Save();
		// The saved file must not hold the stored string as plain text.
		Assert.DoesNotContain("text", System.IO.File.ReadAllText(Play.PrefsFile));

		// Boot restarts the program, so every value read below comes back from the saved file.
		Play.Boot("none", true);
		Assert.Equal(new[] { 3, -1 }, PlayerPrefsX.GetIntArray("ints"));
		Assert.Equal(new[] { 0.5f }, PlayerPrefsX.GetFloatArray("floats"));
		Assert.Equal(new[] { "a", "b" }, PlayerPrefsX.GetStringArray("strings"));
		Assert.Equal(new[] { "x", "y" }, PlayerPrefsX.GetStrings("list"));
		Assert.Equal(new[] { 2.5f }, PlayerPrefsX.GetFloats("floatList"));
		Assert.Equal(new[] { true, false, true }, PlayerPrefsX.GetBools("bools"));
		// The bool list is stored as a single string of 1 and 0 joined by |.
		Assert.Equal("1|0|1", PlayerPrefsX.GetString("bools"));
		Assert.Equal(new Vector3(1, 2, 3), PlayerPrefsX.GetVector3("vector"));
		Assert.True(PlayerPrefsX.Getbool("flag"));
		Assert.Equal(4, PlayerPrefsX.GetInt("int"));
		Assert.Equal(1.5f, PlayerPrefsX.GetFloat("float"));
		Assert.Equal("text", PlayerPrefsX.GetString("string"));
	}

	[Fact]
	public void PlayerPrefsXDeletesOnEmptyArraysAndFallsBackOnDefaults()
	{
		Play.Empty();
		PlayerPrefsX.SetInts("scores", new List<int> { 1 });
		// Saving an empty list deletes the key instead of storing nothing, and reading it back
		// gives an empty list.
		PlayerPrefsX.SetInts("scores", new List<int>());
		Assert.False(PlayerPrefsX.HasKey("scores"));
		Assert.Empty(PlayerPrefsX.GetInts("scores"));
		// A missing key yields the default repeated to the asked length, here 7 three times.
		Assert.Equal(new[] { 7, 7, 7 }, PlayerPrefsX.GetIntArray("missing", 7, 3));
		Assert.Equal(new[] { 0.5f, 0.5f }, PlayerPrefsX.GetFloatArray("missing", 0.5f, 2));
		Assert.Equal(new[] { "-" }, PlayerPrefsX.GetStringArray("missing", "-", 1));
		Assert.Equal(Vector3.zero, PlayerPrefsX.GetVector3("missing"));
		Assert.Equal(9, PlayerPrefsX.GetInt("missing", 9));
		Assert.False(PlayerPrefsX.Getbool("missing"));
		PlayerPrefsX.Setbool("flag", false);
		// Setbool stores false as the int 0 under the same key.
		Assert.Equal(0, PlayerPrefsX.GetInt("flag"));
		PlayerPrefsX.DeleteAll();
		Assert.False(PlayerPrefsX.HasKey("flag"));
	}

	[Fact]
	public void MathsHelpers()
	{
		Assert.Equal(2, Maths.DeltaInterpolateTo(0, 10, 0.1f, 2), 4);
		Assert.Equal(10, Maths.DeltaInterpolateTo(0, 10, 1, 5));
		Assert.Equal(3, Maths.DeltaInterpolateTo(3, 10, 0, 5));
		Assert.Equal(10, Maths.DeltaInterpolateTo(9.99999f, 10, 0.1f, 1));
		Assert.True(Maths.Approximately(1, 1.05f));
		Assert.False(Maths.Approximately(1, 1.2f));
		Assert.Equal(270, Maths.GetAngleZFromDir(new Vector3(0, -1, 0)), 3);
		Assert.Equal(90, Maths.GetAngleZFromDir(new Vector3(0, 1, 0)), 3);
		Assert.Equal(315, Maths.GetAngleYFromDir(new Vector3(0.70710678f, 0, -0.70710678f)), 3);
		// The result is signed: crossing 0 from 350 to 10 is +20, and the reverse is -20.
		Assert.Equal(20, Maths.GetShortestAngleBetween(350, 10));
		Assert.Equal(-20, Maths.GetShortestAngleBetween(10, 350));
		// -350 is 10 and 350 is -10 modulo 360, so the turn is the same -20 as from 10 to 350.
		Assert.Equal(-20, Maths.GetShortestAngleBetween(-350, 350));
		Assert.Equal(3.14f, Maths.Round(3.14159f, 0.01f), 4);
	}

	[Fact]
	public void RandomIntStaysBelowItsRangeWhenRandomValueIsOne()
	{
		Game game = Play.NewGame();
		Pumpkin pumpkin = Play.Place("Sugarpie", true, 300);
		UnityEngine.Random.seed = 1077281552;
		pumpkin.DoCrushHit(false);
		Assert.Equal("pumpkin_explode", pumpkin.GetComponent<DTFlashAnimator>().GetCurrentAnim().m_szName);
		// Logged errors show up in Play.All with the word error, as the coin test below checks.
		Assert.DoesNotContain("error", Play.All);
	}

	[Fact]
	public void RandomHatDrawsEachValueOnceThenRefillsOrRunsDry()
	{
		UnityEngine.Random.seed = 3;
		RandomHat<int> hat = RandomHat<int>.Create();
		for (int i = 0; i < 4; i++)
			hat.AddValue(i);
		hat.Reset();
		List<int> drawn = new List<int>();
		// Drawing until IsEmpty takes each of the four values once; one more draw refills the hat
		// and takes one, leaving three.
		while (!hat.IsEmpty())
			drawn.Add(hat.GetRandomValue());
		drawn.Sort();
		Assert.Equal(new[] { 0, 1, 2, 3 }, drawn);
		Assert.InRange(hat.GetRandomValue(), 0, 3);
		Assert.Equal(3, hat.m_HatValues.Count);

		hat.m_bAutoRefills = false;
		hat.m_HatValues.Clear();
		// With refilling off, an empty hat returns default(int), while the total still counts all
		// four values added.
		Assert.Equal(default(int), hat.GetRandomValue());
		Assert.Equal(4, hat.GetTotalNbValues());
	}

	[Fact]
	public void UIViewportKeepsTheCameraOnTheRectangleBetweenItsCorners()
	{
		Play.Empty();
		Camera source = new GameObject("Source").AddComponent<Camera>();
		source.orthographicSize = 384;
		GameObject go = new GameObject("Viewport");
		// The object is inactive while its camera, source and corners are set, so UIViewport wakes
		// with them in place.
		go.SetActive(false);
		Camera camera = go.AddComponent<Camera>();
		UIViewport viewport = go.AddComponent<UIViewport>();
		viewport.sourceCamera = source;
		viewport.topLeft = new GameObject("TopLeft").transform;
		viewport.topLeft.position = new Vector3(-256, 192, 0);
		viewport.bottomRight = new GameObject("BottomRight").transform;
		viewport.bottomRight.position = new Vector3(256, -192, 0);
		viewport.fullSize = 2;
		go.SetActive(true);
		// A frame runs before camera.rect is read.
		Play.Do("wait 0.034");
		Assert.Equal(new Rect(0.25f, 0.25f, 0.5f, 0.5f), camera.rect);
		Assert.Equal(1, camera.orthographicSize);
		// Moving one corner changes the rect on the next frame, so the rectangle is followed after
		// waking and not only read once.
		viewport.bottomRight.position = new Vector3(512, -384, 0);
		Play.Do("wait 0.034");
		Assert.Equal(new Rect(0.25f, 0, 0.75f, 0.75f), camera.rect);
	}

	[Fact]
	public void TheCoinAnimatesOnlyWhileVisibleAndWithoutAnAnimatorSwitchesItselfOff()
	{
		Play.Empty();
		new GameObject("Camera").AddComponent<Camera>().orthographicSize = 384;
		GameObject coin = new GameObject("Coin");
		// The coin is built inactive so its animator field is set before it wakes.
		coin.SetActive(false);
		coin.AddComponent<Renderer>();
		tk2dSpriteAnimator animator = coin.AddComponent<tk2dSpriteAnimator>();
		coin.AddComponent<tk2dTileMapDemoCoin>().animator = animator;
		coin.SetActive(true);
		// Right after activation the animator is off; the first frame's visibility pass finds the
		// coin in the camera's view and sends OnBecameVisible, after which it is on.
		Assert.False(animator.enabled);
		Play.Do("wait 0.034");
		Assert.True(animator.enabled);
		// At x 2000 the coin is out of the camera's view, so the next frame sends
		// OnBecameInvisible and the animator goes off again.
		coin.transform.position = new Vector3(2000, 0, 0);
		Play.Do("wait 0.034");
		Assert.False(animator.enabled);

		// A coin added with no animator disables itself at once and logs the error checked below.
		tk2dTileMapDemoCoin lost = new GameObject("Lost").AddComponent<tk2dTileMapDemoCoin>();
		Assert.False(lost.enabled);
		Assert.Contains("error Coin - Assign animator in the inspector before proceeding.", Play.All);
	}
}
