/*
 * Runs a scanner whose charge, from 0 to 1, drains while scanning and refills while idle. The
 * charge is shown by seeking a frozen charge animation to the matching point each frame. StartScan
 * and StopScan switch the scan state, sound, animation and scan spot alpha, and an empty charge
 * stops the scan by itself. ShowPass, ShowFail and ShowWarning each show one result display,
 * hidden again after 0.3 s. SetScanSpot must be called first, because start, stop and reset all
 * change the spot's colour.
 */
using UnityEngine;

public class ScanMonitor : DTMonoBehaviour
{
  /// <summary>
  /// Rates per second: a full charge drains in about 3.33 s of scanning and refills from empty in
  /// 2.5 s.
  /// </summary>
  static float ChargeDecrease = 0.3f;
  static float ChargeIncrease = 0.4f;

  bool m_bScanning;

  float m_fCharge;

  public AudioSource m_ScanSound;
  public AudioClip m_ScanFailSound;
  public AudioClip m_ScanPassSound;
  public AudioClip m_ScanWarningSound;

  public GameObject m_FailDisplay;
  public GameObject m_PassDisplay;
  public GameObject m_WarningDisplay;

  public DTFlashAnimator m_Charger;

  float m_fResultTimer;

  tk2dSprite m_ScanSpot;

  DTFlashAnimator m_Animator;
  string m_szAnim;
  float m_fChargeAnimDuration;

  void Awake ()
  {
    m_Animator = GetComponent<DTFlashAnimator>();
  }

  void Start ()
  {
    // Update scales the charge by this, so a charge of 0.5 seeks halfway through ScanChargeFull.
    m_fChargeAnimDuration = (m_Charger.GetAnim("ScanChargeFull").m_fDuration / 30);
  }

  void Update ()
  {
    float fdeltaTime = Time.deltaTime;

    if (m_bScanning)
    {
      if (m_fCharge > 0)
      {
        m_fCharge = Mathf.Max(m_fCharge - ChargeDecrease*fdeltaTime, 0);
      }
      // Max clamps the charge at exactly 0, so an empty charge always ends the scan by itself,
      // even one that was empty when the scan started.
      if (m_fCharge == 0)
        StopScan();
    }
    else
    {
      m_fCharge = Mathf.Min(m_fCharge + ChargeIncrease*fdeltaTime, 1);
    }

    m_Charger.PlayAnim("ScanChargeFull", false, m_fCharge*m_fChargeAnimDuration);
    // Speed 0 holds the seeked frame, so the animation acts as a gauge instead of playing on.
    m_Charger.m_fAnimSpeed = 0;

    if (m_FailDisplay.activeSelf || m_PassDisplay.activeSelf || m_WarningDisplay.activeSelf)
    {
      m_fResultTimer += fdeltaTime;
      if (m_fResultTimer >= 0.3)
      {
        HideResults();
      }
    }
  }

  public void HideResults ()
  {
    m_FailDisplay.SetActive(false);
    m_PassDisplay.SetActive(false);
    m_WarningDisplay.SetActive(false);
  }

  public void StartScan ()
  {
    m_bScanning = true;
    PlayAnim("scanner_scan");

    m_ScanSound.volume = (PlayerInfo.GetInstance().m_bSound) ? 1 : 0;
    m_ScanSound.Play();

    m_ScanSpot.color = new Color(m_ScanSpot.color.r, m_ScanSpot.color.g, m_ScanSpot.color.b, 1);
  }

  public void StopScan ()
  {
    m_bScanning = false;
    m_ScanSound.Stop();
    PlayAnim("scanner_idle");

    m_ScanSpot.color = new Color(m_ScanSpot.color.r, m_ScanSpot.color.g, m_ScanSpot.color.b, 0.5f);
  }

  public bool IsScanning ()
  {
    return m_bScanning;
  }

  public void ShowPass ()
  {
    HideResults();
    Game.Instance.PlaySFX(m_ScanPassSound);

    m_PassDisplay.SetActive(true);
    m_fResultTimer = 0;
  }

  public void ShowFail ()
  {
    HideResults();
    Game.Instance.PlaySFX(m_ScanFailSound);

    m_FailDisplay.SetActive(true);
    m_fResultTimer = 0;
  }

  public void ShowWarning ()
  {
    HideResults();
    Game.Instance.PlaySFX(m_ScanWarningSound);

    m_WarningDisplay.SetActive(true);
    m_fResultTimer = 0;
  }

  public void ResetScan ()
  {
    m_bScanning = false;
    HideResults();
    m_ScanSound.Stop();
    PlayAnim("scanner_idle");

    m_ScanSpot.color = new Color(m_ScanSpot.color.r, m_ScanSpot.color.g, m_ScanSpot.color.b, 0.5f);
    // Reset leaves the scanner with a full charge, unlike the zero default before the first reset.
    m_fCharge = 1;
  }

  public void SetScanSpot (tk2dSprite scanSpot)
  {
    m_ScanSpot = scanSpot;
  }

  void PlayAnim (string szAnim)
  {
    m_szAnim = szAnim;
    m_Animator.PlayAnim(szAnim);
  }
}
