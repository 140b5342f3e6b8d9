// Screen indices as ScreensManager counts them: SCREEN_N is screen index N.
public static class ScreenConstants
{
	public const int SCREEN_12 = 12;
	public const int SCREEN_16 = 16;
	public const int SCREEN_17 = 17;
	public const int SCREEN_18 = 18;
	public const int SCREEN_19 = 19;
	public const int SCREEN_20 = 20;
	public const int SCREEN_21 = 21;
}
