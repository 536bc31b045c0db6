/*
 * Fades three logos in one after another and then fades them out together. The next scene loads
 * after five seconds.
 */
using UnityEngine;

public class AuthorIntro : MonoBehaviour
{
	public tk2dSprite m_CALSAVOLogo;
	public tk2dSprite m_EDLogo;
	public tk2dSprite m_vallaNiaLogo;
	private float m_fTime;
	
	// Use this for initialization
	void Start ()
	{
		m_CALSAVOLogo.color=new Color(1,1,1,0);
		m_EDLogo.color=new Color(1,1,1,0);
		m_vallaNiaLogo.color=new Color(1,1,1,0);
	}
	
	// Update is called once per frame
	void Update ()
	{
	    m_fTime += Time.deltaTime;
		if(m_fTime<4)
		{
			// Each logo takes 0.5 s to fade in, starting 0.5 s apart. Example: at 0.75 s the
			// alphas are 1, 0.5 and 0.
			m_CALSAVOLogo.color=new Color(1,1,1,Mathf.Clamp(m_fTime/0.5f,0.0f,1.0f));
			m_EDLogo.color=new Color(1,1,1,Mathf.Clamp((m_fTime-0.5f)/0.5f,0.0f,1.0f));
			m_vallaNiaLogo.color=new Color(1,1,1,Mathf.Clamp((m_fTime-1)/0.5f,0.0f,1.0f));
		}
		else
		{
		    // From 4 s all three fade out together over one second.
		    m_CALSAVOLogo.color=new Color(1,1,1,1.0f-Mathf.Clamp((m_fTime-4f)/1.0f,0.0f,1.0f));
			m_EDLogo.color=new Color(1,1,1,1.0f-Mathf.Clamp((m_fTime-4f)/1.0f,0.0f,1.0f));
			m_vallaNiaLogo.color=new Color(1,1,1,1.0f-Mathf.Clamp((m_fTime-4f)/1.0f,0.0f,1.0f));	   
		}
		if(m_fTime>5.0f)
			Application.LoadLevel("GamePreloader");
	}
}
