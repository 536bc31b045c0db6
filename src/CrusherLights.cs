/*
 * Turns on as many of the three lights as the count given: 0 turns all off, and 3 or more turns
 * all on.
 */
using UnityEngine;

public class CrusherLights : DTMonoBehaviour
{
	public GameObject m_Light1;
	public GameObject m_Light2;
	public GameObject m_Light3;
	
	public void SetLight(int iLights)
	{
		m_Light1.SetActive(iLights >= 1);
		m_Light2.SetActive(iLights >= 2);
		m_Light3.SetActive(iLights >= 3);
	}
}
