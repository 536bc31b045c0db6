/*
 * Draws values without replacement. GetRandomValue picks a random index in the hat list and
 * removes it, so each added value comes out once per round. When the hat is empty, it refills from
 * m_Values if auto-refill is on and values exist, and otherwise returns default(T). Create runs
 * Init, which allocates both lists.
 */
using UnityEngine;

public class RandomHat<T>
{
	public bool m_bAutoRefills;
	public System.Collections.Generic.List<T> m_Values;
	
	public System.Collections.Generic.List<T> m_HatValues;
	
	public static RandomHat<T> Create()
	{
		RandomHat<T> randomHat = new RandomHat<T>();
		randomHat.Init();
		return randomHat;
	}
	
	void Init()
	{
		// By default RandomHat autorefills
		m_bAutoRefills = true;
		
		m_Values = new System.Collections.Generic.List<T>();
		m_HatValues = new System.Collections.Generic.List<T>();
	}
	
	public void AddValue(T newValue)
	{
		m_Values.Add(newValue);
	}
	
	public void Reset()
	{
		m_HatValues.Clear();
		for (int i = 0; i < m_Values.Count; i++)
		{
			m_HatValues.Add (m_Values[i]);
		}
	}
	
	public T GetRandomValue()
	{
		if (m_HatValues.Count == 0)
		{
			if (m_bAutoRefills && m_Values.Count > 0)
			{
				for (int i = 0; i < m_Values.Count; i++)
				{
					m_HatValues.Add (m_Values[i]);
				}
			}
			else
			{
				return default(T);
			}
		}
		
		// The integer overload excludes the upper bound, so iRand always ranges from 0 to Count-1.
		int iRand = UnityEngine.Random.Range (0, m_HatValues.Count);
		T randomValue = m_HatValues[iRand];
		m_HatValues.RemoveAt(iRand);
		
		return randomValue;
	}
	
	public bool IsEmpty()
	{
		return (m_HatValues.Count == 0);
	}
	
	public int GetTotalNbValues ()
	{
		return m_Values.Count;
	}
}
