/*
 * Tests DTFlashAnimator against the stubbed engine. Most tests use Build, which assembles an
 * inactive object holding anim text assets, a Body part with a sprite mesh, and a Listener, then
 * activates it so every script wakes with all of these in place. Play.Do waits then run frames.
 * The asserts check the anim time, the mesh's vertices and colours, the active state of parts, and
 * the ordered list of events the Listener heard.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Xunit;

/// <summary>
/// Hears what a dispatcher sends: anim events by their type, others by their name.
/// </summary>
public class Listener : DTMonoBehaviour
{
	public List<string> Heard = new List<string>();

	public override void OnEvent(DTEvent evt)
	{
		Heard.Add(evt is DTFlashAnimEvent animEvent ? animEvent.GetEventType() : evt.GetName());
	}
}

public class AnimatorTests
{
	/// <summary>
	/// Walk holds two entries for the part Body, the second with the decimal 50.5 that the culture
	/// test depends on; Events names Start, A and B, which the asserts expect in that order.
	/// </summary>
	const string Walk = "walk\n10\n0,Body,0,0,0,0,0,0,1,1,100,100,1|10,Body,0,0,1000,0,0,0,2,2,50.5,100,0";
	const string Events = "events\n6\n0,Start|2,A|4,B";

	/// <summary>
	/// An animator with a part Body whose sprite mesh has two vertices, and a listener.
	/// </summary>
	static DTFlashAnimator Build(out Listener listener, out Mesh mesh, params string[] anims)
	{
		Play.Empty();
		GameObject go = new GameObject("Animated");
		// The object is kept inactive while it is assembled, because AddComponent wakes a script
		// only on an object active in the hierarchy; Awake and OnEnable then wait for
		// SetActive(true), by which time the files, parts and listeners exist.
		go.SetActive(false);
		DTFlashAnimator animator = go.AddComponent<DTFlashAnimator>();
		animator.m_AnimFiles = System.Array.ConvertAll(anims, szAnim => new TextAsset(szAnim));
		// Set by hand because FillSerialized runs only on scene loads and AddAsset, so a string
		// field of a script added in code would otherwise stay null.
		animator.m_szDefaultAnim = string.Empty;
		GameObject part = new GameObject("Body");
		part.transform.parent = go.transform;
		part.AddComponent<DTFlashAnimPart>();
		GameObject sprite = new GameObject("Sprite");
		sprite.transform.parent = part.transform;
		sprite.AddComponent<tk2dSprite>();
		mesh = sprite.AddComponent<MeshFilter>().mesh;
		mesh.vertices = new[] { new Vector3(1, 1, 0), new Vector3(-1, -1, 0) };
		mesh.colors = new[] { Color.white, Color.white };
		listener = go.AddComponent<Listener>();
		animator.AddEventListener(DTFlashAnimator.Event_AnimEvent, listener);
		animator.AddEventListener(DTFlashAnimator.Event_AnimEnded, listener);
		// World.Activate wakes this object's components first (animator, then Listener) and only
		// then recurses into Body and its Sprite.
		go.SetActive(true);
		return animator;
	}

	[Fact]
	public void PlaysSendsEventsAndEndsAndMovesAndColoursItsPartsFromTheKeyFrames()
	{
		// The data's decimal point holds on a device whose own separator is a comma.
		CultureInfo culture = CultureInfo.CurrentCulture;
		// The culture is switched only around Build, so only what the animator reads while it is
		// built and woken sees the comma separator; PlayAnim and the frames after it run under the
		// test's own culture.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		DTFlashAnimator animator = Build(out Listener listener, out Mesh mesh, Walk, Events);
		CultureInfo.CurrentCulture = culture;
		animator.PlayAnim("walk");
		Play.Do("wait 0.167");
		Assert.Equal(5, animator.GetTime());
		Assert.Equal(new Vector3(6.5f, 1.5f, 0), mesh.vertices[0]);
		Assert.Equal(new Color(1, 1, 1, 0.7525f), mesh.colors[1]);

		animator.PlayAnim("events");
		// The first key's event is heard straight from PlayAnim, before any frame has run.
		Assert.Equal(new[] { "Start" }, listener.Heard);
		Play.Do("wait 0.1");
		Assert.Equal(new[] { "Start", "A" }, listener.Heard);
		Play.Do("wait 0.1");
		Assert.Equal(new[] { "Start", "A", "B", "Event_AnimEnded" }, listener.Heard);
		// A third wait adds nothing, so the end is sent once, and Body ends switched off, the
		// events anim having no entry for it.
		Play.Do("wait 0.1");
		Assert.Equal(new[] { "Start", "A", "B", "Event_AnimEnded" }, listener.Heard);
		Assert.False(animator.transform.Find("Body").gameObject.activeSelf);
	}

	[Fact]
	public void AStepOverSeveralKeyFramesSendsEachAndALoopCarriesItsOvershoot()
	{
		DTFlashAnimator animator = Build(out Listener listener, out _, Events);
		// At five times the speed, one short wait crosses all three keys and each is still sent;
		// the second wait wraps the loop, so the end comes before the keys repeat, and a time of 4
		// shows the overshoot carried into the new pass.
		animator.m_fAnimSpeed = 5;
		animator.PlayAnim("events", true);
		Play.Do("wait 0.034");
		Assert.Equal(new[] { "Start", "A", "B" }, listener.Heard);
		Play.Do("wait 0.034");
		Assert.Equal(new[] { "Start", "A", "B", "Event_AnimEnded", "Start", "A", "B" }, listener.Heard);
		Assert.Equal(4, animator.GetTime());
	}

	[Fact]
	public void SeekingSendsNoEventsStopHoldsAndAnInactiveObjectIgnoresPlayAnim()
	{
		DTFlashAnimator animator = Build(out Listener listener, out _, Events, Walk);
		// Starting 0.1 seconds in puts the time at 3, past Start and A, yet neither is heard; only
		// B comes with the next frame.
		animator.PlayAnim("events", false, 0.1f);
		Assert.Equal(3, animator.GetTime());
		Play.Do("wait 0.034");
		Assert.Equal(new[] { "B" }, listener.Heard);
		animator.StopAnim();
		Play.Do("wait 0.2");
		Assert.Equal(new[] { "B" }, listener.Heard);

		// With the object inactive, PlayAnim leaves the current anim as events.
		animator.gameObject.SetActive(false);
		animator.PlayAnim("walk");
		Assert.Equal("events", animator.GetCurrentAnim().m_szName);
	}

	[Fact]
	public void RunOncePlaysTheDefaultAnimationWithoutItsFirstEvents()
	{
		DTFlashAnimator animator = Build(out Listener listener, out _, Events);
		animator.m_szDefaultAnim = "events";
		// RunOnce is called directly, with no frame run, and must pick the default anim while
		// skipping the events at its start.
		animator.RunOnce();
		Assert.Equal("events", animator.GetCurrentAnim().m_szName);
		Assert.DoesNotContain("Start", listener.Heard);
	}

	[Fact]
	public void PartsOfTheSameNameTakeTheTracksInTurn()
	{
		Play.Empty();
		GameObject go = new GameObject("Animated");
		go.SetActive(false);
		DTFlashAnimator animator = go.AddComponent<DTFlashAnimator>();
		// two holds two Body entries and one holds one, so the second part of that name has an
		// entry only in two and is switched off when one plays.
		animator.m_AnimFiles = new[] { new TextAsset("two\n10\n0,Body,0,0,0,0,0,0,1,1,100,100,0\n0,Body,0,0,0,0,0,0,1,1,100,100,0"), new TextAsset("one\n10\n0,Body,0,0,0,0,0,0,1,1,100,100,0") };
		animator.m_szDefaultAnim = string.Empty;
		GameObject first = new GameObject("Body"), second = new GameObject("Body");
		foreach (GameObject part in new[] { first, second })
		{
			part.transform.parent = go.transform;
			part.AddComponent<DTFlashAnimPart>();
		}
		go.SetActive(true);
		animator.PlayAnim("two");
		Assert.True(first.activeSelf && second.activeSelf);
		animator.PlayAnim("one");
		Assert.True(first.activeSelf);
		Assert.False(second.activeSelf);
	}
}
