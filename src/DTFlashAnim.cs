using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

public class DTFlashAnim : ScriptableObject
{
	public string				m_szName;
	public float				m_fDuration;
	public List<DTFlashAnimTrack>	m_Tracks;

	private DTFlashAnim()
	{
		m_Tracks = new List<DTFlashAnimTrack>();
	}
	
	/// <summary>
	/// Parses newline-separated text: line 0 is the name, line 1 the duration in frames, every
	/// later line one track whose key frames are separated by '|' and whose fields are separated by
	/// ','. Numbers take a decimal point whatever the device's own separator.
	/// </summary>
	public void LoadData(string szData)
	{
		// name
		// duration
		// track1, track2, ..., trackn

		string[] szTracks = szData.Split("\n"[0]);

		// name
		m_szName = szTracks[0];

		// duration
		m_fDuration = System.Convert.ToSingle(szTracks[1], CultureInfo.InvariantCulture);

		// tracks
		for(int t=2; t<szTracks.Length; ++t)
		{
			// new track
			DTFlashAnimTrack track = ScriptableObject.CreateInstance<DTFlashAnimTrack>();
			
			// key frames
			string szTrack = szTracks[t];
			string[] szKeyFrames = szTrack.Split("|"[0]);
			for(int k=0; k<szKeyFrames.Length; ++k)
			{
				// new key frame
				DTFlashAnimKeyFrame keyFrame = ScriptableObject.CreateInstance<DTFlashAnimKeyFrame>();
				
				// attributes
				string szKeyFrame = szKeyFrames[k];
				string[] szAttributes = szKeyFrame.Split(","[0]);
				int attrCount = szAttributes.Length;
				int i = 0;
				
				// time
				keyFrame.m_fTime = System.Convert.ToSingle(szAttributes[i++], CultureInfo.InvariantCulture);

				if(i < attrCount)
				{
					// A key frame with more than five fields carries the full set of twelve values
					// after the time; one with five or fewer carries the time followed only by
					// event names.
					if(attrCount > 5)
					{
						// name
						keyFrame.m_szObjectName = szAttributes[i++];
						
						// transform
						keyFrame.m_fTransformX = System.Convert.ToSingle(szAttributes[i++], CultureInfo.InvariantCulture);
						keyFrame.m_fTransformY = System.Convert.ToSingle(szAttributes[i++], CultureInfo.InvariantCulture);
						
						// position
						keyFrame.m_fPosX = System.Convert.ToSingle(szAttributes[i++], CultureInfo.InvariantCulture);
						keyFrame.m_fPosY = System.Convert.ToSingle(szAttributes[i++], CultureInfo.InvariantCulture);
						
						// skew
						keyFrame.m_fSkewX = System.Convert.ToSingle(szAttributes[i++], CultureInfo.InvariantCulture);
						keyFrame.m_fSkewY = System.Convert.ToSingle(szAttributes[i++], CultureInfo.InvariantCulture);
						
						// scale
						keyFrame.m_fScaleX = System.Convert.ToSingle(szAttributes[i++], CultureInfo.InvariantCulture);
						keyFrame.m_fScaleY = System.Convert.ToSingle(szAttributes[i++], CultureInfo.InvariantCulture);
						
						// alpha
						keyFrame.m_fAlpha = System.Convert.ToSingle(szAttributes[i++], CultureInfo.InvariantCulture);
						keyFrame.m_fBrightness = System.Convert.ToSingle(szAttributes[i++], CultureInfo.InvariantCulture);
						
						// tween
						keyFrame.m_bTween = (System.Convert.ToSingle(szAttributes[i++], CultureInfo.InvariantCulture) == 0 ? false : true);
					}

					// events
					if(i < attrCount)
					{
						keyFrame.m_Events = new List<string>();
						while(i < attrCount)
						{
							string szEvent = szAttributes[i++];
							keyFrame.m_Events.Add(szEvent);
						}
					}
				}
				
				// add
				track.m_KeyFrames.Add(keyFrame);
			}
			
			// add
			m_Tracks.Add(track);
		}
	}
}
