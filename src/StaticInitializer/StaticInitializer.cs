namespace StaticInitializer
{
	/// <summary>
	/// Start-up hook called first in static constructors; it sets nothing. Initialize, Run and
	/// kLjw4iIsCLsZtxc4lksN0j are one hook under three names.
	/// </summary>
	internal static class StaticInitializer
	{
		internal static void Initialize()
		{
		}

		internal static void Run()
		{
			Initialize();
		}

		internal static void kLjw4iIsCLsZtxc4lksN0j()
		{
			Initialize();
		}
	}
}
