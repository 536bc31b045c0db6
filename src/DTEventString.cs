/*
 * An event that carries one string value alongside the name set by the base Init.
 */
using UnityEngine;


public class DTEventString : DTEvent
{
    private string m_szValue;

    public void Init(string szName, string szValue)
    {
       Init(szName); 
	   m_szValue = szValue;
    }

    public string GetValue()
    {
        return m_szValue;
    }
}
