/*
 * Stores vectors, arrays and lists of ints, floats, bools and strings as single strings in
 * PlayerPrefsObscured, and passes scalar gets and sets straight through. Number and bool
 * collections are joined with '|' and split again on read. String arrays use a separator chosen by
 * the caller, '\n' by default. Setters return false when writing throws, and the '|' setters
 * delete the key when given an empty collection. Readers return an empty collection, or one filled
 * with defaults, when the key is absent.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using CodeStage.AntiCheat;

class PlayerPrefsX
{
	#region Public methods
    public static bool SetVector3(string key, Vector3 vector)
    {
		return SetFloatArray(key, new float[] { vector.x, vector.y, vector.z });
    }

	public static Vector3 GetVector3(string key)
    {
        float[] tVector = PlayerPrefsX.GetFloatArray(key);
		// A missing key yields an empty array, so this returns Vector3.zero. Any elements beyond
		// the first three are ignored.
		if(tVector.Length < 3)
			return Vector3.zero;
		
        return new Vector3(tVector[0], tVector[1], tVector[2]);
    }
	
	public static bool SetIntArray(string key, int[] intArray) 
	{ 
	  try 
	  { 
	    // Storing an empty string instead would read back as one empty element, which
	    // Convert.ToInt32 rejects.
	    if (intArray.Length > 0) 
	    { 
	      StringBuilder sb = new StringBuilder(); 
	      int i;
		  // The loop stops one short so the last value is appended without a trailing '|'. For
		  // example, {1,2,3} becomes "1|2|3".
		  for (i = 0; i < intArray.Length - 1; i++)
	      {
		        sb.Append(intArray[i]).Append("|"); 
		  }
		  sb.Append(intArray[i]); 
	      PlayerPrefsObscured.SetString(key, sb.ToString()); 
	    } 
	    else 
	    { 
	      PlayerPrefsObscured.DeleteKey(key); 
	    } 
	  } 
	  catch 
	  { 
	    return false; 
	  } 
 
	  return true; 
	} 
 
	public static int[] GetIntArray(string key) 
	{ 
	  if (PlayerPrefsObscured.HasKey(key)) 
	  { 
	    string[] values = PlayerPrefsObscured.GetString(key, string.Empty).Split('|'); 
		int[] result = new int[values.Length];
		for (int i = 0; i < values.Length; i++)
		{ 
			// Throws on any element that is not an integer; this reader does not catch it.
			result[i] = System.Convert.ToInt32(values[i]); 
		}
		return result;
	  } 
	 
	  return new int[0]; 
	} 

	/// <summary>
	/// The default array is built only when the key is absent. An existing key is read as stored,
	/// whatever its length.
	/// </summary>
	public static int[] GetIntArray(string key, int defaultValue, int defaultSize) 
	{ 
	  if (PlayerPrefsObscured.HasKey(key)) 
	  { 
	    return GetIntArray(key); 
	  } 
	 
	  int[] newValues = new int[defaultSize]; 
	 
	  for (int i = 0; i < defaultSize; i++) 
	  { 
	    newValues[i] = defaultValue; 
	  } 
	 
	  return newValues; 
	}
	
	
	public static bool SetFloatArray(string key, float[] floatArray) 
	{ 
	  try 
	  { 
	    if (floatArray.Length > 0) 
	    { 
	      StringBuilder sb = new StringBuilder(); 
	      int i;
		  for (i = 0; i < floatArray.Length - 1; i++)
	      {
		        // Floats are written with the current culture's formatting, which Convert.ToSingle
		        // in GetFloatArray also uses when parsing.
		        sb.Append(floatArray[i]).Append("|"); 
		  }
		  sb.Append(floatArray[i]); 
	      PlayerPrefsObscured.SetString(key, sb.ToString()); 
	    } 
	    else 
	    { 
	      PlayerPrefsObscured.DeleteKey(key); 
	    } 
	  } 
	  catch 
	  { 
	    return false; 
	  } 
 
	  return true; 
	} 
 
	public static float[] GetFloatArray(string key) 
	{ 
	  if (PlayerPrefsObscured.HasKey(key)) 
	  { 
	    string[] values = PlayerPrefsObscured.GetString(key, string.Empty).Split('|'); 
		float[] result = new float[values.Length];
		for (int i = 0; i < values.Length; i++)
		{ 
			result[i] = System.Convert.ToSingle(values[i]); 
		}
		return result;
	  } 
	 
	  return new float[0]; 
	} 

	public static float[] GetFloatArray(string key, float defaultValue, int defaultSize) 
	{ 
	  if (PlayerPrefsObscured.HasKey(key)) 
	  { 
	    return GetFloatArray(key); 
	  } 
	 
	  float[] newValues = new float[defaultSize]; 
	 
	  for (int i = 0; i < defaultSize; i++) 
	  { 
	    newValues[i] = defaultValue; 
	  } 
	 
	  return newValues; 
	}

	public static bool SetStringArray(string key, string[] stringArray, char separator) 
	{ 
	  try 
	  { 
	    // Unlike the '|' setters, an empty array is stored as an empty string rather than deleted,
	    // and it reads back as one empty element.
	    PlayerPrefsObscured.SetString(key, string.Join(separator.ToString(), stringArray)); 
	  } 
	  catch 
	  { 
	    return false; 
	  } 
 
	  return true; 
	}
	
	public static bool SetStringArray(string key, string[] stringArray) 
	{ 
	  // Uses '\n', the same separator as the GetStringArray overloads that take no separator.
	  if (!SetStringArray(key, stringArray, '\n')) 
	  { 
	    return false; 
	  } 
 
	  return true; 
	} 
 
	public static string[] GetStringArray(string key, char separator) 
	{ 
	  if (PlayerPrefsObscured.HasKey(key)) 
	  { 
	    return PlayerPrefsObscured.GetString(key, string.Empty).Split(separator); 
	  } 
	 
	  return new string[0]; 
	} 

	public static string[] GetStringArray(string key) 
	{ 
	  if (PlayerPrefsObscured.HasKey(key)) 
	  { 
	    return PlayerPrefsObscured.GetString(key, string.Empty).Split('\n'); 
	  } 
	 
	  return new string[0]; 
	} 

	/// <summary>
	/// Same as GetStringArray(key, separator), except that an absent key yields defaultSize copies
	/// of defaultValue.
	/// </summary>
	public static string[] GetStringArray(string key, char separator, string defaultValue, int defaultSize) 
	{ 
	 
	  if (PlayerPrefsObscured.HasKey(key)) 
	  { 
	    return PlayerPrefsObscured.GetString(key, string.Empty).Split(separator); 
	  } 
	 
	  string[] newValues = new string[defaultSize]; 
	 
	  for (int i = 0; i < defaultSize; i++) 
	  { 
	    newValues[i] = defaultValue; 
	  } 
	 
	  return newValues; 
	}
	
	public static string[] GetStringArray(string key, string defaultValue, int defaultSize) 
	{ 
	  return GetStringArray(key, '\n', defaultValue, defaultSize); 
	} 
	
	
	/// <summary>
	/// Uses the same format as SetIntArray, so GetIntArray and GetInts can read each other's keys.
	/// </summary>
	public static bool SetInts(string key, List<int> array) 
	{ 
	  try 
	  { 
	    if (array.Count > 0) 
	    { 
	      StringBuilder sb = new StringBuilder(); 
	      int i;
		  for (i = 0; i < array.Count - 1; i++)
	      {
		        sb.Append(array[i]).Append("|"); 
		  }
		  sb.Append(array[i]); 
	      PlayerPrefsObscured.SetString(key, sb.ToString()); 
	    } 
	    else 
	    { 
	      PlayerPrefsObscured.DeleteKey(key); 
	    } 
	  } 
	  catch 
	  { 
	    return false; 
	  } 
 
	  return true; 
	} 
 
	public static List<int> GetInts(string key) 
	{ 
	  if (PlayerPrefsObscured.HasKey(key)) 
	  { 
	    string[] values = PlayerPrefsObscured.GetString(key, string.Empty).Split('|'); 
		List<int> result = new List<int>();
		for (int i = 0; i < values.Length; i++)
		{ 
			result.Add(System.Convert.ToInt32(values[i]));
		}
		return result;
	  } 
	 
	  return new List<int>(); 
	} 

	public static bool SetFloats(string key, List<float> array) 
	{ 
	  try 
	  { 
	    if (array.Count > 0) 
	    { 
	      StringBuilder sb = new StringBuilder(); 
	      int i;
		  for (i = 0; i < array.Count - 1; i++)
	      {
		        sb.Append(array[i]).Append("|"); 
		  }
		  sb.Append(array[i]); 
	      PlayerPrefsObscured.SetString(key, sb.ToString()); 
	    } 
	    else 
	    { 
	      PlayerPrefsObscured.DeleteKey(key); 
	    } 
	  } 
	  catch 
	  { 
	    return false; 
	  } 
 
	  return true; 
	} 
 
	public static List<float> GetFloats(string key) 
	{ 
	  if (PlayerPrefsObscured.HasKey(key)) 
	  { 
	    string[] values = PlayerPrefsObscured.GetString(key, string.Empty).Split('|'); 
		List<float> result = new List<float>();
		for (int i = 0; i < values.Length; i++)
		{ 
			result.Add(System.Convert.ToSingle(values[i]));
		}
		return result;
	  } 
	 
	  return new List<float>(); 
	} 
	
	public static bool SetBools(string key, List<bool> array) 
	{ 
	  try 
	  { 
	    if (array.Count > 0) 
	    { 
	      string stringValue = string.Empty; 
	      int i;
		  for (i = 0; i < array.Count - 1; i++)
	      {
		        // Each bool is written as 1 or 0, so {true,false} becomes "1|0".
		        stringValue += array[i] ? 1 + "|" : 0 + "|"; 
		  }
		  stringValue += array[i] ? 1 : 0;
	      PlayerPrefsObscured.SetString(key, stringValue); 
	    } 
	    else 
	    { 
	      PlayerPrefsObscured.DeleteKey(key); 
	    } 
	  } 
	  catch 
	  { 
	    return false; 
	  } 
 
	  return true; 
	} 
 
	public static List<bool> GetBools(string key) 
	{ 
	  if (PlayerPrefsObscured.HasKey(key)) 
	  { 
	    string[] values = PlayerPrefsObscured.GetString(key, string.Empty).Split('|'); 
		List<bool> result = new List<bool>();
		for (int i = 0; i < values.Length; i++)
		{ 
			// Only an exact 1 reads back as true. Any other integer is false, and text that is not
			// a number throws.
			result.Add(System.Convert.ToInt32(values[i]) == 1);
		}
		return result;
	  } 
	 
	  return new List<bool>(); 
	} 

	public static bool SetStrings(string key, List<string> array) 
	{ 
	  try 
	  { 
	    if (array.Count > 0) 
	    { 
	      StringBuilder sb = new StringBuilder(); 
	      int i;
		  for (i = 0; i < array.Count - 1; i++)
	      {
		        // Elements must not contain '|', because GetStrings splits on it and such an
		        // element would come back as several.
		        sb.Append(array[i]).Append("|"); 
		  }
		  sb.Append(array[i]); 
	      PlayerPrefsObscured.SetString(key, sb.ToString()); 
	    } 
	    else 
	    { 
	      PlayerPrefsObscured.DeleteKey(key); 
	    } 
	  } 
	  catch 
	  { 
	    return false; 
	  } 
 
	  return true; 
	} 
 
	public static List<string> GetStrings(string key) 
	{ 
	  if (PlayerPrefsObscured.HasKey(key)) 
	  { 
	    string[] values = PlayerPrefsObscured.GetString(key, string.Empty).Split('|'); 
		List<string> result = new List<string>();
		for (int i = 0; i < values.Length; i++)
		{ 
			result.Add(values[i]);
		}
		return result;
	  } 
	 
	  return new List<string>(); 
	} 
	
	public static void Setbool (string key, bool bValue)
	{
		// Stored as int 1 or 0. Getbool treats only 1 as true and a missing key as false.
		PlayerPrefsObscured.SetInt(key, (bValue ? 1 : 0));
	}
	
	public static bool Getbool(string key)
	{
		return (PlayerPrefsObscured.GetInt(key, 0)==1);
	}
	
    public static void SetInt(string key, int iValue)
    {
        PlayerPrefsObscured.SetInt(key, iValue);
    }

    public static int GetInt(string key)
    {
        // A missing key reads as 0.
        return PlayerPrefsX.GetInt(key, 0);
    }

    public static int GetInt(string key, int defaultValue)
    {
        return PlayerPrefsObscured.GetInt(key, defaultValue);
    }

    public static void SetFloat(string key, float fValue)
    {
        PlayerPrefsObscured.SetFloat(key, fValue);
    }

    public static float GetFloat(string key)
    {
        return PlayerPrefsX.GetFloat(key, 0.0f);
    }

    public static float GetFloat(string key, float defaultValue)
    {
        return PlayerPrefsObscured.GetFloat(key, defaultValue);
    }

    public static void SetString(string key, string szValue)
    {
        PlayerPrefsObscured.SetString(key, szValue);
    }

    public static string GetString(string key)
    {
        // A missing key reads as an empty string.
        return PlayerPrefsObscured.GetString(key, string.Empty);
    }

    public static string GetString(string key, string defaultValue)
    {
        return PlayerPrefsObscured.GetString(key, defaultValue);
    }

    /// <summary>
    /// True if the key exist in the preferences.
    /// </summary>
    public static bool HasKey(string key)
    {
        return PlayerPrefsObscured.HasKey(key);
    }

    /// <summary>
    /// Delete a specific key from the preferences.
    /// </summary>
    public static void DeleteKey(string key)
    {
        PlayerPrefsObscured.DeleteKey(key);
    }

    /// <summary>
    /// Delete ALL the keys in the preferences.
    /// Careful, use with caution.
    /// </summary>
    public static void DeleteAll()
    {
        PlayerPrefsObscured.DeleteAll();
    }
	#endregion
}
