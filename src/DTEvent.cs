/*
 * An event with a name and the component that sent it. The name and the sender are set by separate
 * calls.
 */
using UnityEngine;

public class DTEvent
{
	private string m_szName;
	private DTMonoBehaviour m_Sender;

	public void Init(string szName)
	{
		m_szName = szName;
	}

	public string GetName()
	{
		return m_szName;
	}
	public void SetSender(DTMonoBehaviour sender)
	{
	    m_Sender = sender;
	}
	public DTMonoBehaviour GetSender()
	{
	    return m_Sender;
	}
}
