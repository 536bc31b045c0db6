/*
 * Wraps a list that keeps values in the order they were added and reports how many it holds.
 */
using UnityEngine;

class SequentialArray<T> : ScriptableObject
{
	System.Collections.Generic.List<T> m_Values;
	
	SequentialArray()
	{
		m_Values = new System.Collections.Generic.List<T>();
	}
	
	void AddValue(T newValue)
	{
		m_Values.Add(newValue);
	}
	
	int GetNbValues()
	{
		return m_Values.Count;
	}
}
