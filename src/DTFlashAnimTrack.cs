/*
 * Holds a track's ordered key frames and its playback cursor; index -1 with null frames means no
 * key reached yet.
 */
using UnityEngine;
using System.Collections.Generic;

public class DTFlashAnimTrack : ScriptableObject
{
	public List<DTFlashAnimKeyFrame>	m_KeyFrames;
	public int							m_iCurrentFrame;
	public DTFlashAnimKeyFrame			m_CurrentFrame;
	public DTFlashAnimKeyFrame			m_NextFrame;

	private DTFlashAnimTrack()
	{
		m_iCurrentFrame = -1;
		m_KeyFrames = new List<DTFlashAnimKeyFrame>();
	}
}
