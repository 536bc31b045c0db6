/*
 * Adds a type string to the base event: Init sets both the name and the type.
 */
using UnityEngine;

public class DTFlashAnimEvent : DTEvent
{
	private string m_szEventType;

	public DTFlashAnimEvent()
	{
	}

	public void Init(string szName, string szEventType)
	{
		Init(szName);
		m_szEventType = szEventType;
	}

	public string GetEventType()
	{
		return m_szEventType;
	}
}
