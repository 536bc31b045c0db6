/*
 * Plays a full-screen intro movie with hidden controls on black, waits one second, then loads the
 * AuthorIntro scene.
 */
using UnityEngine;
using System.Collections;

public class NGIntro : MonoBehaviour
{
	void Start ()
  {
    StartCoroutine(StartIntro());
	}
	
  IEnumerator StartIntro ()
  {
    Handheld.PlayFullScreenMovie("NGIntro.mp4", Color.black, FullScreenMovieControlMode.Hidden);
      yield return new WaitForSeconds(1);
    
    Application.LoadLevel("AuthorIntro");
  }
}
