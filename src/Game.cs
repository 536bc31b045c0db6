/*
 * Runs the whole game loop of a one-scene Unity arcade game. A conveyor carries pooled pumpkin
 * objects from right to left past a scanner and a crusher, and the player crushes the ones that
 * match the current colour criteria, gaining score and achievements and losing lives for mistakes.
 * Awake loads player data and builds the pumpkin pools, Start wires up components and enters the
 * menu, and Update drives a mode switch whose gameplay sub-states run HowToPlay or Start, then
 * Intro, Roll and Result. Pumpkins move from the idle pools into m_Pumpkins when spawned, and
 * every path that retires one returns it to the pool matching its stack mode. Mode changes go
 * through StartGameMode, and options, best scores and achievements are kept in PlayerInfo.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Game : DTMonoBehaviour
{
//	Properties

	public static string admobAndroidPublisherID = "ADMOB_ANDROID_PUBLISHER_ID";
	public static string admobIOSPublisherID = "ADMOB_IOS_PUBLISHER_ID";
	/// <summary>
	/// Passed, together with the iOS value, to AdMob.requestInterstital when the result screen asks
	/// for an interstitial.
	/// </summary>
	public static string admobAndroidAdID = "ADMOB_ANDROID_AD_ID";
	public static string admobIOSAdID = "ADMOB_IOS_AD_ID";

	/// <summary>
	/// Set in Awake to the running Game so other components can reach it; if more than one Game
	/// wakes, the last one to wake is kept.
	/// </summary>
	public static Game Instance					= null;
	public  string admobAndroidID;
	public  string admobIOSID;

	public GameObject m_GameWorld				= null;
	public GameObject m_MenuWorld				= null;
	public GameObject m_ResultWorld				= null;

	/// <summary>
	/// Values for m_iGameMode; after startup StartGameMode is the only place that assigns the mode.
	/// </summary>
	public static int GameMode_None				= 0;
	public static int GameMode_Menu				= 1;
	public static int GameMode_Achievements		= 2;
	public static int GameMode_Options			= 3;
	public static int GameMode_Credits			= 4;
	public static int GameMode_HowToPlay		= 5;
	public static int GameMode_Highscores		= 6;
	public static int GameMode_Game				= 7;

	/// <summary>
	/// Values for m_iGameplayState, used only while in GameMode_Game: HowToPlay waits for the help
	/// panel's close button, Start and Intro are one-second pauses, Roll is live play and Result is
	/// the end sequence.
	/// </summary>
	public static int GameplayState_HowToPlay	= 0;
	public static int GameplayState_Start		= 1;
	public static int GameplayState_Intro		= 2;
	public static int GameplayState_Roll		= 3;
	public static int GameplayState_Result		= 4;

	/// <summary>
	/// The colour the player must crush in the current round; IsBadPumpkin maps each value to one
	/// of the six normal pumpkin classes listed in InitAllPumpkins.
	/// </summary>
	public static int Criteria_Orange			= 0;
	public static int Criteria_Green			= 1;
	public static int Criteria_Brown			= 2;
	public static int Criteria_Yellow			= 3;
	public static int Criteria_Red				= 4;
	public static int Criteria_White			= 5;

	static int ToolTip_None						= 0;

	/// <summary>
	/// Tuning values in world units, units per second, seconds or streak points; several are
	/// interpolated by the ratio of target speed to SpeedMax.
	/// </summary>
	static float PossessChance					= 0.65f;
	static float CrushDistance					= 50.0f;
	static float ScanDistance					= 20.0f;
	static float SpeedBase						= 90.0f;
	static float SpeedMax						= 300.0f;
	static float ConveyorSpeedInterpSpeed 		= 100.0f;
	static float ConveyorSpeedInterpSpeedStop	= 200.0f;
	/// <summary>
	/// Belt travel per spawn slot; see the spawn loop in Update.
	/// </summary>
	static float PumpkinSpacing					= 100.0f;
	static float BeltPos						= 150.0f;
	static float PumpkinPosY					= -120.0f;
	static float PumpkinPosZ					= 300.0f;
	static float ScanPosX						= 25.31287f;
	static float SuperCrushTime					= 0.5f;
	/// <summary>
	/// Bounds of the gap threshold, the number of spawns allowed without a bad or super pumpkin
	/// before one is forced.
	/// </summary>
	static int MinPumpkinGapCount				= 2;
	static int MaxPumpkinGapCount				= 4;
	/// <summary>
	/// Streak points: the streak decays by StreakValueDropRate per second during play, and the
	/// monitor laughs once it exceeds StreakValueSuccess.
	/// </summary>
	static int StreakValueSuccess				= 100;
	static int StreakValueNormal				= 10;
	static int StreakValueMutant				= 30;
	static int StreakValueLife					= 100;
	static int StreakValueDropRate				= 10;
	/// <summary>
	/// Seconds after StartResultMode at which Update shows the result screen, lifts the main
	/// monitor and starts the menu music.
	/// </summary>
	static float ResultScreenDelay				= 4.0f;
	static float ResultScreenLiftDelay			= 2.0f;
	static float ResultScreenMusicDelay			= 17.0f;
	/// <summary>
	/// Stack chance grows linearly from the min to the max as the target speed goes from 0 to
	/// SpeedMax.
	/// </summary>
	static float MinStackChance					= 0.15f;
	static float MaxStackChance					= 0.4f;
	static float FailShakeIntensity				= 10.0f;
	static float FailShakeDuration				= 0.25f;

	PlayerInfo m_PlayerInfo						= null;

	int m_iGameMode								= GameMode_None;
	int m_iPreviousGameMode						= GameMode_None;

//	Transitions
	public GameObject m_Flash					= null;
	public GameObject m_BlackBarLeft			= null;
	public GameObject m_BlackBarRight			= null;

//	Camera
	public GameCamera m_Camera					= null;
	public Camera m_UICamera					= null;

//	Input
	int m_iScanTouchID							= -1;
	
//	Audio
	public AudioClip m_ErrorSound				= null;
	public AudioClip m_InterfaceSound			= null;
	public AudioClip m_LaughSound				= null;
	public AudioClip m_AlarmSound				= null;
	public AudioClip m_ConveyorStartSound		= null;
	public AudioClip m_ConveyorStopSound		= null;
	public AudioClip m_FailSound				= null;
	public AudioClip m_DropSound				= null;
	public AudioClip m_ResultAlarmSound			= null;
	public AudioClip m_GameStartSound			= null;
	public AudioClip m_ShowPanelSound			= null;
	public AudioClip m_BigExplosionSound		= null;
	public AudioClip m_LifeUpSound				= null;

	public AudioSource m_MusicGame				= null;
	public AudioSource m_MusicFail				= null;
	public AudioSource m_MusicMenu				= null;

//	Menu Screen
	public GameObject m_MenuScreen				= null;
	public GameObject m_MenuTitle				= null;
	public UIButton m_PlayButton				= null;
	public UIButton m_AchievementsButton		= null;
	public UIButton m_OptionsButton				= null;
	public UIButton m_CreditsButton				= null;
	public UIButton m_HowToPlayButton			= null;
	public UIButton m_HighscoresButton			= null;
	public UIButton m_MoreGamesButton			= null;
	public DTFlashAnimator m_MenuScreenMonitor	= null;
	public DTFlashAnimator m_MenuScreenMonitorScreen=null;

//	Result Screen
	public GameObject m_ResultVideoScreen		= null;
	public GameObject m_ResultScoreScreen		= null;
	public UILabel m_ResultScreenScore			= null;
	public UILabel m_ResultScreenBestScore		= null;
	public UIButton m_ResultScreenRetryButton	= null;
	public UIButton m_ResultScreenMenuButton	= null;
	public DTFlashAnimator m_ResultScreenVideo	= null;
	public UILabel m_ResultScreenBestScores		= null;

//	Achievements Panel
	public GameObject m_AchievementsPanel		= null;
	public GameObject m_AchievementsPanelMenuButton=null;
	public UIWidget m_AchievementsPanelMedal1	= null;
	public UIWidget m_AchievementsPanelMedal2	= null;
	public UIWidget m_AchievementsPanelMedal3	= null;
	public UIWidget m_AchievementsPanelMedal4	= null;
	public UIWidget m_AchievementsPanelMedal5	= null;
	public UIWidget m_AchievementsPanelMedal6	= null;
	public UIWidget m_AchievementsPanelMedal7	= null;
	public UIWidget m_AchievementsPanelMedal8	= null;
	public UIWidget m_AchievementsPanelMedal9	= null;

//	Options Panel
	public GameObject m_OptionsPanel			= null;
	public UIButton m_OptionsPanelMenuButton	= null;

//	Credits Panel
	public GameObject m_CreditsPanel			= null;
	public UIButton m_CreditsPanelMenuButton	= null;

//	How To Play Panel
	public GameObject m_HowToPlayPanel			= null;
	public UIButton m_HowToPlayPanelMenuButton	= null;

//	Highscores Panel
	public GameObject m_HighscoresPanel			= null;
	public UIButton m_HighscoresPanelMenuButton	= null;
	public UILabel m_HighscoresPanelBestScores	= null;

//	In-game How To Play Panel
	public GameObject m_InGameHowToPlayPanel	= null;
	public UIButton m_InGameHowToPlayPanelCloseButton=null;

//	HUD/world 
	public GameObject m_MenuScreenMusic			= null;
	public GameObject m_MenuScreenSounds		= null;
	public UILabel m_MenuScreenMusicValue		= null;
	public UILabel m_MenuScreenSoundsValue		= null;

	public GameObject m_HudScreen				= null;
	public Transform m_HudTopBar				= null;

	List<string> m_PumpkinClasses				= null;
	/// <summary>
	/// Idle main pool that the spawn loop draws from at random; a pumpkin leaves it for m_Pumpkins
	/// while on the belt and comes back when recycled.
	/// </summary>
	List<Pumpkin> m_AllPumpkins					= null;
	/// <summary>
	/// Idle pool of extra normal pumpkins, 15 per class, used only as the top half of a stack.
	/// </summary>
	List<Pumpkin> m_AllPumpkinsForStacks		= null;
	/// <summary>
	/// Pumpkins currently on the belt, in spawn order; both halves of a stack appear here.
	/// </summary>
	List<Pumpkin> m_Pumpkins					= null;

	public GameObject m_Windows 				= null;
	public GameObject m_WindowLights 			= null;
	public GameObject m_BGConveyor 				= null;
	public Engine m_Engine						= null;
	public SpeedMeter m_SpeedMeter				= null;
	public GameObject m_Fog						= null;
	GameObject m_Pillar1						= null;
	GameObject m_Pillar2						= null;
	GameObject m_Pillar3						= null;
	GameObject m_Pillar4						= null;
	GameObject m_Pillar5						= null;

	public Machine m_Machine					= null;
	public CrusherLights m_CrusherLights		= null;
	public RedLight m_RedLight					= null;
	public Pipe m_Pipe							= null;

	public ScanMonitor m_ScanMonitor			= null;
	public tk2dSprite m_ScanSpot				= null;
	public MainMonitor m_MainMonitor			= null;
	public List<ConveyorBelt> m_Belts			= null;
	public Crusher m_Crusher					= null;

	public UILabel m_LivesLabel					= null;
	public UILabel m_ScoreLabel					= null;

//	Achievements Popup
	public GameObject m_AchievementPopup		= null;
	public GameObject m_AchievementPopupMedal1	= null;
	public GameObject m_AchievementPopupMedal2	= null;
	public GameObject m_AchievementPopupMedal3	= null;
	public GameObject m_AchievementPopupMedal4	= null;
	public GameObject m_AchievementPopupMedal5	= null;
	public GameObject m_AchievementPopupMedal6	= null;
	public GameObject m_AchievementPopupMedal7	= null;
	public GameObject m_AchievementPopupMedal8	= null;
	public GameObject m_AchievementPopupMedal9	= null;

	/// <summary>
	/// Current belt speed, eased toward m_fTargetConveyorSpeed; the target rises with each crush by
	/// GetSpeedIncrement.
	/// </summary>
	float m_fConveyorSpeed						= 0.0f;
	float m_fTargetConveyorSpeed				= 0.0f;
	/// <summary>
	/// Lives run from 0 to 100 and are shown as a percentage.
	/// </summary>
	int m_iLives								= 0;
	int m_iScore								= 0;
	/// <summary>
	/// Per-run counts read by CheckAchievements; RestartGameplay zeroes them.
	/// </summary>
	int m_iSpikes								= 0;
	int m_iSkulls								= 0;
	int m_iBombs								= 0;
	int m_iGameplayState						= 0;
	float m_fGameplayStateTimer					= 0.0f;
	/// <summary>
	/// Total belt distance travelled this run and the number of spawn slots already handled;
	/// together they decide when the next pumpkin may spawn.
	/// </summary>
	float m_fTotalSpawnPos						= 0.0f;
	int m_iSpawnPos								= 0;
	/// <summary>
	/// Pick source for StartNewCriteria, filled with all six criteria in Awake.
	/// </summary>
	RandomHat<int> m_Criterias					= null;
	int m_iCriteria								= 0;
	/// <summary>
	/// Pumpkins still to spawn in the current criteria round; 0 means the round has finished
	/// spawning.
	/// </summary>
	int m_iCriteriaSpawns						= 0;
	Color m_Color								= new Color();
	/// <summary>
	/// Spawns since the last bad or super pumpkin.
	/// </summary>
	int m_iPumpkinGapCount						= 0;
	float m_fStreakValue						= 0.0f;
	bool m_bSendAllMedals						= true;
	/// <summary>
	/// Queue of achievements waiting for the popup, shown one at a time by UpdateAchievementPopup.
	/// </summary>
	List<int> m_Achievements					= new List<int>();
	/// <summary>
	/// Set by StartResultMode and cleared by Update once the delayed action has run.
	/// </summary>
	bool m_bPlayMenuMusic						= false;
	float m_fInGameAdTime						= 0.0f;
	bool m_bDoFailLift							= false;
	float m_fLivesFlashValue					= 0.0f;
	Color m_LivesFlashColor 					= Color.clear;
	/// <summary>
	/// Spawned pumpkins, stack tops included, that have not yet passed x = 0; when this and
	/// m_iCriteriaSpawns are both 0, a new round starts.
	/// </summary>
	int m_iActivePumpkins						= 0;
	/// <summary>
	/// Distance from world x = 0 to the screen's left edge; pumpkins spawn beyond +limit and are
	/// recycled beyond -limit - 100.
	/// </summary>
	float m_fWorldLimit							= 0.0f;
	/// <summary>
	/// Recent pumpkins that need a super crush; reset to 0 when m_fSpawnSuperCrushTimer runs out.
	/// </summary>
	int m_iSpawnSuperCrushes					= 0;
	float m_fSpawnSuperCrushTimer				= 0.0f;
	/// <summary>
	/// Time of the last UI button press; gameplay input ignores presses within 0.1 s of it, so the
	/// press that started or resumed play is not also taken as a crush.
	/// </summary>
	float m_fButtonDownTimeStamp				= 0.0f;
	/// <summary>
	/// Captured in Start; AdjustUI offsets the HUD top bar and the popup from these, so repeated
	/// calls do not add up.
	/// </summary>
	Vector3 m_vHudTopBarBasePos					= new Vector3();
	Vector3 m_vAchievementPopupBasePos			= new Vector3();
	Vector3 m_vTitleBasePos						= new Vector3();

//	On wake up, do any initialization that doesn't involve other components
	void Awake() 
	{ 
		Instance = this;

		// Player data must be loaded before ApplyOptions below reads the music and sound flags.
		m_PlayerInfo = PlayerInfo.GetInstance();
		m_PlayerInfo.Load();

		Achievement.Init();

		HideFlash();

		m_BlackBarLeft.SetActive(true);
		m_BlackBarRight.SetActive(true);

		// Every criteria is added once, so StartNewCriteria can draw any of the six colours.
		m_Criterias = RandomHat<int>.Create();
		m_Criterias.AddValue(Criteria_Orange);
		m_Criterias.AddValue(Criteria_Green);
		m_Criterias.AddValue(Criteria_Brown);
		m_Criterias.AddValue(Criteria_Yellow);
		m_Criterias.AddValue(Criteria_Red);
		m_Criterias.AddValue(Criteria_White);

		InitAllPumpkins();
		m_Pumpkins = new List<Pumpkin>();

		ApplyOptions();

		// Everything starts hidden; Start then enters the menu, which turns on what it needs.
		m_GameWorld.SetActive(false);
		m_MenuWorld.SetActive(false);
		m_ResultWorld.SetActive(false);
		m_MenuScreen.SetActive(false);
		m_MenuTitle.SetActive(false);
		m_HudScreen.SetActive(false);
		m_ResultVideoScreen.SetActive(false);
		m_ResultScoreScreen.SetActive(false);

		// Projects the bottom-left screen corner at depth 10 and keeps only the size of its x,
		// giving the left-edge distance used for spawning, escapes and recycling.
		m_fWorldLimit = Mathf.Abs(m_Camera.camera.ScreenToWorldPoint(new Vector3(0.0f, 0.0f, 10.0f)).x);

		// These animator events are handled in OnEvent.
		m_MenuScreenMonitor.AddEventListener(DTFlashAnimator.Event_AnimEnded, this);
		m_MenuScreenMonitor.AddEventListener(DTFlashAnimator.Event_AnimEvent, this);
		m_MenuScreenMonitorScreen.AddEventListener(DTFlashAnimator.Event_AnimEnded, this);
	}

	/// <summary>
	/// Builds the pools: 15 of each of the six normal classes for the main pool and 15 more for the
	/// stack pool, then 4 each of three mutant classes and one heal pumpkin in the main pool only.
	/// That gives 103 main and 90 stack pumpkins, and because spawning draws uniformly from
	/// whatever is idle, a given normal class starts at a 15/103 chance per draw.
	/// </summary>
	public void InitAllPumpkins()
	{
		m_PumpkinClasses = new List<string>();
		m_PumpkinClasses.Add("Sugarpie_pumpkin_anime");
		m_PumpkinClasses.Add("Unripe_pumpkin_anime");
		m_PumpkinClasses.Add("Browned_pumpkin_anime");
		m_PumpkinClasses.Add("Howden_pumpkin_anime");
		m_PumpkinClasses.Add("Cinderella_pumpkin_anime");
		m_PumpkinClasses.Add("Whiteghost_pumpkin_anime");

		m_AllPumpkins = new List<Pumpkin>();
		m_AllPumpkinsForStacks = new List<Pumpkin>();

		for(int index=0; index<15; index++)
		{
			for(int i=0; i<m_PumpkinClasses.Count; i++)
			{
				string szClass = m_PumpkinClasses[i];

				m_AllPumpkins.Add(CreatePumpkin(szClass));
				m_AllPumpkinsForStacks.Add(CreatePumpkin(szClass));
			}
		}

		for(int index=0; index<4; index++)
		{
			m_AllPumpkins.Add(CreatePumpkin("Spikemutant_pumpkin_anime"));
			m_AllPumpkins.Add(CreatePumpkin("skullmutant_pumpkin_anime"));
			m_AllPumpkins.Add(CreatePumpkin("Bombmutant_pumpkin_anime"));
		}

		m_AllPumpkins.Add(CreatePumpkin("Heal_pumpkin_anime"));
	}

	/// <summary>
	/// Loads Resources/Prefabs/&lt;class&gt;, instantiates it, initialises its Pumpkin component
	/// with the class name that the Is...Pumpkin checks compare against, and leaves it inactive
	/// until it is spawned.
	/// </summary>
	public Pumpkin CreatePumpkin(string pumpkinClass)
	{
		GameObject prefab = Resources.Load<GameObject>("Prefabs/" + pumpkinClass);
		GameObject obj = (GameObject)Instantiate(prefab);
		Pumpkin pumpkin = obj.GetComponent<Pumpkin>();
		pumpkin.Init(pumpkinClass);
		pumpkin.gameObject.SetActive(false);

		return pumpkin;
	}

//	After all components have woken up, initialize and set up anything that depends on other components
	void Start() 
	{
		m_fInGameAdTime = Time.time;

		m_ScanMonitor.SetScanSpot(m_ScanSpot);

		m_Crusher.Init();
		m_Crusher.SetLights(m_CrusherLights);
		// Overload events arrive in OnEvent.
		m_Crusher.AddEventListener(Crusher.Event_Overloaded, this);

		m_AchievementPopup.SetActive(false);
		ShowInGameHowToPlayPanel(false);

		// Base positions are taken before the ad handlers are attached below, so AdjustUI always
		// has them.
		m_vHudTopBarBasePos = m_HudTopBar.position;
		m_vAchievementPopupBasePos = m_AchievementPopup.transform.position;
		m_vTitleBasePos = m_MenuTitle.transform.position;

		UpdateOptionsPanel();

		// BeginGameMode(GameMode_Menu), called just after this, stops this music again.
		m_MusicGame.Play();

		StartGameMode(GameMode_Menu);

		// When a banner arrives, AdjustUI moves the top HUD below it.
		AdMob.receivedAdEvent += OnReceivedAdEvent;
		AdMob.failedToReceiveAdEvent += OnFailedToReceiveAdEvent;
		AdMob.createBanner(AdMobBanner.SMART_BANNER, AdMobLocation.TOP_CENTER);
	}

//	Every frame, examine player input and run systems that require updating per frame (physics, animation, AI routines, etc.)
    void Update() 
    { 
    	float fDeltaTime = Time.deltaTime;

  		UpdateInput();

  		// Before the first StartGameMode only input is processed.
  		if(m_iGameMode != GameMode_None)
	  	{
	  		UpdateAchievementPopup();
  			UpdateLivesFlash(fDeltaTime);

		  	if(m_iGameMode == GameMode_Game)
		  	{
				// Start waits one second, then picks the criteria; Intro waits another second,
				// plays the conveyor start sound and opens Roll.
				if(m_iGameplayState == GameplayState_Start)
				{
					m_fGameplayStateTimer += fDeltaTime;

					if(m_fGameplayStateTimer >= 1.0f)
					{
						StartNewCriteria();

						m_iGameplayState = GameplayState_Intro;
						m_fGameplayStateTimer = 0.0f;
					}
				}
				else if(m_iGameplayState == GameplayState_Intro)
				{
					m_fGameplayStateTimer += fDeltaTime;

					if(m_fGameplayStateTimer >= 1.0f)
					{
						PlaySFX(m_ConveyorStartSound);

						// The timer is not reset here; Roll does not read it, and StartResultMode
						// resets it.
						m_iGameplayState = GameplayState_Roll;
					}
				}
				else if(m_iGameplayState == GameplayState_Roll)
				{
					// The streak drains at 10 points per second, e.g. 30 points are gone after 3
					// s.
					m_fStreakValue = Mathf.Max(m_fStreakValue - (StreakValueDropRate * fDeltaTime), 0.0f);

		  			// While the crusher is in its crush pause, the belt, spawning and all pumpkin
		  			// movement are frozen for that frame.
		  			if(m_Crusher.m_iState != Crusher.State_CrushPause)
		  			{
				  		// Speed changes by at most 100 per second, e.g. from 0 to the base 90 in
				  		// 0.9 s.
				  		m_fConveyorSpeed = Mathf.MoveTowards(m_fConveyorSpeed, m_fTargetConveyorSpeed, ConveyorSpeedInterpSpeed * fDeltaTime);

				  		for(int i=0; i<m_Belts.Count; i++)
				  		{
							m_Belts[i].SetSpeedRatio(m_fConveyorSpeed / SpeedMax);
				  		}

				  		// Once the window set at spawn time runs out, the pending super crush
				  		// count is cleared.
				  		if(m_iSpawnSuperCrushes > 0)
				  		{
				  			m_fSpawnSuperCrushTimer -= fDeltaTime;

				  			if(m_fSpawnSuperCrushTimer <= 0.0f)
				  			{
				  				m_iSpawnSuperCrushes = 0;
				  			}
				  		}

				  		// Each PumpkinSpacing of travel is one slot. E.g. with the total at 180
				  		// and speed 90 over a 0.25 s frame, the total reaches 202.5, floor(2.025)
				  		// = 2 is above m_iSpawnPos 1, and one slot is handled this frame.
				  		m_fTotalSpawnPos += (m_fConveyorSpeed * fDeltaTime);

				  		int iNewSpawnPos = (int)Mathf.Floor(m_fTotalSpawnPos / PumpkinSpacing);
				  		int iOldSpawnPos = m_iSpawnPos;

				  		// A slot is used up even when nothing spawns (round finished or no lives
				  		// left), which leaves empty belt between rounds.
				  		while(m_iSpawnPos < iNewSpawnPos)
				  		{
				  			if(m_iCriteriaSpawns > 0 && m_iLives > 0)
				  			{
					  			// Stack chance follows the target speed, e.g. at the base ratio
					  			// 0.3 it is 0.15 + 0.25 * 0.3 = 0.225.
					  			bool bStack = UnityEngine.Random.value < Mathf.Lerp(MinStackChance, MaxStackChance, m_fTargetConveyorSpeed / SpeedMax);
					  			bool bPossess = UnityEngine.Random.value < Game.PossessChance;
					  			int iPumpkinIndex = Maths.RandomInt(m_AllPumpkins.Count);
					  			Pumpkin pumpkin = m_AllPumpkins[iPumpkinIndex];
					  			m_iPumpkinGapCount++;

					  			bool bBadPumpkin = IsBadPumpkin(pumpkin);
					  			bool bSuperPumpkin = IsSuperPumpkin(pumpkin);

					  			// A draw is overridden when the gap count exceeds floor(lerp(2, 4,
					  			// ratio)), which is 2 at the base ratio and so allows at most two
					  			// spawns in a row without a bad one, or when a super pumpkin or
					  			// stacked possessed bad pumpkin comes up while three super crushes
					  			// are already pending. A stacked possessed bad pumpkin is then
					  			// only unstacked; any other draw is swapped for the first bad
					  			// pumpkin in the pool, or kept if the pool holds none.
					  			if(m_iPumpkinGapCount > Mathf.FloorToInt(Mathf.Lerp(Game.MinPumpkinGapCount, Game.MaxPumpkinGapCount, m_fTargetConveyorSpeed / SpeedMax)) || (bSuperPumpkin || (bBadPumpkin && bStack && bPossess)) && m_iSpawnSuperCrushes >= 3)
					  			{
					  				if(bBadPumpkin && bStack && bPossess)
					  				{
					  					bStack = false;
					  				}
					  				else
					  				{
						  				for(int i=0; i<m_AllPumpkins.Count; i++)
						  				{
						  					Pumpkin p = m_AllPumpkins[i];

						  					if(IsBadPumpkin(p))
						  					{
						  						iPumpkinIndex = i;
						  						pumpkin = p;
						  						break;
						  					}
						  				}
						  			}
					  			}

					  			// Checked again because the swap above may have changed the
					  			// pumpkin.
					  			bBadPumpkin = IsBadPumpkin(pumpkin);
					  			bSuperPumpkin = IsSuperPumpkin(pumpkin);

					  			if(bBadPumpkin || bSuperPumpkin)
					  			{
					  				m_iPumpkinGapCount = 0;
					  			}

					  			// Super pumpkins and stacked possessed bad pumpkins count as
					  			// pending super crushes; the window is OverloadDuration once three
					  			// are pending, otherwise RecoverDuration.
					  			if(bSuperPumpkin || (bBadPumpkin && bStack && bPossess))
					  			{
					  				m_iSpawnSuperCrushes++;
					  				m_fSpawnSuperCrushTimer = (m_iSpawnSuperCrushes >= 3) ? Crusher.OverloadDuration : Crusher.RecoverDuration;
					  			}

					  			pumpkin.ResetPumpkin();
					  			// Super pumpkins are always possessed; others are possessed with
					  			// PossessChance (65%).
					  			pumpkin.m_bPossessed = bPossess || IsSuperPumpkin(pumpkin);

					  			// The pumpkin is removed by index, and iPumpkinIndex is kept in
					  			// step with any swap above.
					  			m_AllPumpkins.RemoveAt(iPumpkinIndex);
					  			m_Pumpkins.Add(pumpkin);
					  			m_iActivePumpkins++;

					  			pumpkin.gameObject.SetActive(true);
					  			// Slots handled in the same frame are spaced one PumpkinSpacing
					  			// apart beyond the right edge, e.g. the second slot of a frame
					  			// appears at m_fWorldLimit + 200.
					  			pumpkin.transform.position = new Vector3(m_fWorldLimit + 100 + ((m_iSpawnPos - iOldSpawnPos) * PumpkinSpacing), PumpkinPosY, PumpkinPosZ);

					  			// A stack needs an idle pumpkin of the same class in the stack
					  			// pool; if none is idle, the bad pumpkin spawns alone. The top
					  			// sits at the bottom's height plus GetStackHeight and 1 unit lower
					  			// in z, and it counts toward m_iActivePumpkins.
					  			if(IsBadPumpkin(pumpkin) && bStack)
					  			{
					  				for(int i=0; i<m_AllPumpkinsForStacks.Count; i++)
					  				{
					  					if(m_AllPumpkinsForStacks[i].m_MCClass == pumpkin.m_MCClass)
					  					{
					  						Pumpkin stackPumpkin = m_AllPumpkinsForStacks[i];
						  					stackPumpkin.ResetPumpkin();
						  					stackPumpkin.m_bStackMode = true;
						  					pumpkin.SetStackedPumpkin(stackPumpkin);

					  						m_AllPumpkinsForStacks.RemoveAt(i);
						  					m_Pumpkins.Add(stackPumpkin);
						  					stackPumpkin.gameObject.SetActive(true);
						  					m_iActivePumpkins++;
						  					stackPumpkin.transform.position = new Vector3(pumpkin.transform.position.x, pumpkin.transform.position.y+pumpkin.GetStackHeight(), pumpkin.transform.position.z-1);

					  						break;
					  					}
					  				}
					  			}

					  			m_iCriteriaSpawns--;
					  		}

				  			m_iSpawnPos++;
				  		}
				  		
				  		for(int i=0; i<m_Pumpkins.Count; i++)
				  		{
				  			Pumpkin pumpkin = m_Pumpkins[i];

				  			// While the scanner is held, each non-stack pumpkin is judged once,
				  			// when it first comes within ScanDistance (20) of ScanPosX: a bomb
				  			// shows a warning, a possessed bad or a super pumpkin shows a fail,
				  			// and anything else shows a pass.
				  			if(m_ScanMonitor.IsScanning())
				  			{
				  				if(!pumpkin.m_bScanned && (pumpkin.m_bStackMode == false))
								{
									if(Mathf.Abs(Game.ScanPosX - pumpkin.transform.position.x) < Game.ScanDistance)
									{
										pumpkin.Flash();

										if(IsHazardPumpkin(pumpkin))
										{
											m_ScanMonitor.ShowWarning();
										}
										else
										{
											bool bFail = (IsBadPumpkin(pumpkin) && pumpkin.m_bPossessed) || IsSuperPumpkin(pumpkin);

											if(bFail)
											{
												m_RedLight.DoFlash();
												m_ScanMonitor.ShowFail();
											}
											else
											{
												m_ScanMonitor.ShowPass();
											}
										}

										pumpkin.m_bScanned = true;
									}
								}
							}

					  		// Escape check, run once per uncrushed non-stack pumpkin when it
					  		// passes the left edge: an escaped bomb explodes without costing lives
					  		// and counts toward the bombs achievement, an escaped super pumpkin
					  		// costs 20 lives and a possessed bad one 10, and any other pumpkin
					  		// passes with no effect.
					  		if(m_iLives>0 && !pumpkin.m_bStackMode && !pumpkin.m_bCheckedFailure && !pumpkin.m_bCrushed)
					  		{
					  			if(pumpkin.transform.position.x < -m_fWorldLimit)
					  			{
					  				if(IsHazardPumpkin(pumpkin))
					  				{
					  					// The bomb class's prefab is expected to carry a
					  					// PumpkinBomb component for this cast.
					  					PumpkinBomb bomb = pumpkin as PumpkinBomb;
					  					bomb.DoEdgeBoom();
					  					m_iBombs++;
					  					CheckAchievements();
					  					m_Camera.AddShake("", Game.FailShakeIntensity, 0.0f, 0.0f, Game.FailShakeDuration * 2);
					  				}
					  				else if((IsBadPumpkin(pumpkin) && pumpkin.m_bPossessed) || IsSuperPumpkin(pumpkin))
					  				{
					  					if(IsSuperPumpkin(pumpkin))
					  					{
					  						TakeLives(20);
					  						m_Camera.AddShake("", Game.FailShakeIntensity, 0.0f, 0.0f, Game.FailShakeDuration * 2);
					  						m_RedLight.DoLongFlash();
					  					}
					  					else
					  					{
					  						TakeLives(10);
					  						m_Camera.AddShake("", Game.FailShakeIntensity, 0.0f, 0.0f, Game.FailShakeDuration);
					  						m_RedLight.DoFlash();
					  					}

								  		ResetStreakValue();
								  		UpdateHud();

								  		// TakeLives clamps at 0, so this equality is exact.
								  		if(m_iLives == 0)
								  		{
											StartResultMode();
								  		}
								  		else
								  		{
											PlaySFX(m_FailSound);
								  		}
					  				}

					  				pumpkin.m_bCheckedFailure = true;
					  			}
				  			}

				  			// Crossing x = 0 takes a pumpkin out of m_iActivePumpkins once; the
				  			// next round then starts while earlier pumpkins are still on their way
				  			// off screen.
				  			if(m_iLives>0 && !pumpkin.m_bCheckedActive)
				  			{
				  				if(pumpkin.transform.position.x < 0.0f)
				  				{
				  					pumpkin.m_bCheckedActive = true;
				  					m_iActivePumpkins--;

				  					if(m_iCriteriaSpawns == 0 && m_iActivePumpkins == 0)
				  					{
				  						StartNewCriteria();
				  					}
				  				}
				  			}

				  			// Past the recycle line the pumpkin goes back to the pool matching its
				  			// stack mode; i-- keeps the loop from skipping the element that shifts
				  			// into slot i.
				  			if(pumpkin.transform.position.x < (-m_fWorldLimit - 100.0f))
				  			{
				  				pumpkin.gameObject.SetActive(false);
				  				m_Pumpkins.RemoveAt(i);
				  				i--;

				  				if(pumpkin.m_bStackMode)
				  				{
				  					m_AllPumpkinsForStacks.Add(pumpkin);
				  				}
				  				else
				  				{
				  					m_AllPumpkins.Add(pumpkin);
				  				}
				  			}
				  			else if(pumpkin.m_bMoving)
				  			{
				  				pumpkin.transform.position = new Vector3(pumpkin.transform.position.x - (m_fConveyorSpeed * fDeltaTime), pumpkin.transform.position.y, pumpkin.transform.position.z);
				  			}
				  		}
				  	}
				}
				else if(m_iGameplayState == GameplayState_Result)
				{
		  			if(m_Crusher.m_iState != Crusher.State_CrushPause)
		  			{
				  		m_fConveyorSpeed = Mathf.MoveTowards(m_fConveyorSpeed, 0, ConveyorSpeedInterpSpeedStop * fDeltaTime);

				  		for(int i=0; i<m_Belts.Count; i++)
				  		{
							m_Belts[i].SetSpeedRatio(m_fConveyorSpeed / SpeedMax);
				  		}

				  		for(int i=0; i<m_Pumpkins.Count; i++)
				  		{
				  			Pumpkin pumpkin = m_Pumpkins[i];

				  			if(pumpkin.transform.position.x < (-m_fWorldLimit - 100.0f))
				  			{
				  				pumpkin.gameObject.SetActive(false);
				  				m_Pumpkins.RemoveAt(i);
				  				i--;

				  				if(pumpkin.m_bStackMode)
				  				{
				  					m_AllPumpkinsForStacks.Add(pumpkin);
				  				}
				  				else
				  				{
				  					m_AllPumpkins.Add(pumpkin);
				  				}
				  			}
				  			else if(pumpkin.m_bMoving)
				  			{
				  				pumpkin.transform.position = new Vector3(pumpkin.transform.position.x - (m_fConveyorSpeed * fDeltaTime), pumpkin.transform.position.y, pumpkin.transform.position.z);
				  			}
				  		}
				  	} 

			  		// Timed from StartResultMode: the monitor lifts at 2 s, the result screen
			  		// appears at 4 s (once, guarded by activeSelf) and menu music starts at 17 s.
			  		m_fGameplayStateTimer += fDeltaTime;

		  			if(!m_ResultVideoScreen.activeSelf && m_fGameplayStateTimer >= ResultScreenDelay)
		  			{
		  				ShowResultScreen();
		  			}

		  			if(m_bDoFailLift && m_fGameplayStateTimer >= ResultScreenLiftDelay)
		  			{
		  				m_bDoFailLift = false;
		  				m_MainMonitor.Lift();
		  			}

		  			if(m_bPlayMenuMusic && m_fGameplayStateTimer >= ResultScreenMusicDelay)
		  			{
		  				m_bPlayMenuMusic = false;
		  				m_MusicMenu.Play();

						// Music fades in from 0 to 0.7 over 10 s only when music is on; otherwise
						// it plays at the 0 volume set by ApplyOptions.
						if(m_PlayerInfo.m_bMusic)
						{
							m_MusicMenu.volume = 0;
							iTween.AudioTo(m_MusicMenu.gameObject, iTween.Hash("volume", 0.7, "time", 10, "easetype", iTween.EaseType.linear));
						}
		  			}

		  			
		  		}

		  		// The speed meter and engine follow the belt in every gameplay state.
		  		UpdateSpeedMeter();
		    }
		}
    }

	/// <summary>
	/// Resolves one crush against the first non-stack crushable pumpkin in m_Pumpkins that lies
	/// within CrushDistance (50) of the crusher, so one call hits at most one pumpkin. A heal
	/// pumpkin gives 10 lives, a super pumpkin scores only under a super crush, a possessed bad
	/// pumpkin scores, and crushing anything else costs 10 lives, or 40 for a bomb. Every hit
	/// raises the target speed.
	/// </summary>
	public void DoCrushTest(bool bSuper)
	{
		// A super crush shakes once here and again from iCrushType below.
		if(bSuper)
		{
			m_Camera.AddShake("", Game.FailShakeIntensity, 0.0f, 0.0f, Game.FailShakeDuration);
		}

		// 1 is a plain or missed crush, 2 a crushed super pumpkin, 3 a crushed bomb.
		int iCrushType = 1;

  		for(int i=0; i<m_Pumpkins.Count; i++)
  		{
  			Pumpkin pumpkin = m_Pumpkins[i];

  			if(pumpkin.CanBeCrushed() && (pumpkin.m_bStackMode == false))
  			{
  				if(Mathf.Abs(m_Crusher.transform.position.x - pumpkin.transform.position.x) < Game.CrushDistance)
  				{
  					if(IsLifePumpkin(pumpkin))
  					{
						pumpkin.DoCrushHit(bSuper);

						GainLives(10);
						PlaySFX(m_LifeUpSound);
						AddStreakValue(StreakValueLife);
  					}
  					else if(IsSuperPumpkin(pumpkin))
  					{
  						if(bSuper)
  						{
	  						pumpkin.DoCrushHit(bSuper);

							// Score counts this run; m_iTotal is the lifetime count that the Total
							// achievements read.
							m_iScore++;
							m_PlayerInfo.m_iTotal++;

							if(pumpkin.m_MCClass == "Spikemutant_pumpkin_anime")
							{
								m_iSpikes++;
							}
							else if(pumpkin.m_MCClass == "skullmutant_pumpkin_anime")
							{
								m_iSkulls++;
							}

							CheckAchievements();
							iCrushType = 2;
							PlaySFX(m_BigExplosionSound);
							AddStreakValue(StreakValueMutant);
						}
						else
						{
							// A normal crush on a super pumpkin morphs it without scoring or
							// costing lives, and breaks the streak.
							PumpkinMutant pumpkinMutant = pumpkin as PumpkinMutant;
							pumpkinMutant.Morph();
							ResetStreakValue();
 						}
  					}
  					else if(IsBadPumpkin(pumpkin) && pumpkin.m_bPossessed)
  					{
						pumpkin.DoCrushHit(bSuper);

						AddStreakValue(StreakValueNormal);
						m_iScore++;
						m_PlayerInfo.m_iTotal++;

				  		CheckAchievements();
  					}
  					else
  					{
						// Reached by good pumpkins, non-possessed bad ones and bombs.
						pumpkin.DoCrushHit(bSuper);

  						if(IsHazardPumpkin(pumpkin))
  						{
  							TakeLives(40);
							iCrushType = 3;
							PlaySFX(m_BigExplosionSound);
							m_MainMonitor.Scream();
							m_RedLight.DoLongFlash();
  						}
  						else
  						{
  							TakeLives(10);
							m_RedLight.DoFlash();
  						}

				  		ResetStreakValue();

				  		if(m_iLives == 0)
				  		{
				  			// A run ending on a crush also blows up the crusher, unlike a run
				  			// ending on an escape.
				  			m_Crusher.BlowUp();
							StartResultMode();
				  		}
				  		else
				  		{
							PlaySFX(m_FailSound);
				  		}
					}

					// E.g. from the base 90, 90 is below 120, so GetSpeedIncrement gives 10 and
					// the target becomes 100; it never goes above SpeedMax.
					m_fTargetConveyorSpeed = Mathf.Min(m_fTargetConveyorSpeed + GetSpeedIncrement(), SpeedMax);
			  		UpdateHud();
			  		break;
  				}
  			}
  		}

  		// Type 1 shakes at half intensity, and also runs on a miss; type 2 uses full intensity for
  		// twice the duration, and type 3 full intensity for four times the duration.
  		if(iCrushType == 1)
  		{
			m_Camera.AddShake("", Game.FailShakeIntensity * 0.5f, 0.0f, 0.0f, Game.FailShakeDuration);
  		}
  		else if(iCrushType == 2)
  		{
			m_Camera.AddShake("", Game.FailShakeIntensity, 0.0f, 0.0f, Game.FailShakeDuration * 2);
  		}
  		else if(iCrushType == 3)
  		{
			m_Camera.AddShake("", Game.FailShakeIntensity, 0.0f, 0.0f, Game.FailShakeDuration * 4);
  		}
	}

	/// <summary>
	/// Maps presses during play to actions by screen column: the left 27.5% crushes, the part up to
	/// 65% super crushes, and the rest scans while held. A press counts only with lives left, the
	/// in-game help panel closed and more than 0.1 s after a UI button press; touches and the mouse
	/// are read by separate paths.
	/// </summary>
	void UpdateInput()
	{
		if(m_iGameMode == GameMode_Game)
		{
			bool bPointerDown = false;


			foreach(Touch t in Input.touches)
			{
				if(t.phase == TouchPhase.Began && Time.time - m_fButtonDownTimeStamp > 0.1)
				{
					if(m_iLives > 0)
					{
						if(m_InGameHowToPlayPanel.activeSelf == false)
						{
							if(t.position.x < Screen.width * 0.275f)
							{
								if(m_Crusher.CanCrush())
						  		{
						  			m_Crusher.DoCrush();
						  		}
							}
							else if(t.position.x < Screen.width * 0.65f)
							{
								if(m_Crusher.CanSuperCrush())
						  		{
						  			m_Crusher.DoSuperCrush();
						  		}
							}
							else
							{
						  		// The finger is remembered so that only its release stops the
						  		// scan; other fingers lifting leave the scan running.
						  		m_iScanTouchID = t.fingerId;
								m_ScanMonitor.StartScan();
							}
						}
					}
				}
				else if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
				{
					if(t.fingerId == m_iScanTouchID)
					{
						m_ScanMonitor.StopScan();
						m_iScanTouchID = -1;
					}
				}
			}

			if(bPointerDown == false)
			{
		  		if(Input.GetMouseButtonDown(0) && Time.time - m_fButtonDownTimeStamp > 0.1 && m_iLives>0 && m_InGameHowToPlayPanel.activeSelf == false)
		  		{
		  			if(Input.mousePosition.x < Screen.width * 0.275f)
					{
						if(m_Crusher.CanCrush())
				  		{
				  			m_Crusher.DoCrush();
				  		}
					}
					else if(Input.mousePosition.x < Screen.width * 0.65f)
					{
						if(m_Crusher.CanSuperCrush())
				  		{
				  			m_Crusher.DoSuperCrush();
				  		}
					}
					else
					{
						m_ScanMonitor.StartScan();
					}
		  		}

		  		// For the mouse, any button-up stops the scan, wherever the press started.
		  		if(Input.GetMouseButtonUp(0))
		  		{
		  			m_ScanMonitor.StopScan();
		  		}
			}
		}

  	}

	/// <summary>
	/// UI button dispatcher: compares the pressed object with each button and changes mode or
	/// toggles an option. Retry restarts play without leaving GameMode_Game, and the in-game help
	/// close button moves play into the Start state.
	/// </summary>
	public void OnMouseDown (GameObject target)
	{
		if(target == m_PlayButton.gameObject)
		{
			StartGameMode(GameMode_Game);
			PlayInterfaceSound();
		}
		else if(target == m_AchievementsButton.gameObject)
		{
			StartGameMode(GameMode_Achievements);
			PlayInterfaceSound();
		}
		else if(target == m_OptionsButton.gameObject)
		{
			StartGameMode(GameMode_Options);
			PlayInterfaceSound();
		}
		else if(target == m_CreditsButton.gameObject)
		{
			StartGameMode(GameMode_Credits);
			PlayInterfaceSound();
		}
		else if(target == m_HowToPlayButton.gameObject)
		{
			StartGameMode(GameMode_HowToPlay);
			PlayInterfaceSound();
		}
		else if(target == m_HighscoresButton.gameObject)
		{
			StartGameMode(GameMode_Highscores);
			PlayInterfaceSound();
		}
		else if(target == m_MoreGamesButton.gameObject)
		{
			Application.OpenURL("https://play.google.com/store/apps/developer?id=Sample+Studio");
			PlayInterfaceSound();
		}
		else if(target == m_ResultScreenRetryButton.gameObject)
		{
	  		RestartGameplay();
	  		m_MainMonitor.Drop();
			PlayInterfaceSound();
		}
		else if(target == m_ResultScreenMenuButton.gameObject || target == m_AchievementsPanelMenuButton.gameObject || target == m_OptionsPanelMenuButton.gameObject || target == m_CreditsPanelMenuButton.gameObject || target == m_HowToPlayPanelMenuButton.gameObject || target == m_HighscoresPanelMenuButton.gameObject)
		{
	  		StartGameMode(GameMode_Menu);
			PlayInterfaceSound();
		}
		else if(target == m_InGameHowToPlayPanelCloseButton.gameObject)
		{
			ShowInGameHowToPlayPanel(false);

			m_iGameplayState = GameplayState_Start;
			m_fGameplayStateTimer = 0.0f;

			PlayInterfaceSound();
		}
		else if(target == m_MenuScreenMusic.gameObject)
		{
			ToggleMusic();
			PlayInterfaceSound();
		}
		else if(target == m_MenuScreenSounds.gameObject)
		{
			ToggleSounds();
			PlayInterfaceSound();
		}

		// Stamped for every target, including ones that match no button; UpdateInput uses it to
		// ignore the same press.
		m_fButtonDownTimeStamp = Time.time;

	}

	public void OnMouseUp (GameObject target)
	{
	}

	public void OnMouseOver (GameObject target)
	{
	}

	public void OnMouseOut (GameObject target)
	{
	}

	/// <summary>
	/// Ends the current mode, remembers it as the previous mode so BeginGameMode can tell where it
	/// came from, then begins the new one; entering the mode already running runs both halves
	/// again.
	/// </summary>
	public void StartGameMode(int iGameMode)
	{
		EndGameMode(m_iGameMode);

		m_iPreviousGameMode = m_iGameMode;

		m_iGameMode = iGameMode;

		BeginGameMode(m_iGameMode);
	}

	/// <summary>
	/// Only leaving gameplay needs teardown here; menu panels are closed by
	/// BeginGameMode(GameMode_Menu) instead.
	/// </summary>
	public void EndGameMode(int iGameMode)
	{
		if(iGameMode == GameMode_Game)
		{
			ClearPumpkins();
			HideResultScreen();
	  		m_HudScreen.SetActive(false);
		}
	}

	public void BeginGameMode(int iGameMode)
	{
		if(iGameMode == GameMode_Menu)
		{
			// Left running if already playing, so the fade started after a result keeps going.
			if(!m_MusicMenu.isPlaying)
			{
				m_MusicMenu.Play();
			}

			m_MusicGame.Stop();
			m_MusicFail.Stop();

			m_GameWorld.SetActive(false);
			m_ResultWorld.SetActive(false);

			m_MenuScreen.SetActive(true);
			m_MenuTitle.SetActive(true);

			// Every sub-panel is closed here, which is how each panel's menu button dismisses it.
			m_AchievementsPanel.SetActive(false);
			m_OptionsPanel.SetActive(false);
			m_CreditsPanel.SetActive(false);
			m_HowToPlayPanel.SetActive(false);
			m_HighscoresPanel.SetActive(false);

	  		// The flash and monitor drop run only on first entry and after a game, not when coming
	  		// back from a panel.
	  		if(m_iPreviousGameMode == Game.GameMode_None || m_iPreviousGameMode == Game.GameMode_Game)
  			{
  				DoFlash(1.0f, 1.0f);
  				PlaySFX(m_DropSound);

	  			m_MenuWorld.SetActive(true);
	  			m_MenuScreenMonitor.PlayAnim("menumonitor_drop", false, -1);
	  			m_MenuScreenMonitorScreen.PlayAnim("menumonitorscreen_Happy", false, -1);
  			}
		}
		else if(iGameMode == GameMode_Achievements)
		{
			ShowAchievements();
		}
		else if(iGameMode == GameMode_Options)
		{
			ShowOptions();
		}
		else if(iGameMode == GameMode_Credits)
		{
			ShowCredits();
		}
		else if(iGameMode == GameMode_HowToPlay)
		{
			ShowHowToPlay();
		}
		else if(iGameMode == GameMode_Highscores)
		{
			ShowHighscores();
		}
		else if(iGameMode == GameMode_Game)
		{
  			// Hides the menu world and parks its monitor on idle before the game world and a fresh
  			// run start.
  			m_MenuWorld.SetActive(false);
  			m_MenuScreenMonitor.PlayAnim("menumonitor_idle", false, -1);
			m_MenuScreen.SetActive(false);
			m_MenuTitle.SetActive(false);

			m_GameWorld.SetActive(true);

	  		RestartGameplay();

	  		m_HudScreen.SetActive(true);

			m_MainMonitor.InstantDrop();
		}
	}

	/// <summary>
	/// Shows the full-screen flash and fades its alpha to 0 over fDuration. The start alpha is the
	/// higher of the requested and current values, so a 0.25 flash started during a fade at 0.8
	/// restarts from 0.8 rather than dimming it. The object stays active at alpha 0 afterwards.
	/// </summary>
	public void DoFlash(float fOpacity, float fDuration)
	{
		m_Flash.SetActive(true);
		m_Flash.renderer.material.color = new Color(m_Flash.renderer.material.color.r, m_Flash.renderer.material.color.g, m_Flash.renderer.material.color.b, Mathf.Max(fOpacity, m_Flash.renderer.material.color.a));
		iTween.FadeTo(m_Flash, iTween.Hash("alpha", 0, "time", fDuration, "easetype", iTween.EaseType.linear));
	}

	public void HideFlash()
	{
		m_Flash.SetActive(false);
	}

	/// <summary>
	/// Runs only once per achievement: it marks it, queues its popup, makes the monitor laugh and
	/// resets the streak; later calls do nothing.
	/// </summary>
	public void CompleteAchievement(int iAchievement)
	{
		if(m_PlayerInfo.m_completedAchievements[iAchievement] == false)
		{
			m_PlayerInfo.m_completedAchievements[iAchievement] = true;

			ShowAchievementPopup(iAchievement);
			m_MainMonitor.Laugh();
			ResetStreakValue();
		}
	}

	public void ToggleMusic()
	{
		SetMusicOn(!m_PlayerInfo.m_bMusic);
	}

	public void ToggleSounds()
	{
		SetSoundsOn(!m_PlayerInfo.m_bSound);
	}

	/// <summary>
	/// The choice is saved before volumes are applied and the menu labels refreshed; SetSoundsOn
	/// follows the same steps.
	/// </summary>
	public void SetMusicOn(bool bOn)
	{
		m_PlayerInfo.m_bMusic = bOn;
		SavePlayerInfo();

		ApplyOptions();
		UpdateOptionsPanel();
	}

	public void SetSoundsOn(bool bOn)
	{
		m_PlayerInfo.m_bSound = bOn;
		SavePlayerInfo();

		ApplyOptions();
		UpdateOptionsPanel();
	}

	/// <summary>
	/// Music sources play at 0.7 or 0; this object's AudioSource, which PlaySFX plays through, is
	/// set to 1 or 0, so all sound effects go silent together.
	/// </summary>
	public void ApplyOptions()
	{
		m_MusicGame.volume = (m_PlayerInfo.m_bMusic ? 0.7f : 0.0f);
		m_MusicMenu.volume = (m_PlayerInfo.m_bMusic ? 0.7f : 0.0f);
		m_MusicFail.volume = (m_PlayerInfo.m_bMusic ? 0.7f : 0.0f);

		audio.volume = (m_PlayerInfo.m_bSound ? 1 : 0);
	}

	public void UpdateOptionsPanel()
	{
		m_MenuScreenMusicValue.text = m_PlayerInfo.m_bMusic ? "[Music: On]" : "[Music: Off]";
		m_MenuScreenSoundsValue.text = m_PlayerInfo.m_bSound ? "[Sounds: On]" : "[Sounds: Off]";
	}

	/// <summary>
	/// A failed save only plays the error sound; the in-memory data stays as it is.
	/// </summary>
	public void SavePlayerInfo()
	{
		bool bResult = m_PlayerInfo.Save();
	  	
	  	if(bResult == false)
	  	{
	  		PlayErrorSound();
	  	}
	}

	public void PlayInterfaceSound()
	{
		PlaySFX(m_InterfaceSound);
	}

	public void PlayErrorSound()
	{
		PlaySFX(m_ErrorSound);
	}

  	public void UpdateHud()
  	{
  		// Lives are shown as a percentage, e.g. 70 lives as "70%".
  		m_LivesLabel.text = m_iLives + "%";
  		m_ScoreLabel.text = m_iScore + "";
  	}

	/// <summary>
	/// Draws until the criteria differs from the previous one, so two rounds in a row never share a
	/// colour; because m_iCriteria starts at Criteria_Orange and survives restarts, the first round
	/// of a session is never orange. The spawn count grows with target speed: at ratio 0.3 the
	/// bounds are 29 and 45, giving 29 + Maths.RandomInt(16), and at full speed they are 50 and 80.
	/// </summary>
	public void StartNewCriteria()
	{
		int iOldCriteria = m_iCriteria;

		do
		{
			m_iCriteria = m_Criterias.GetRandomValue();
		}
		while(m_iCriteria == iOldCriteria);

		PlaySFX(m_AlarmSound);
		m_RedLight.DoLongFlash();

		m_MainMonitor.SetCriteria(m_iCriteria);

		float fRatio = m_fTargetConveyorSpeed / SpeedMax;
		int iMinSpawn = Mathf.RoundToInt(20 + (fRatio * 30));
		int iMaxSpawn = Mathf.RoundToInt(30 + (fRatio * 50));

		m_iCriteriaSpawns = iMinSpawn + Maths.RandomInt(iMaxSpawn - iMinSpawn);
	}

	/// <summary>
	/// Spike and skull mutants only; the bomb mutant counts as a hazard instead.
	/// </summary>
	public bool IsSuperPumpkin(Pumpkin pumpkin)
	{
		return (pumpkin.m_MCClass == "Spikemutant_pumpkin_anime" || pumpkin.m_MCClass == "skullmutant_pumpkin_anime");
	}

	public bool IsHazardPumpkin(Pumpkin pumpkin)
	{
		return (pumpkin.m_MCClass == "Bombmutant_pumpkin_anime");
	}

	public bool IsLifePumpkin(Pumpkin pumpkin)
	{
		return (pumpkin.m_MCClass == "Heal_pumpkin_anime");
	}

  	/// <summary>
  	/// True only for the normal class matching the current criteria, so the answer changes for
  	/// pumpkins already on the belt when a new round starts.
  	/// </summary>
  	public bool IsBadPumpkin(Pumpkin pumpkin)
  	{
  		return ((m_iCriteria == Criteria_Orange && pumpkin.m_MCClass == "Sugarpie_pumpkin_anime") ||
  				(m_iCriteria == Criteria_Green && pumpkin.m_MCClass == "Unripe_pumpkin_anime") ||
  				(m_iCriteria == Criteria_Brown && pumpkin.m_MCClass == "Browned_pumpkin_anime") ||
  				(m_iCriteria == Criteria_Yellow && pumpkin.m_MCClass == "Howden_pumpkin_anime") ||
  				(m_iCriteria == Criteria_Red && pumpkin.m_MCClass == "Cinderella_pumpkin_anime") ||
  				(m_iCriteria == Criteria_White && pumpkin.m_MCClass == "Whiteghost_pumpkin_anime"));
  	}

  	/// <summary>
  	/// Starts the end sequence: it switches to fail music and the Result state, so Update stops
  	/// spawning and runs the timed steps, and it arms the monitor lift and menu music flags. The
  	/// scan finger is forgotten, so its later release cannot stop a new scan.
  	/// </summary>
  	public void StartResultMode()
  	{
		m_MusicGame.Stop();
		m_MusicFail.Play();

		m_iGameplayState = GameplayState_Result;
		m_fGameplayStateTimer = 0.0f;
		m_bPlayMenuMusic = true;
		m_bDoFailLift = true;

		PlaySFX(m_ResultAlarmSound);
		PlaySFX(m_ConveyorStopSound);

		m_MainMonitor.Die();
		m_ScanMonitor.StopScan();
		m_RedLight.DoEndlessFlash();
		DoFlash(0.25f, 0.5f);

  		m_iScanTouchID = -1;
  	}

	/// <summary>
	/// Records a non-zero score in the best list, sorted from highest to lowest, e.g. [50, 40] plus
	/// 45 becomes [50, 45, 40]; one entry is removed per call once there are more than ten. A zero
	/// score is shown but neither recorded nor saved. The best score is the first entry, or 0 when
	/// the list is empty, and an interstitial is requested at the end.
	/// </summary>
	public void ShowResultScreen()
	{
		PlaySFX(m_ShowPanelSound);

		if(m_iScore > 0)
		{
			m_PlayerInfo.m_BestScores.Add(m_iScore);
			m_PlayerInfo.m_BestScores.Sort();
			m_PlayerInfo.m_BestScores.Reverse();

			if(m_PlayerInfo.m_BestScores.Count > 10)
			{
				m_PlayerInfo.m_BestScores.RemoveAt(m_PlayerInfo.m_BestScores.Count - 1);
			}

			SavePlayerInfo();
		}

		m_ResultScreenScore.text = "" + m_iScore;
		int iBestScore = (m_PlayerInfo.m_BestScores.Count > 0) ? m_PlayerInfo.m_BestScores[0] : 0;
		m_ResultScreenBestScore.text = "" + iBestScore;

		m_ResultVideoScreen.SetActive(true);
		m_ResultScoreScreen.SetActive(true);

		// "None" only for an empty list; otherwise the text is rebuilt from empty, one score per
		// line.
		m_ResultScreenBestScores.text = (m_PlayerInfo.m_BestScores.Count == 0) ? "None" : "";

		for(int i=0; i<m_PlayerInfo.m_BestScores.Count; i++)
		{
			m_ResultScreenBestScores.text += m_PlayerInfo.m_BestScores[i] + "\n";
		}

		m_ResultWorld.SetActive(true);
		m_ResultScreenVideo.PlayAnim("ending_anim", false, -1);
		m_HudTopBar.gameObject.SetActive(false);

		DoFlash(0.5f, 0.5f);

		StartAd();
	}

	/// <summary>
	/// Resets a run to its starting values: 100 lives, zero score and counters, and SpeedBase as
	/// the target speed. Until the help has been seen once, whether here or from the menu panel,
	/// the run waits in GameplayState_HowToPlay; otherwise it goes straight to Start. Used both
	/// when entering gameplay and by the retry button.
	/// </summary>
	public void RestartGameplay()
	{
		DoFlash(1.0f, 1.0f);

		HideResultScreen();
  		ClearPumpkins();

  		m_fConveyorSpeed = 0.0f;
  		m_fTargetConveyorSpeed = Game.SpeedBase;
  		m_iLives = 100;
  		m_iScore = 0;
  		m_iSpikes = 0;
  		m_iSkulls = 0;
  		m_iBombs = 0;

  		UpdateHud();

  		if(m_PlayerInfo.m_bSeenHowToPlay == false)
  		{
  			ShowInGameHowToPlayPanel(true);
  			m_PlayerInfo.m_bSeenHowToPlay = true;
  			SavePlayerInfo();

  			m_iGameplayState = GameplayState_HowToPlay;
  		}
  		else
  		{
	  		m_iGameplayState = GameplayState_Start;
	  		m_fGameplayStateTimer = 0.0f;
  		}

		m_fTotalSpawnPos = 0.0f;
		m_iSpawnPos = 0;
		m_iPumpkinGapCount = 0;

  		ResetStreakValue();
  		m_iSpawnSuperCrushes = 0;

		m_MainMonitor.HideCriteria();
		m_ScanMonitor.ResetScan();
  		m_Crusher.ResetCrusher();
  		m_RedLight.ResetFlash();

		m_MusicMenu.Stop();
		m_MusicGame.Play();
		m_MusicFail.Stop();

  		PlaySFX(m_GameStartSound);

  		m_ResultWorld.SetActive(false);
  		m_HudTopBar.gameObject.SetActive(true);
	}

	/// <summary>
	/// Returns every active pumpkin to the pool matching its stack mode and zeroes the active
	/// count; spawn and round counters are left to the caller.
	/// </summary>
	public void ClearPumpkins()
	{
		for(int i=0; i<m_Pumpkins.Count; i++)
		{
			Pumpkin pumpkin = m_Pumpkins[i];
			pumpkin.gameObject.SetActive(false);
			
			if(pumpkin.m_bStackMode)
			{
				m_AllPumpkinsForStacks.Add(pumpkin);
			}
			else
			{
				m_AllPumpkins.Add(pumpkin);
			}
		}

		m_Pumpkins.Clear();
		m_iActivePumpkins = 0;
	}

	public void HideResultScreen()
	{
		// Both result screens are shown and hidden together, so checking one is enough.
		if(m_ResultVideoScreen.activeSelf)
		{
			m_ResultVideoScreen.SetActive(false);
			m_ResultScoreScreen.SetActive(false);
		}
	}

  	public void UpdateSpeedMeter()
  	{
  		m_SpeedMeter.SetSpeedRatio(m_fConveyorSpeed / Game.SpeedMax);
  		m_Engine.SetSpeedRatio(m_fConveyorSpeed / Game.SpeedMax);
  	}

	/// <summary>
	/// Clamped at 0 so the m_iLives == 0 checks are exact; GainLives caps at 100 the same way.
	/// </summary>
	public void TakeLives(int iLives)
	{
  		m_iLives = Mathf.Max(m_iLives - iLives, 0);
  		DoLivesRedFlash();
	}

	public void GainLives(int iLives)
	{
  		m_iLives = Mathf.Min(m_iLives + iLives, 100);
  		DoLivesBlueFlash();
	}

	/// <summary>
	/// Plays on this object's AudioSource, whose volume ApplyOptions sets.
	/// </summary>
	public void PlaySFX(AudioClip clip)
	{
		audio.PlayOneShot(clip);
	}
	
	/// <summary>
	/// Crusher overload is recognised by event name alone, and the other events by their sender.
	/// The menu monitor goes back to idle after its drop and laughs on its MonitorDropped cue; the
	/// monitor screen plays Happy once, then alternates between Transition and Idle each time an
	/// animation ends.
	/// </summary>
	public override void OnEvent (DTEvent evt)
	{
		string szEvent = evt.GetName();
		DTMonoBehaviour sender = evt.GetSender();

		if(szEvent == Crusher.Event_Overloaded)
		{
			OnCrusherOverloaded();
		}
		else if(sender.gameObject == m_MenuScreenMonitor.gameObject)
		{
		    if(szEvent == DTFlashAnimator.Event_AnimEnded)
		    {
				m_MenuScreenMonitor.PlayAnim("menumonitor_idle", false, -1);
		    }
		    else if(szEvent == DTFlashAnimator.Event_AnimEvent)
		    {
		    	DTFlashAnimEvent flashEvent = evt as DTFlashAnimEvent;

		    	if(flashEvent.GetEventType() == "MonitorDropped")
		    	{
					PlaySFX(m_LaughSound);
		    	}
		    }
		}
		else if(sender.gameObject == m_MenuScreenMonitorScreen.gameObject)
		{
		    if(szEvent == DTFlashAnimator.Event_AnimEnded)
		    {
				if(m_MenuScreenMonitorScreen.GetCurrentAnim().m_szName == "menumonitorscreen_Happy")
				{
		  			m_MenuScreenMonitorScreen.PlayAnim("menumonitorscreen_Transition", false, -1);
				}
				else if(m_MenuScreenMonitorScreen.GetCurrentAnim().m_szName == "menumonitorscreen_Transition")
				{
		  			m_MenuScreenMonitorScreen.PlayAnim("menumonitorscreen_Idle", false, -1);
				}
				else if(m_MenuScreenMonitorScreen.GetCurrentAnim().m_szName == "menumonitorscreen_Idle")
				{
		  			m_MenuScreenMonitorScreen.PlayAnim("menumonitorscreen_Transition", false, -1);
				}
		    }
		}
	}

	public void OnCrusherOverloaded()
	{
		m_Machine.Trigger();
		m_RedLight.DoVeryLongFlash();
		m_MainMonitor.Scream();
		m_Pipe.Trigger();
	}

	/// <summary>
	/// The laugh needs the streak to pass 100 strictly: one life crush from 0 reaches exactly 100
	/// and does not trigger it, but two mutant crushes (60) followed by a life crush (160) do, and
	/// the streak then resets to 0.
	/// </summary>
	public void AddStreakValue(int iValue)
	{
		m_fStreakValue += iValue;

		if(m_fStreakValue > StreakValueSuccess)
		{
  			m_MainMonitor.Laugh();

			ResetStreakValue();
		}
	}

	public void ResetStreakValue()
	{
		m_fStreakValue = 0;
	}

	/// <summary>
	/// Tests each of the nine goals against the run counters (score, spikes, skulls, bombs) or the
	/// lifetime total; several can complete in one call, and each is queued for its popup.
	/// </summary>
	public void CheckAchievements()
	{
		if(m_PlayerInfo.m_completedAchievements[Achievement.Score1] == false && m_iScore >= Achievement.Score1Count)
		{
			CompleteAchievement(Achievement.Score1);
		}

		if(m_PlayerInfo.m_completedAchievements[Achievement.Score2] == false && m_iScore >= Achievement.Score2Count)
		{
			CompleteAchievement(Achievement.Score2);
		}

		if(m_PlayerInfo.m_completedAchievements[Achievement.Score3] == false && m_iScore >= Achievement.Score3Count)
		{
			CompleteAchievement(Achievement.Score3);
		}

		if(m_PlayerInfo.m_completedAchievements[Achievement.Spikes] == false && m_iSpikes >= Achievement.SpikesCount)
		{
			CompleteAchievement(Achievement.Spikes);
		}

		if(m_PlayerInfo.m_completedAchievements[Achievement.Skulls] == false && m_iSkulls >= Achievement.SkullsCount)
		{
			CompleteAchievement(Achievement.Skulls);
		}

		if(m_PlayerInfo.m_completedAchievements[Achievement.Bombs] == false && m_iBombs >= Achievement.BombsCount)
		{
			CompleteAchievement(Achievement.Bombs);
		}

		if(m_PlayerInfo.m_completedAchievements[Achievement.Total1] == false && m_PlayerInfo.m_iTotal >= Achievement.Total1Count)
		{
			CompleteAchievement(Achievement.Total1);
		}

		if(m_PlayerInfo.m_completedAchievements[Achievement.Total2] == false && m_PlayerInfo.m_iTotal >= Achievement.Total2Count)
		{
			CompleteAchievement(Achievement.Total2);
		}

		if(m_PlayerInfo.m_completedAchievements[Achievement.Total3] == false && m_PlayerInfo.m_iTotal >= Achievement.Total3Count)
		{
			CompleteAchievement(Achievement.Total3);
		}
	}

	public void ShowAchievements()
	{
		PlaySFX(m_ShowPanelSound);

		m_AchievementsPanel.SetActive(true);

		// Completed medals are fully opaque; the others are dimmed to 0.4.
		m_AchievementsPanelMedal1.alpha = m_PlayerInfo.m_completedAchievements[Achievement.Score1] ? 1.0f : 0.4f;
		m_AchievementsPanelMedal2.alpha = m_PlayerInfo.m_completedAchievements[Achievement.Score2] ? 1.0f : 0.4f;
		m_AchievementsPanelMedal3.alpha = m_PlayerInfo.m_completedAchievements[Achievement.Score3] ? 1.0f : 0.4f;
		m_AchievementsPanelMedal4.alpha = m_PlayerInfo.m_completedAchievements[Achievement.Spikes] ? 1.0f : 0.4f;
		m_AchievementsPanelMedal5.alpha = m_PlayerInfo.m_completedAchievements[Achievement.Skulls] ? 1.0f : 0.4f;
		m_AchievementsPanelMedal6.alpha = m_PlayerInfo.m_completedAchievements[Achievement.Bombs] ? 1.0f : 0.4f;
		m_AchievementsPanelMedal7.alpha = m_PlayerInfo.m_completedAchievements[Achievement.Total1] ? 1.0f : 0.4f;
		m_AchievementsPanelMedal8.alpha = m_PlayerInfo.m_completedAchievements[Achievement.Total2] ? 1.0f : 0.4f;
		m_AchievementsPanelMedal9.alpha = m_PlayerInfo.m_completedAchievements[Achievement.Total3] ? 1.0f : 0.4f;
	}

	public void ShowAchievementPopup(int iAchievement)
	{
		// Only queues the medal; UpdateAchievementPopup shows it once the popup is free.
		m_Achievements.Add(iAchievement);
	}

	/// <summary>
	/// Shows the next queued medal once the previous popup is gone. It slides in from 100 units
	/// past the left limit over 0.5 s, OnAchievementPopUpShown sends it back out after a 3 s delay,
	/// and OnAchievementPopUpGone hides it so the next one can start.
	/// </summary>
	public void UpdateAchievementPopup()
	{
		if(m_Achievements.Count > 0 && m_AchievementPopup.activeSelf == false)
		{
			int iAchievement = m_Achievements[0];
			m_Achievements.RemoveAt(0);

			m_AchievementPopup.SetActive(true);
			m_AchievementPopup.transform.position = new Vector3(-m_fWorldLimit - 100.0f, m_AchievementPopup.transform.position.y, m_AchievementPopup.transform.position.z);

			iTween.MoveTo(m_AchievementPopup, iTween.Hash("x", -m_fWorldLimit, "time", 0.5, "easetype", iTween.EaseType.easeOutQuad, "oncompletetarget", gameObject, "oncomplete", "OnAchievementPopUpShown"));

			m_AchievementPopupMedal1.SetActive(iAchievement == Achievement.Score1);
			m_AchievementPopupMedal2.SetActive(iAchievement == Achievement.Score2);
			m_AchievementPopupMedal3.SetActive(iAchievement == Achievement.Score3);
			m_AchievementPopupMedal4.SetActive(iAchievement == Achievement.Spikes);
			m_AchievementPopupMedal5.SetActive(iAchievement == Achievement.Skulls);
			m_AchievementPopupMedal6.SetActive(iAchievement == Achievement.Bombs);
			m_AchievementPopupMedal7.SetActive(iAchievement == Achievement.Total1);
			m_AchievementPopupMedal8.SetActive(iAchievement == Achievement.Total2);
			m_AchievementPopupMedal9.SetActive(iAchievement == Achievement.Total3);
		}
	}

	public void OnAchievementPopUpShown()
	{
		iTween.MoveTo(m_AchievementPopup, iTween.Hash("x", -m_fWorldLimit - 100.0f, "time", 0.5f, "delay", 3, "easetype", iTween.EaseType.easeInQuad, "oncompletetarget", gameObject, "oncomplete", "OnAchievementPopUpGone"));
	}

	public void OnAchievementPopUpGone()
	{
		m_AchievementPopup.SetActive(false);
	}

	public void ShowOptions()
	{
		PlaySFX(m_ShowPanelSound);
		m_OptionsPanel.SetActive(true);
	}

	public void ShowCredits()
	{
		PlaySFX(m_ShowPanelSound);
		m_CreditsPanel.SetActive(true);
	}

	public void ShowHowToPlay()
	{
		PlaySFX(m_ShowPanelSound);

		// Opening help from the menu also marks it as seen, so the next run skips the in-game
		// panel.
		m_PlayerInfo.m_bSeenHowToPlay = true;
		SavePlayerInfo();

		m_HowToPlayPanel.SetActive(true);
	}

	public void ShowHighscores()
	{
		PlaySFX(m_ShowPanelSound);

		m_HighscoresPanel.SetActive(true);
		
		m_HighscoresPanelBestScores.text = (m_PlayerInfo.m_BestScores.Count == 0) ? "None" : "";

		for(int i=0; i<m_PlayerInfo.m_BestScores.Count; i++)
		{
			m_HighscoresPanelBestScores.text += m_PlayerInfo.m_BestScores[i] + "\n";
		}
	}

	public void ShowInGameHowToPlayPanel(bool bShow)
	{
		if(bShow)
		{
			PlaySFX(m_ShowPanelSound);
		}

		m_InGameHowToPlayPanel.SetActive(bShow);
	}

	/// <summary>
	/// Smaller steps at higher target speeds: below 60 adds 15, below 120 adds 10, below 180 adds
	/// 5, below 240 adds 2, and otherwise 1.
	/// </summary>
	public float GetSpeedIncrement()
	{
		if(m_fTargetConveyorSpeed < (SpeedMax * 0.2f))
		{
			return 15;
		}
		else if(m_fTargetConveyorSpeed < (SpeedMax * 0.4f))
		{
			return 10;
		}
		else if(m_fTargetConveyorSpeed < (SpeedMax * 0.6f))
		{
			return 5;
		}
		else if(m_fTargetConveyorSpeed < (SpeedMax * 0.8f))
		{
			return 2;
		}

		return 1;
	}

	public void DoLivesRedFlash()
	{
		m_fLivesFlashValue = 1.0f;
		m_LivesFlashColor = Color.red;
	}

	public void DoLivesBlueFlash()
	{
		m_fLivesFlashValue = 1.0f;
		m_LivesFlashColor = Color.blue;
	}

	/// <summary>
	/// Fades from the flash colour back to white at 2 per second, so a flash lasts 0.5 s; once the
	/// value is 0, the label colour is left alone.
	/// </summary>
	public void UpdateLivesFlash(float fDeltaTime)
	{
		if(m_fLivesFlashValue > 0)
		{
			m_fLivesFlashValue = Mathf.Max(m_fLivesFlashValue - 2.0f * fDeltaTime, 0.0f);
			m_LivesLabel.color = Color.Lerp(Color.white, m_LivesFlashColor, m_fLivesFlashValue);
		}
	}

	void OnReceivedAdEvent()
	{
		print ("########OnReceivedAdEvent");
		AdjustUI();
	}

	void OnFailedToReceiveAdEvent(string error)
	{
		print("#########OnFailedToReceiveAdEvent: "+error);
	}

	/// <summary>
	/// Subscribes the interstitial handlers, requests an ad and starts a 3 s timeout; EndAd removes
	/// the handlers when the timeout ends, when the request fails, or 1 s after a received ad is
	/// shown.
	/// </summary>
	void StartAd()
	{
		AdMob.interstitialReceivedAdEvent += interstitialReceivedAdEvent;
		AdMob.interstitialFailedToReceiveAdEvent += interstitialFailedToReceiveAdEvent;
		AdMob.requestInterstital(admobAndroidAdID, admobIOSAdID);

		StartCoroutine(StartAdTimeOut());
	}

	IEnumerator StartAdTimeOut()
	{
		yield return new WaitForSeconds(3.0f);

		EndAd();
	}

	void interstitialReceivedAdEvent()
	{
		StartCoroutine(DoInterstitialReceivedAdEvent());
	}

	IEnumerator DoInterstitialReceivedAdEvent()
	{
		AdMob.displayInterstital();

		yield return new WaitForSeconds(1.0f);

		EndAd();
	}

	void interstitialFailedToReceiveAdEvent(string error)
	{
		EndAd();
	}

	void EndAd()
	{
		AdMob.interstitialReceivedAdEvent -= interstitialReceivedAdEvent;
		AdMob.interstitialFailedToReceiveAdEvent -= interstitialFailedToReceiveAdEvent;
	}

	/// <summary>
	/// Moves the HUD top bar and the achievement popup down by the banner's height, converted from
	/// pixels to world units through the UI camera; e.g. on a phone above 200 dpi the banner is
	/// taken as 100 px. Offsets start from the base positions saved in Start, so a repeated ad
	/// event does not push them further.
	/// </summary>
	void AdjustUI()
	{
		bool bRetina = Screen.dpi > 200;

		int iTopBarHeight = IsTablet() ? (bRetina ? 180 : 90) : (bRetina ? 100 : 50);

		float fOffsetY =  Mathf.Abs((m_UICamera.ScreenToWorldPoint(new Vector3(0,0,m_vHudTopBarBasePos.z)) - m_UICamera.ScreenToWorldPoint(new Vector3(0, iTopBarHeight, m_vHudTopBarBasePos.z))).y);
		print("######: " + iTopBarHeight + " " + fOffsetY);

		m_HudTopBar.position = new Vector3(m_vHudTopBarBasePos.x, m_vHudTopBarBasePos.y - fOffsetY, m_vHudTopBarBasePos.z);
		m_AchievementPopup.transform.position = new Vector3(m_vAchievementPopupBasePos.x, m_vAchievementPopupBasePos.y - fOffsetY, m_vAchievementPopupBasePos.z);
	}

	/// <summary>
	/// Works out the screen diagonal in inches from pixels and dpi and treats anything above 5 as a
	/// tablet; e.g. 1536 by 2048 at 264 dpi gives 5.82 by 7.76 inches, a diagonal of about 9.7.
	/// </summary>
	bool IsTablet()
	{
		float fWidth = Screen.width / Screen.dpi;
		float fHeight = Screen.height / Screen.dpi;
		float fSize = Mathf.Sqrt((fWidth * fWidth) + (fHeight * fHeight));

		return (fSize > 5);
	}
}
