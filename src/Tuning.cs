/// <summary>
/// Exposes twenty-four numbered integer fields and two booleans, FlagOff starting false and FlagOn
/// true, as public static fields. None of them is readonly, so any code can change them at run
/// time.
/// </summary>
public sealed class Tuning
{
	public Tuning() {
	}
	public static int Value01 = 21;
	public static int Value02 = 8;
	public static bool FlagOff = false;
	public static bool FlagOn = true;
	public static int Value03 = 66;
	public static int Value04 = 21;
	public static int Value05 = 10;
	public static int Value06 = 9;
	public static int Value07 = 23;
	public static int Value08 = 15;
	public static int Value09 = 20;
	public static int Value10 = 31;
	public static int Value11 = 87;
	public static int Value12 = 39;
	public static int Value13 = 49;
	public static int Value14 = 93;
	public static int Value15 = 67;
	public static int Value16 = 90;
	public static int Value17 = 97;
	public static int Value18 = 66;
	public static int Value19 = 38;
	public static int Value20 = 33;
	public static int Value21 = 55;
	public static int Value22 = 54;
	public static int Value23 = 55;
	public static int Value24 = 100;
}
