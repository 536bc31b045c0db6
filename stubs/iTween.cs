// Stand-in for iTween: MoveTo (only the axes given move), FadeTo (alpha of the renderer's material
// colour) and AudioTo (the AudioSource's volume), with time, delay, easetype, oncomplete and
// oncompletetarget. A tween is a component on its object, updated each frame; a new tween of the
// same kind replaces the older one.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { linear, easeInQuad, easeOutQuad }

	string m_szKind;
	Hashtable m_Args;
	float m_fElapsed;
	bool m_bBegun;
	Vector3 m_vFrom;
	float m_fFrom;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable hash = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2)
			hash[args[i]] = args[i + 1];
		return hash;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, "move", args); }
	public static void FadeTo(GameObject target, Hashtable args) { Launch(target, "fade", args); }
	public static void AudioTo(GameObject target, Hashtable args) { Launch(target, "audio", args); }

	static void Launch(GameObject target, string szKind, Hashtable args)
	{
		foreach (iTween older in target.GetComponents<iTween>())
			if (older.m_szKind == szKind)
				target.RemoveNow(older);
		iTween tween = target.AddComponent<iTween>();
		tween.m_szKind = szKind;
		tween.m_Args = args;
	}

	float Number(string szKey, float fDefault)
	{
		return m_Args.ContainsKey(szKey) ? Convert.ToSingle(m_Args[szKey]) : fDefault;
	}

	void Update()
	{
		m_fElapsed += Time.deltaTime;
		float fDelay = Number("delay", 0), fTime = Number("time", 1);
		if (m_fElapsed < fDelay)
			return;
		if (!m_bBegun)
		{
			m_bBegun = true;
			m_vFrom = transform.position;
			m_fFrom = m_szKind == "fade" ? renderer.material.color.a : m_szKind == "audio" ? audio.volume : 0;
		}
		float t = fTime <= 0 ? 1 : Mathf.Clamp01((m_fElapsed - fDelay) / fTime);
		object ease = m_Args["easetype"];
		// An easetype that is absent, or given as a string name, eases linearly here, whereas
		// iTween defaults to easeOutExpo and also accepts ease names as strings.
		float e = Equals(ease, EaseType.easeInQuad) ? t * t : Equals(ease, EaseType.easeOutQuad) ? t * (2 - t) : t;

		if (m_szKind == "move")
		{
			Vector3 p = transform.position;
			transform.position = new Vector3(Axis("x", m_vFrom.x, p.x, e), Axis("y", m_vFrom.y, p.y, e), Axis("z", m_vFrom.z, p.z, e));
		}
		else if (m_szKind == "fade")
		{
			Color c = renderer.material.color;
			renderer.material.color = new Color(c.r, c.g, c.b, Mathf.Lerp(m_fFrom, Number("alpha", 0), e));
		}
		else
			audio.volume = Mathf.Lerp(m_fFrom, Number("volume", 1), e);

		if (t >= 1)
		{
			gameObject.RemoveNow(this);
			GameObject target = m_Args["oncompletetarget"] as GameObject ?? gameObject;
			if (m_Args["oncomplete"] is string szMessage)
				target.SendMessage(szMessage);
		}
	}

	float Axis(string szKey, float fFrom, float fNow, float e)
	{
		return m_Args.ContainsKey(szKey) ? Mathf.Lerp(fFrom, Number(szKey, 0), e) : fNow;
	}
}
