/*
 * Static float and angle helpers. DeltaInterpolateTo moves a value toward a target by the
 * remaining gap scaled by speed and elapsed time, and snaps to the target when close. The angle
 * helpers turn a unit direction into a 0–360 degree angle or give a signed shortest difference
 * between two angles.
 */
using UnityEngine;

class Maths
{
	public static float DeltaInterpolateTo (float fActualValue, float fTargetValue, float fDeltaTime, float fInterpSpeed)
	{
		if (fDeltaTime == 0.0f)
		{
			return fActualValue;
		}
		
		// Check if Equal, no interpolation is needed
		if (Mathf.Abs (fTargetValue - fActualValue) < 0.0001)
		{
			return fTargetValue;
		}
		
		float fTargetDelta = fTargetValue - fActualValue;
		float fSpeedFactor = fInterpSpeed * fTargetDelta;		    
		float fDist = fSpeedFactor * fDeltaTime;
		
		// If step is bigger than dist, clamp it.
		if (fDist*fDist > fTargetDelta*fTargetDelta) fDist = fTargetDelta;
		
		if (Mathf.Abs (fDist) > 0.0001)
		{
			return fActualValue + fDist;
		}
		
		return fTargetValue;
	}
	
	public static bool Approximately (float a, float b)
	{
		return Mathf.Abs (a - b) < 0.1f;
	}
	
	public static float GetAngleZFromDir(Vector3 vDir)
	{
		float fAngle;
		// Acos of x only covers 0–180, so a negative y mirrors the result and direction (0,-1,0)
		// gives 270. vDir.x must lie within -1..1 for Acos.
		fAngle = Mathf.Acos(vDir.x) * Mathf.Rad2Deg;
        if (vDir.y < 0)
        fAngle = 360 - fAngle;
       	return fAngle; 	
	}
	
	public static float GetAngleYFromDir(Vector3 vDir)
	{
		float fAngle;
		fAngle = Mathf.Acos(vDir.x) * Mathf.Rad2Deg;
		if (vDir.z < 0)
		fAngle = 360 - fAngle;
		return fAngle;
	}
	
	public static float GetShortestAngleBetween (float fAngleA, float fAngleB) 
	{    
	    fAngleA %= 360;
	    fAngleB %= 360;
	 
	    // Shifts A by whole turns until it is within 180 of B. Example: A 350 and B 10 turn A into
	    // -10, which returns 20.
	    while (fAngleA - fAngleB < -180) 
	    { 
	        fAngleA += 360; 
	    }
	    while (fAngleA - fAngleB > 180) 
	    {
	        fAngleA -= 360;
	    }
	 
	    return fAngleB - fAngleA; 
	}
	
	/// <summary>
	/// Random value in the Integer range.
	/// </summary>
	public static int RandomInt (int iRange)
	{
		// Returns 0 to iRange - 1.
		return Mathf.Min (Mathf.FloorToInt (Random.value * iRange), iRange - 1);
	}
	
	public static float Round(float fNumber, float fRoundPrecision)
	{
		float fRoundTest = 1.0f / fRoundPrecision;
		// Example: 3.14159 with precision 0.01 gives 314.159, which rounds to 314 and divides back
		// to 3.14.
		return (Mathf.RoundToInt(fNumber *fRoundTest)/ fRoundTest);   
	}
}
