public class Achievement
{
	/// <summary>
	/// Ids 0 to 8 name the achievements, Score1 being 0 by default; Max (9) is their count.
	/// </summary>
	public static int Score1;
	public static int Score2 = 1;
	public static int Score3 = 2;
	public static int Spikes = 3;
	public static int Skulls = 4;
	public static int Bombs = 5;
	public static int Total1 = 6;
	public static int Total2 = 7;
	public static int Total3 = 8;
	public static int Max = 9;
	
	/// <summary>
	/// Thresholds for the achievement of the same name.
	/// </summary>
	public static int Score1Count = 30;
	public static int Score2Count = 100;
	public static int Score3Count = 300;
	public static int SpikesCount = 25;
	public static int SkullsCount = 25;
	public static int BombsCount = 25;
	public static int Total1Count = 100;
	public static int Total2Count = 500;
	public static int Total3Count = 1500;

	public static void Init()
	{
	}
}
