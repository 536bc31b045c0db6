/*
 * Starts loading the Main scene in the background and shows its progress on a bar each frame.
 */
using UnityEngine;

public class GamePreloader : MonoBehaviour
{
  public UIProgressBar m_ProgressBar;

  AsyncOperation m_LoadOp;

	void Start ()
  {
    m_LoadOp = Application.LoadLevelAsync("Main");
    m_ProgressBar.value = 0.0f;
  }
	
	void Update ()
  {
    m_ProgressBar.value = m_LoadOp.progress;
  }
}
