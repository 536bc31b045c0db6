/*
 * Keeps the player's music and sound settings, best scores, total and achievements in one lazily
 * created ScriptableObject and writes them to PlayerPrefs storage. GetInstance builds it on first
 * use, and Init fills in defaults, writing them out only when no save exists yet. Stored values
 * replace the defaults only when Load runs.
 */
using UnityEngine;
using System.Collections.Generic;
using CodeStage.AntiCheat;

public class PlayerInfo : ScriptableObject
{
  static PlayerInfo m_Instance;

  public List<bool> m_completedAchievements;

  public bool m_bMusic;
  public bool m_bSound;

  public List<int> m_BestScores;

  public int m_iTotal;

  public bool m_bSeenHowToPlay;

  /// <summary>
  /// Marker key for an existing save; renaming it makes Init see no save and write defaults over
  /// every stored key.
  /// </summary>
  static string SaveDataName = "PumpkinCrusher00009";

  public void Init ()
  {
    Reset();

    if (!PlayerPrefsObscured.HasKey(SaveDataName))
      Save();
  }

  public static PlayerInfo GetInstance ()
  {
    // Unity's object test, so a destroyed instance is also rebuilt.
    if (!m_Instance)
    {
      m_Instance = ScriptableObject.CreateInstance<PlayerInfo>();
      m_Instance.Init();
    }

    return m_Instance;
  }

  public void Reset ()
  {
    m_BestScores = new List<int>();

    // One entry per achievement, all false.
    m_completedAchievements = new List<bool>(new bool[Achievement.Max]);

    m_bMusic = true;
    m_bSound = true;

    m_iTotal = 0;

    m_bSeenHowToPlay = false;
  }

  public bool Save ()
  {
    PlayerPrefsObscured.SetInt(SaveDataName, 1);

    PlayerPrefsX.SetBools("m_completedAchievements", m_completedAchievements);

    PlayerPrefsX.SetInts("m_BestScores", m_BestScores);

    PlayerPrefsObscured.SetInt("m_bMusic", (m_bMusic) ? 1 : 0);
    PlayerPrefsObscured.SetInt("m_bSound", (m_bSound) ? 1 : 0);
    
    PlayerPrefsObscured.SetInt("m_iTotal", m_iTotal);

    PlayerPrefsObscured.SetInt("m_bSeenHowToPlay", (m_bSeenHowToPlay) ? 1 : 0);

    PlayerPrefsObscured.Save();

    return true;
  }

  public void Load ()
  {
    m_completedAchievements = PlayerPrefsX.GetBools("m_completedAchievements");

    m_BestScores = PlayerPrefsX.GetInts("m_BestScores");

    // Missing keys read as 0, so a fresh store loads music and sound as off.
    m_bMusic = PlayerPrefsObscured.GetInt("m_bMusic", 0) == 1 ? true : false;
    m_bSound = PlayerPrefsObscured.GetInt("m_bSound", 0) == 1 ? true : false;

    m_iTotal = PlayerPrefsObscured.GetInt("m_iTotal", 0);

    m_bSeenHowToPlay = PlayerPrefsObscured.GetInt("m_bSeenHowToPlay", 0) == 1 ? true : false;
  }
}
