/*
 * Plays text-defined cutout animations on child parts: each TextAsset is parsed into a DTFlashAnim
 * keyed by its name, and child DTFlashAnimPart objects are registered by name. Each update turns
 * elapsed seconds into a frame number at 30 frames per second. It then steps each track's
 * key-frame cursor, dispatching key events, and builds a matrix and colour for every part a track
 * names. These are baked into sprite mesh vertices and vertex colours, multiplied through ancestor
 * parts. Parts no track names are deactivated; an animator sitting on a part is driven by its
 * parent's UpdateParts instead of its own Update.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DTFlashAnimator : DTMonoBehaviour
{
	#region Inspector
	// sprite
	public float					FlashToUnityScale = 1;
	/// <summary>
	/// Global scale, the outermost factor of every part matrix.
	/// </summary>
	public Vector2					m_vScale = Vector2.one;
	/// <summary>
	/// A part's local z is its track index times this value, so later tracks sit further along z.
	/// </summary>
	public float					m_fZSpread = 5;
	
	// anim
	public float					m_fAnimSpeed = 1;
	/// <summary>
	/// Each asset is parsed by DTFlashAnim.LoadData, and its first line becomes the lookup key.
	/// </summary>
	public TextAsset[]				m_AnimFiles;
	public bool						m_bDefaultLoopAnim = true;
	public string					m_szDefaultAnim;
	public string					m_szBasePartPrefix = string.Empty;
	public string					m_szPartPrefix = string.Empty;
	/// <summary>
	/// When set, every OnEnable restarts the default animation from frame 0.
	/// </summary>
	public bool						m_bResetAnimOnActivate;
	
	// sound sync
	public AudioSource				m_SyncSound;
	#endregion
	
	// anims
	private Hashtable				m_Anims = new Hashtable();
	
	// spriteparts
	private List<Transform>			m_AllParts;
	/// <summary>
	/// Registered part name to DTFlashAnimPart; duplicate GameObject names are stored as name_2,
	/// name_3 and so on.
	/// </summary>
	private Hashtable				m_NamedParts;
	/// <summary>
	/// Names in registration order; entry i belongs to m_AllParts[i], and RemoveParts relies on
	/// that shared index.
	/// </summary>
	private List<string>			m_AllNamedParts;
	/// <summary>
	/// Rebuilt by each UpdateParts: the names of the parts a track posed this frame.
	/// </summary>
	private Hashtable				m_ActiveParts;
	
	// current animation
	private DTFlashAnim				m_CurrentAnim;
	/// <summary>
	/// Seconds since the anim started, scaled by m_fAnimSpeed or taken from the sync sound.
	/// </summary>
	private float					m_fCumulativeTime;
	/// <summary>
	/// Frame number, the ceiling of m_fCumulativeTime at 30 fps; 0.05 s gives ceil(1.5) = 2.
	/// </summary>
	private float					m_fTime;
	private bool					m_bLoopAnim;
	/// <summary>
	/// Set by PlayAnim and StopAnim and checked after each event dispatch, so a listener that
	/// switches or stops the anim halts the rest of the running update.
	/// </summary>
	private bool					m_bAnimChanged;
	private bool					m_bPlaying;
	public static string			Event_AnimEnded = "Event_AnimEnded";
	public static string			Event_AnimEvent = "Event_AnimEvent";
	/// <summary>
	/// A single instance, re-initialised for each dispatch.
	/// </summary>
	private DTFlashAnimEvent		m_AnimEvent;
	private DTEvent					m_AnimEndedEvent;
	
	// flash part
	private DTFlashAnimPart			m_Part;

	// run once
	private bool					m_bRunningOnce;

	// reused variables
	private static Vector3			HugeBoundsSize = new Vector3(99999, 99999, 99999);

	void Awake()
	{
		InitAnimatedParts();
		InitAnims();

		// A part component on this same object makes this a nested animator, which Update then
		// skips.
		m_Part = GetComponent<DTFlashAnimPart>();
	}

	private void InitAnims()
	{
		// Clearing lets RunOnce rebuild the table without duplicate keys; Hashtable.Add still
		// throws if two assets share a first line.
		m_Anims.Clear();
		
		for(int i = 0; i < m_AnimFiles.Length; ++i)
		{
			TextAsset anim = m_AnimFiles[i];
			DTFlashAnim flashAnim = ScriptableObject.CreateInstance<DTFlashAnim>();
			flashAnim.LoadData(anim.text);
			m_Anims.Add(flashAnim.m_szName, flashAnim);
		}
	}
	
	private void InitAnimatedParts()
	{
		// arrays
		m_NamedParts = new Hashtable();
		m_AllNamedParts = new List<string>();
		m_AllParts = new List<Transform>();
		// Only direct children are registered; deeper parts are reached through their parents.
		AddParts(transform);
		
		// lists
		m_ActiveParts = new Hashtable();
		// The ended event is built once and dispatched again for every ended play.
		m_AnimEvent = new DTFlashAnimEvent();
		m_AnimEndedEvent = new DTEvent();
		m_AnimEndedEvent.Init(DTFlashAnimator.Event_AnimEnded);

		// parts
		InitRecursively(transform);
	}

	/// <summary>
	/// Calls Init on part descendants, descending only through children that carry a part
	/// themselves.
	/// </summary>
	private void InitRecursively(Transform parent)
	{
		foreach(Transform child in parent)
		{
			DTFlashAnimPart part = child.GetComponent<DTFlashAnimPart>();
			if(part)
			{
				part.Init();

				InitRecursively(child);
			}
		}
	}

	private void AddParts(Transform parts)
	{
		// Only direct children are scanned.
		foreach(Transform child in parts)
		{
			string name = child.gameObject.name;
			string partName = name;
			int iCount = 1;
			// The first 'Arm' keeps its name, the second becomes 'Arm_2' and the third 'Arm_3';
			// children without a part reserve no name.
			while(m_NamedParts.ContainsKey(partName))
			{
				++iCount;
				partName = name + "_" + iCount;
			}

			DTFlashAnimPart part = child.gameObject.GetComponent<DTFlashAnimPart>();
			if(part)
			{
				m_NamedParts[partName] = part;
				m_AllNamedParts.Add(partName);
				m_AllParts.Add(child);

				// Registered parts start active; UpdateParts later deactivates those no track
				// names.
				child.gameObject.SetActive(true);
			}
		}

		for(int i=0; i<m_AllParts.Count; ++i)
		{
			Transform part = m_AllParts[i];
			if(part.parent != transform)
				part.parent = transform;
		}
	}

	/// <summary>
	/// Removes each given transform from the three parallel registries at their shared index,
	/// optionally destroying its GameObject; unregistered transforms are ignored.
	/// </summary>
	private void RemoveParts(List<Transform> parts, bool bDestroy)
	{
		for(int i=0; i<parts.Count; ++i)
		{
			Transform child = parts[i];
			for(int j=0; j<m_AllNamedParts.Count; ++j)
			{
				Transform transform = m_AllParts[j];
				if(transform == child)
				{
					m_AllParts.RemoveAt(j);
					string partName = m_AllNamedParts[j];
					m_AllNamedParts.RemoveAt(j);
					m_NamedParts.Remove(partName);

					if(bDestroy)
						Destroy(child.gameObject);

					break;
				}
			}
		}
	}

	/// <summary>
	/// With the reset flag, re-enabling restarts the default anim from frame 0.
	/// </summary>
	void OnEnable()
	{
		if(m_bResetAnimOnActivate)
		{
			StartDefaultAnim();
		}
	}
	
	void Start()
	{
		StartDefaultAnim();
	}

	/// <summary>
	/// An empty name is skipped without a message; an unknown name only logs a warning.
	/// </summary>
	private void StartDefaultAnim()
	{
		if(m_szDefaultAnim != string.Empty)
		{
			if(m_Anims.ContainsKey(m_szDefaultAnim))
			{
				PlayAnim(m_szDefaultAnim, m_bDefaultLoopAnim);
			}
			else
			{
				Debug.LogWarning(this + ": The default animation " + m_szDefaultAnim + " was not found.");
			}
		}
	}

	/// <summary>
	/// Rebuilds parts and anims and plays the default anim once without looping; initial frame-0
	/// events are not dispatched.
	/// </summary>
	public void RunOnce()
	{
		// Read by PlayAnim to skip TriggerInitialEvents, and cleared again before returning.
		m_bRunningOnce = true;

		InitAnimatedParts();
		InitAnims();

		m_Part = GetComponent<DTFlashAnimPart>();

		if(m_szDefaultAnim != string.Empty)
		{
			if(m_Anims.ContainsKey(m_szDefaultAnim))
			{
				PlayAnim(m_szDefaultAnim, false);
			}
			else
			{
				Debug.LogWarning(this + ": The default animation " + m_szDefaultAnim + " was not found.");
			}
		}
		else
		{
			Debug.LogWarning(this + ": No default anim to run once.");
		}

		m_bRunningOnce = false;
	}

	public DTFlashAnim GetAnim(string szName)
	{
		if(m_Anims.ContainsKey(szName))
			return m_Anims[szName] as DTFlashAnim;
		return null;
	}

	public DTFlashAnim GetCurrentAnim()
	{
		return m_CurrentAnim;
	}

	/// <summary>
	/// Returns the frame number, not seconds.
	/// </summary>
	public float GetTime()
	{
		return m_fTime;
	}
	
	/// <summary>
	/// Ignored while the GameObject itself is inactive. Every track cursor is reset; a non-negative
	/// fTime in seconds seeks forward without firing events, e.g. fTime 0.1 gives ceil(0.1 /
	/// 0.033333335) = frame 3. Parts are posed at once rather than on the next update.
	/// </summary>
	public void PlayAnim(string szName, bool bLoop = false, float fTime = -1)
	{
		if(!gameObject.activeSelf)
			return;

		if(m_Anims.ContainsKey(szName))
		{
			m_CurrentAnim = m_Anims[szName] as DTFlashAnim;
			ResetAnim();
			if(fTime >= 0)
			{
				m_fCumulativeTime = fTime;
				m_fTime = Mathf.Ceil(m_fCumulativeTime / 0.033333335f);
				UpdateAnimForward(false);
			}
			// Initial events fire only for a fresh start with fTime below zero, so a seek to 0
			// fires no frame-0 events.
			if(!m_bRunningOnce && fTime < 0)
				TriggerInitialEvents();
			UpdateParts();
			// Tells any update already running, for example when PlayAnim is called from an event
			// listener, to stop using the old anim's state.
			m_bAnimChanged = true;
			m_bPlaying = true;
			m_bLoopAnim = bLoop;
		}
		else
		{
			Debug.LogWarning(this + ": The animation " + szName + " was not found.");
		}
	}
	
	/// <summary>
	/// Setting m_bAnimChanged makes a stop from a listener skip the rest of the running update,
	/// including its loop or stop handling and UpdateParts.
	/// </summary>
	public void StopAnim()
	{
		m_bPlaying = false;
		m_bAnimChanged = true;
	}

	private void StopAnimRecursively()
	{
		StopAnimRecursively(transform);
	}

	/// <summary>
	/// Stops this animator and every animator below it in the hierarchy, depth first.
	/// </summary>
	private void StopAnimRecursively(Transform transform)
	{
		DTFlashAnimator animator = transform.GetComponent<DTFlashAnimator>();
		if(animator)
			animator.StopAnim();

		foreach(Transform child in transform)
		{
			StopAnimRecursively(child);
		}
	}

	private void ResetAnimRecursively()
	{
		ResetAnimRecursively(transform);
	}

	/// <summary>
	/// Rewinds this animator and every animator below it, depth first.
	/// </summary>
	private void ResetAnimRecursively(Transform transform)
	{
		DTFlashAnimator animator = transform.GetComponent<DTFlashAnimator>();
		if(animator)
			animator.ResetAnim();
		
		foreach(Transform child in transform)
		{
			ResetAnimRecursively(child);
		}
	}
	
	/// <summary>
	/// Rewinds time to zero and sets each track's cursor before its first key. A first key at frame
	/// 0 becomes current at once with its successor as next; a track whose first key comes later
	/// stays at -1 with null frames until UpdateAnimForward reaches it.
	/// </summary>
	private void ResetAnim()
	{
		m_fCumulativeTime = 0;
		m_fTime = 0;
		for(int i=0; i<m_CurrentAnim.m_Tracks.Count; ++i)
		{
			DTFlashAnimTrack track = m_CurrentAnim.m_Tracks[i];
			track.m_iCurrentFrame = -1;
			track.m_CurrentFrame = null;
			track.m_NextFrame = null;
			if(track.m_KeyFrames.Count > 0)
			{
				DTFlashAnimKeyFrame nextFrame = track.m_KeyFrames[0];
				if(nextFrame.m_fTime == 0)
				{
					track.m_iCurrentFrame = 0;
					track.m_CurrentFrame = nextFrame;
				}
				
				if(track.m_iCurrentFrame != -1 && track.m_iCurrentFrame < track.m_KeyFrames.Count-1)
				{
					nextFrame = track.m_KeyFrames[track.m_iCurrentFrame + 1];
					track.m_NextFrame = nextFrame;
				}
			}
		}
	}

	/// <summary>
	/// Dispatches the events of keys made current by ResetAnim. UpdateAnimForward never dispatches
	/// these, because it only fires a key's events when that key becomes current.
	/// </summary>
	private void TriggerInitialEvents()
	{
		int iCountTracks = m_CurrentAnim.m_Tracks.Count;
		for(int t=0; t<iCountTracks; ++t)
		{
			DTFlashAnimTrack track = m_CurrentAnim.m_Tracks[t];
			if(track.m_CurrentFrame != null && track.m_CurrentFrame.m_Events != null && track.m_CurrentFrame.m_Events.Count > 0)
			{
				for(int i = 0; i < track.m_CurrentFrame.m_Events.Count; ++i)
				{
					string szEvent = track.m_CurrentFrame.m_Events[i];
					DispatchAnimEvent(szEvent);
				}
			}
		}
	}
	
	/// <summary>
	/// Nested animators are advanced from their parent's UpdateParts instead, so they stay in step
	/// with the parent's frame.
	/// </summary>
	void Update()
	{
		if(!m_Part)
		{
			UpdateAnimation();
		}
	}
	
	private void UpdateAnimation()
	{
		// Cleared first so only changes made during this update are detected.
		m_bAnimChanged = false;

		// animate parts
		if(m_CurrentAnim != null && m_bPlaying && m_fAnimSpeed > 0)
		{
			// get cumulative and discrete time
			float fFrameDelta = Time.deltaTime * m_fAnimSpeed;
			// While the sync sound plays, its playback position replaces the accumulated time, so
			// m_fAnimSpeed has no effect.
			if(m_SyncSound && m_SyncSound.isPlaying)
			{
				m_fCumulativeTime = m_SyncSound.time;
			}
			else
			{
				m_fCumulativeTime += fFrameDelta;
			}
			m_fTime = Mathf.Ceil(m_fCumulativeTime / 0.033333335f);
			
			// animate parts
			UpdateAnimForward(true);
			
			// end of animation
			if(m_fTime >= m_CurrentAnim.m_fDuration)
			{
				// A listener may start another anim here, which sets m_bAnimChanged and suppresses
				// the loop or stop below.
				DispatchEvent(m_AnimEndedEvent);
				
				// is the animation is not changed and loop is enabled, start anim again, otherwise stop it
				if(!m_bAnimChanged && m_bLoopAnim)
				{
					// Carries the overshoot into the next loop: with duration 60 and 2.05 s
					// elapsed, the frame is 62, so the loop resumes at about 0.05 s and frame 2.
					float fCumulativeTime = m_fCumulativeTime - m_CurrentAnim.m_fDuration * 0.033333335f;
					float fTime = m_fTime - m_CurrentAnim.m_fDuration;
					ResetAnim();
					m_fCumulativeTime = fCumulativeTime;
					m_fTime = fTime;
					// Frame-0 events of the new loop fire, then the cursors catch up to the
					// overshoot frame.
					TriggerInitialEvents();
					UpdateAnimForward(true);
				}
				else if(!m_bAnimChanged)
					m_bPlaying = false;
			}
			
			// update parts
			if(!m_bAnimChanged)
				UpdateParts();
		}
	}
	
	/// <summary>
	/// Advances each track, in order, up to m_fTime, dispatching each newly reached key's events
	/// when bTriggerEvents is set. Several keys can be crossed in one call when frames are skipped,
	/// and each one fires its events. The method returns as soon as a listener changes the anim,
	/// leaving later tracks unadvanced. It reads m_KeyFrames[0], so each track needs at least one
	/// key, which LoadData's split always gives.
	/// </summary>
	private void UpdateAnimForward(bool bTriggerEvents)
	{
		// for each track
		int iCountTracks = m_CurrentAnim.m_Tracks.Count;
		for(int t=0; t<iCountTracks; ++t)
		{
			// get track
			DTFlashAnimTrack track = m_CurrentAnim.m_Tracks[t];
			// Uses UnityEngine.Object's bool conversion; a track not yet started checks whether
			// its first key is due.
			if(!track.m_CurrentFrame)
			{
				DTFlashAnimKeyFrame nextFrame = track.m_KeyFrames[0];
				if(m_fTime >= nextFrame.m_fTime)
				{
					track.m_iCurrentFrame = 0;
					track.m_CurrentFrame = nextFrame;
					if(track.m_CurrentFrame.m_Events != null && track.m_CurrentFrame.m_Events.Count > 0)
					{
						for(int i = 0; i < track.m_CurrentFrame.m_Events.Count; ++i)
						{
							string szEvent = track.m_CurrentFrame.m_Events[i];
							if(bTriggerEvents)
								DispatchAnimEvent(szEvent);

							// The anim was switched or stopped by a listener, so its old cursors
							// must not be advanced further.
							if(m_bAnimChanged)
								return;
						}
					}
				}

				if(track.m_iCurrentFrame != -1 && track.m_iCurrentFrame < track.m_KeyFrames.Count-1)
				{
					nextFrame = track.m_KeyFrames[track.m_iCurrentFrame + 1];
					track.m_NextFrame = nextFrame;
				}
			}
			
			// is current frame and next frame
			while(track.m_NextFrame && m_fTime >= track.m_NextFrame.m_fTime)
			{
				// next frame
				++track.m_iCurrentFrame;
				track.m_CurrentFrame = track.m_KeyFrames[track.m_iCurrentFrame];
				// The last key has no successor, so the track holds that pose.
				if(track.m_iCurrentFrame < track.m_KeyFrames.Count-1)
				{
					track.m_NextFrame = track.m_KeyFrames[track.m_iCurrentFrame + 1];
				}
				else
				{
					track.m_NextFrame = null;
				}
				if(track.m_CurrentFrame.m_Events != null && track.m_CurrentFrame.m_Events.Count > 0)
				{
					for(int i = 0; i < track.m_CurrentFrame.m_Events.Count; ++i)
					{
						string szEvent = track.m_CurrentFrame.m_Events[i];
						if(bTriggerEvents)
							DispatchAnimEvent(szEvent);

						if(m_bAnimChanged)
							return;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Poses the part named by each track's current key at local z = track index * m_fZSpread, then
	/// deactivates every registered part no track named. When two tracks name the same part, the
	/// second gets name_2, the third name_3, following AddParts' naming.
	/// </summary>
	private void UpdateParts()
	{
		m_ActiveParts.Clear();
		
		int iCountTracks = m_CurrentAnim.m_Tracks.Count;
		for(int t=0; t<iCountTracks; ++t)
		{
			// get track and obj
			DTFlashAnimTrack track = m_CurrentAnim.m_Tracks[t];
			if(track.m_CurrentFrame != null && track.m_CurrentFrame.m_szObjectName != string.Empty)
			{
				// search possible duplicate
				int iCount = 1;
				string szOriginalPartName = track.m_CurrentFrame.m_szObjectName;
				string szPartName = szOriginalPartName;

				// A missing key makes the Hashtable indexer yield null, so an unknown name logs a
				// warning on every update.
				DTFlashAnimPart partObject = m_NamedParts[szPartName] as DTFlashAnimPart;
				if(!partObject)
					Debug.LogWarning("Animated Part " + szPartName + " not found.");
		
				// Walks to the next suffixed duplicate already claimed this frame; it stops with
				// null if no such duplicate exists.
				while((partObject != null) && m_ActiveParts.ContainsKey(szPartName))
				{
					++iCount;
					szPartName = szOriginalPartName + "_" + iCount;
					partObject = m_NamedParts[szPartName] as DTFlashAnimPart;
				}
				
				// get part object
				if(partObject)
				{
					// A part without a cached transform is skipped without being marked active, so
					// the loop below deactivates it.
					if(!partObject.m_Transform)
						continue;

					if(!partObject.gameObject.activeSelf)
						partObject.gameObject.SetActive(true);

					m_ActiveParts[szPartName] = partObject;
					
					// get properties
					float fSkewX = GetSkewX(track);
					float fSkewY = GetSkewY(track);
					Vector2 vScale = GetScale(track);
					// Flash pixels to Unity units: 150 px at FlashToUnityScale 1 becomes 1.5.
					Vector2 vPos = GetPosition(track) * FlashToUnityScale * 0.01f;
					Vector2 vOffset = GetOffset(track) * FlashToUnityScale * 0.01f;
					float fAlpha = GetAlpha(track);
					float fBrightness = GetBrightness(track);
					
					// z offset
					partObject.m_Transform.localPosition = new Vector3(0, 0, t * m_fZSpread);

					// update parts
					SetTransform(partObject, vPos, vOffset, vScale, m_vScale, fSkewX, fSkewY);
					// Brightness and alpha are percentages; SetColor divides by 100.
					SetColor(partObject, new Color(fBrightness, fBrightness, fBrightness, fAlpha));

					// inner anims
					if(partObject.m_Animator)
						partObject.m_Animator.UpdateAnimation();
				}
			}
		}
		
		// for each named part
		int iCountNamedParts = m_AllNamedParts.Count;
		// Hides registered parts no track posed this frame.
		for(int i = 0; i < iCountNamedParts; ++i)
		{
			string name = m_AllNamedParts[i];
			if(!m_ActiveParts.ContainsKey(name))
			{
				// get part object
				DTFlashAnimPart partObject =  m_NamedParts[name] as DTFlashAnimPart;
				if(partObject && partObject.gameObject.activeSelf)
				{
					partObject.gameObject.SetActive(false);
				}
				else if(!partObject)
				{
					Debug.LogWarning(name + " does not have a DTFlashAnimPart component.");
				}
			}
		}
	}
	
	/// <summary>
	/// Interpolates linearly when the current key tweens and the next key names an object,
	/// otherwise holds the current key. Weight = (m_fTime - t0) / (t1 - t0): keys at frames 10 and
	/// 20 with m_fTime 15 give 0.5. m_fTime is a whole frame below t1, so the weight stays in [0,
	/// 1).
	/// </summary>
	private Vector2 GetPosition(DTFlashAnimTrack track)
	{
		if(track.m_NextFrame != null && track.m_NextFrame.m_szObjectName != string.Empty && track.m_CurrentFrame.m_bTween == true)
		{
			float fWeight = (m_fTime - track.m_CurrentFrame.m_fTime) / (track.m_NextFrame.m_fTime - track.m_CurrentFrame.m_fTime);
			Vector2 position = new Vector2((1.0f - fWeight) * track.m_CurrentFrame.m_fPosX + fWeight * track.m_NextFrame.m_fPosX, (1.0f - fWeight) * track.m_CurrentFrame.m_fPosY + fWeight * track.m_NextFrame.m_fPosY);
			return position;
		}
		return new Vector2(track.m_CurrentFrame.m_fPosX, track.m_CurrentFrame.m_fPosY);
	}
	
	/// <summary>
	/// Interpolates along the shortest angle: DeltaAngle from 350 to 10 is +20, so halfway gives
	/// 360 rather than 180.
	/// </summary>
	private float GetSkewX(DTFlashAnimTrack track)
	{
		if(track.m_NextFrame != null && track.m_NextFrame.m_szObjectName != string.Empty && track.m_CurrentFrame.m_bTween == true)
		{
			float fWeight = (m_fTime - track.m_CurrentFrame.m_fTime) / (track.m_NextFrame.m_fTime - track.m_CurrentFrame.m_fTime);
			float fSkewX = track.m_CurrentFrame.m_fSkewX + (fWeight * Mathf.DeltaAngle(track.m_CurrentFrame.m_fSkewX, track.m_NextFrame.m_fSkewX));
			return fSkewX;
		}
		return track.m_CurrentFrame.m_fSkewX;
	}
	
	/// <summary>
	/// Same shortest-angle interpolation as GetSkewX, applied to the y skew.
	/// </summary>
	private float GetSkewY(DTFlashAnimTrack track)
	{
		if(track.m_NextFrame != null && track.m_NextFrame.m_szObjectName != string.Empty && track.m_CurrentFrame.m_bTween == true)
		{
			float fWeight = (m_fTime - track.m_CurrentFrame.m_fTime) / (track.m_NextFrame.m_fTime - track.m_CurrentFrame.m_fTime);
			float skewY = track.m_CurrentFrame.m_fSkewY + (fWeight * Mathf.DeltaAngle(track.m_CurrentFrame.m_fSkewY, track.m_NextFrame.m_fSkewY));
			return skewY;
		}
		return track.m_CurrentFrame.m_fSkewY;
	}
	
	/// <summary>
	/// Linear in each axis, with the same weight and tween conditions as GetPosition.
	/// </summary>
	private Vector2 GetScale(DTFlashAnimTrack track)
	{
		if(track.m_NextFrame != null && track.m_NextFrame.m_szObjectName != string.Empty && track.m_CurrentFrame.m_bTween == true)
		{
			float fWeight = (m_fTime - track.m_CurrentFrame.m_fTime) / (track.m_NextFrame.m_fTime - track.m_CurrentFrame.m_fTime);
			Vector2 scale = new Vector2((1.0f - fWeight) * track.m_CurrentFrame.m_fScaleX + fWeight * track.m_NextFrame.m_fScaleX, (1.0f - fWeight) * track.m_CurrentFrame.m_fScaleY + fWeight * track.m_NextFrame.m_fScaleY);
			return scale;
		}
		return new Vector2(track.m_CurrentFrame.m_fScaleX, track.m_CurrentFrame.m_fScaleY);
	}
	
	/// <summary>
	/// Linear between the two keys' alpha values, still in percent.
	/// </summary>
	private float GetAlpha(DTFlashAnimTrack track)
	{
		if(track.m_NextFrame != null && track.m_NextFrame.m_szObjectName != string.Empty && track.m_CurrentFrame.m_bTween == true)
		{
			float fWeight = (m_fTime - track.m_CurrentFrame.m_fTime) / (track.m_NextFrame.m_fTime - track.m_CurrentFrame.m_fTime);
			float fAlpha = (1.0f - fWeight) * track.m_CurrentFrame.m_fAlpha + fWeight * track.m_NextFrame.m_fAlpha;
			return fAlpha;
		}
		return track.m_CurrentFrame.m_fAlpha;
	}
	
	/// <summary>
	/// Linear between the two keys' brightness values, still in percent.
	/// </summary>
	private float GetBrightness(DTFlashAnimTrack track)
	{
		if(track.m_NextFrame != null && track.m_NextFrame.m_szObjectName != string.Empty && track.m_CurrentFrame.m_bTween == true)
		{
			float fWeight = (m_fTime - track.m_CurrentFrame.m_fTime) / (track.m_NextFrame.m_fTime - track.m_CurrentFrame.m_fTime);
			float fBrightness = (1.0f - fWeight) * track.m_CurrentFrame.m_fBrightness + fWeight * track.m_NextFrame.m_fBrightness;
			return fBrightness;
		}
		return track.m_CurrentFrame.m_fBrightness;
	}
	
	/// <summary>
	/// Never interpolated: it always comes from the current key.
	/// </summary>
	private Vector2 GetOffset(DTFlashAnimTrack track)
	{
		Vector2 v = new Vector2(track.m_CurrentFrame.m_fTransformX, track.m_CurrentFrame.m_fTransformY);
		return v;
	}

	/// <summary>
	/// Listeners always receive the same instance, so a stored reference is overwritten by the next
	/// dispatch.
	/// </summary>
	private void DispatchAnimEvent(string szEvent)
	{
		// reuse a single event instance
		m_AnimEvent.Init(DTFlashAnimator.Event_AnimEvent, szEvent);
		DispatchEvent(m_AnimEvent);
	}
	
	// matrix = global scale * position * skew * local scale * offset
	private void SetTransform(DTFlashAnimPart partObject, Vector2 vPos, Vector2 vOffset, Vector2 vLocalScale, Vector2 vGlobalScale, float fSkewX, float fSkewY)
	{
		// global position, skew, scale
		Matrix4x4 m = Matrix4x4.identity;
		// Unity's * post-multiplies, so a vertex is first offset, then locally scaled, skewed,
		// positioned and globally scaled.
		m *= Matrix4x4.TRS(Vector3.zero, Quaternion.identity, vGlobalScale);
		m *= Matrix4x4.TRS(vPos, Quaternion.identity, Vector3.one);

		// local position, skew, scale
		Matrix4x4 mSkew = Matrix4x4.identity;
		// Columns are the images of the axes: x turned by -skewY and y turned by -skewX. With both
		// at 90, x maps to (0, -1).
		mSkew[0, 0] = Mathf.Cos(-fSkewY * Mathf.Deg2Rad);
		mSkew[0, 1] = -Mathf.Sin(-fSkewX * Mathf.Deg2Rad);
		mSkew[1, 0] = Mathf.Sin(-fSkewY * Mathf.Deg2Rad);
		mSkew[1, 1] = Mathf.Cos(-fSkewX * Mathf.Deg2Rad);
		m *= mSkew;
		m *= Matrix4x4.TRS(Vector3.zero, Quaternion.identity, vLocalScale);
		m *= Matrix4x4.TRS(vOffset, Quaternion.identity, Vector3.one);

		// store, then update transform
		partObject.m_mTransformMatrix = m;
		// Child meshes depend on this matrix through GetHierarchicTransform, so the whole part
		// subtree is re-baked.
		UpdateTransformRecursively(partObject);
	}
	
	/// <summary>
	/// Bakes the composed matrix into this part's mesh, then recurses through child parts.
	/// </summary>
	private void UpdateTransformRecursively(DTFlashAnimPart partObject)
	{
		// part
		if(partObject.m_Sprite)
		{
			Matrix4x4 matrix = GetHierarchicTransform(partObject);
			if(matrix != Matrix4x4.identity)
				SetSpriteTransform(partObject, matrix);
		}
		
		// children
		foreach(Transform child in partObject.m_Transform)
		{
			DTFlashAnimPart part = child.GetComponent<DTFlashAnimPart>();
			if(part)
				UpdateTransformRecursively(part);
		}
	}
	
	/// <summary>
	/// Multiplies ancestor matrices on the left so a parent's transform wraps its child's. The walk
	/// stops at the first ancestor without a part, and each call climbs to the top of that chain.
	/// </summary>
	private Matrix4x4 GetHierarchicTransform(DTFlashAnimPart partObject)
	{
		Matrix4x4 matrix = partObject.m_mTransformMatrix;
		if(partObject.transform.parent)
		{
			DTFlashAnimPart parent = partObject.transform.parent.GetComponent<DTFlashAnimPart>();
			if(parent)
			{
				Matrix4x4 parentMatrix = GetHierarchicTransform(parent);
				matrix = parentMatrix * matrix;
			}
		}
		return matrix;
	}
	
	/// <summary>
	/// Transforms the cached rest vertices rather than the current ones, so frames don't compound.
	/// Huge bounds keep bounds-based culling from hiding the moved mesh.
	/// </summary>
	private void SetSpriteTransform(DTFlashAnimPart partObject, Matrix4x4 matrix)
	{
		// transform vertex
		Vector3[] vertices = partObject.m_Mesh.vertices;
		{
			for(int i = 0; i < vertices.Length; ++i)
			{
				Vector3 v = partObject.m_Vertices[i];
				v = matrix.MultiplyPoint3x4(v);
				vertices[i] = v;
			}
		}
		partObject.m_Mesh.vertices = vertices;
		partObject.m_Mesh.bounds = new Bounds(Vector3.zero, HugeBoundsSize);
	}
	
	/// <summary>
	/// Brightness 50 with alpha 100 gives (0.5, 0.5, 0.5, 1).
	/// </summary>
	private void SetColor(DTFlashAnimPart partObject, Color color)
	{
		// store, then update color
		partObject.m_Color = color / 100f;
		UpdateColorRecursively(partObject);
	}
	
	private void UpdateColorRecursively(DTFlashAnimPart partObject)
	{
		// part
		if(partObject.m_Sprite)
		{
			// The colour multiplies down the part ancestry, so a parent at alpha 0.5 halves its
			// children's alpha.
			Color color = GetHierarchicColor(partObject);
			if(color != new Color(1, 1, 1, 1))
				SetSpriteColor(partObject, color);
			else
				SetSpriteColor(partObject, new Color(1, 1, 1, 1));
		}
		
		// children
		foreach(Transform child in partObject.m_Transform)
		{
			DTFlashAnimPart part = child.GetComponent<DTFlashAnimPart>();
			if(part)
				UpdateColorRecursively(part);
		}
	}
	
	/// <summary>
	/// Multiplies colours component-wise up the chain of part ancestors, stopping at the first
	/// non-part parent.
	/// </summary>
	private Color GetHierarchicColor(DTFlashAnimPart partObject)
	{
		Color color = partObject.m_Color;
		if(partObject.transform.parent)
		{
			DTFlashAnimPart parent = partObject.transform.parent.GetComponent<DTFlashAnimPart>();
			if(parent)
			{
				Color parentColor = GetHierarchicColor(parent);
				color = color * parentColor;
			}
		}
		return color;
	}
	
	/// <summary>
	/// Writes one colour to every vertex; a mesh without vertex colours has an empty array, so
	/// nothing is written.
	/// </summary>
	private void SetSpriteColor(DTFlashAnimPart partObject, Color color)
	{
		// vertex colors
		Color[] colors = partObject.m_Mesh.colors;
		for(int i = 0; i < colors.Length; ++i)
			colors[i] = color;

		partObject.m_Mesh.colors = colors;
	}
}
