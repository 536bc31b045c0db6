/*
 * Runs the crusher's state machine from its animation. DoCrush and DoSuperCrush start an attack
 * animation. The animator's "Hit" event runs the game's crush test and plays a sound, and the
 * pause events move the state to CrushPause and then ReelBack. When the animation ends, the state
 * goes back to Idle. Call Init first, then SetLights before any super crush or reset, because both
 * of those use the lights.
 */
using UnityEngine;

public class Crusher : DTMonoBehaviour
{
	public static string Event_Overloaded = "Event_Overloaded";
	
	public static int State_Idle = 0;
	public static int State_Crush = 1;
	public static int State_SuperCrush = 2;
	public static int State_CrushPause = 3;
	public static int State_ReelBack = 4;
	private static int State_BlowUp = 5;
	
	public static float OverloadDuration = 4;
	public static float RecoverDuration = 1.5f;
	
	[System.NonSerialized]
	public int m_iState;
	
	private float m_fStateTimer;
	public AudioClip m_CrushSound;
	public AudioClip m_SuperCrushSound;
	public AudioClip m_BreakSound;
	private int m_iSuperCrushes;
	private float m_fSuperCrushTimer;
	
	private CrusherLights m_CrusherLights;
	
	private DTFlashAnimator m_Animator;
	private string m_szAnim;

	public void Init()
	{
		m_Animator = GetComponent<DTFlashAnimator>();
		m_Animator.AddEventListener(DTFlashAnimator.Event_AnimEnded, this);
		m_Animator.AddEventListener(DTFlashAnimator.Event_AnimEvent, this);
	}
	
	// Update is called once per frame
	void Update ()
	{
		float dt = Time.deltaTime;

		// Super crushes count up inside a time window. When the timer runs out, the count and the
		// lights go back to zero.
		if (m_iSuperCrushes > 0)
		{
			m_fSuperCrushTimer -= dt;
			if (m_fSuperCrushTimer <= 0)
			{
				m_iSuperCrushes = 0;
				m_CrusherLights.SetLight(m_iSuperCrushes);
			}
		}
	}
	
	public override void OnEvent(DTEvent evt)
	{
	    string szEvent = evt.GetName();
		if(szEvent == DTFlashAnimator.Event_AnimEnded)
		{
			OnAnimEnded();
		}
		else if (szEvent == DTFlashAnimator.Event_AnimEvent)
		{
			DTFlashAnimEvent animEvt=evt as DTFlashAnimEvent;
			OnAnimEvent(animEvt.GetEventType());
		}
	}
	
	void OnAnimEvent(string szEvent)
	{
		if(szEvent == "Hit")
		{
			Game.Instance.DoCrushTest(m_iState == State_SuperCrush);
			if(m_iState == State_SuperCrush)
				Game.Instance.PlaySFX(m_SuperCrushSound);
			else
				Game.Instance.PlaySFX(m_CrushSound);
		}
		else if(szEvent == "CrusherBreak")
		{
			Game.Instance.PlaySFX(m_BreakSound);
		}
		else if(szEvent == "StartCrushPause")
		{
		    m_iState = State_CrushPause;
		}
		else if(szEvent == "EndCrushPause")
		{
		    m_iState = State_ReelBack;
		}
	}

	void OnAnimEnded()
	{
		// When the blow-up animation ends, the state is left alone, so the crusher stays in BlowUp
		// until ResetCrusher.
		if(m_szAnim!="crusher_blowup")
		{
			m_iState = State_Idle;
			// About one idle in ten plays the alternate idle animation.
			if(Random.value<0.1)
				PlayAnim("crusher_idle2");
			else
				PlayAnim("crusher_idle1");
		}
	}
	
	public bool CanCrush()
	{
		return m_iState == State_Idle;
	}
	
	public bool CanSuperCrush()
	{
		// Stays false once three super crushes are counted, until the timer clears them.
		return m_iState == State_Idle && m_iSuperCrushes < 3;
	}
	
	public void DoCrush()
	{
		m_iState = State_Crush;
		PlayAnim("crusher_crush1");
	}

	public void DoSuperCrush()
	{
		m_iState = State_SuperCrush;
		PlayAnim("crusher_crush2");
		m_iSuperCrushes ++;
		// Example: the first and second super crushes each give 1.5 s before the count resets. The
		// third sets 4 s and sends Event_Overloaded.
		m_fSuperCrushTimer = m_iSuperCrushes == 3 ? OverloadDuration : RecoverDuration;
		if(m_iSuperCrushes == 3)
		{
			DispatchEvent(Event_Overloaded);
		}
		m_CrusherLights.SetLight(m_iSuperCrushes);
	}
	
	public void ResetCrusher()
	{
		PlayAnim("crusher_idle1");
		m_iState = State_Idle;
		m_iSuperCrushes = 0;
		m_CrusherLights.SetLight(m_iSuperCrushes);
	}
	
	public void BlowUp()
	{
		m_iState = State_BlowUp;
		PlayAnim("crusher_blowup");
	}

	public void SetLights(CrusherLights lights)
	{
		m_CrusherLights=lights;
	}


	private void PlayAnim(string szAnim)
	{
		m_szAnim=szAnim;
		m_Animator.PlayAnim(szAnim, false, -1);
	}

}
