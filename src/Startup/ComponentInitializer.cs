namespace Startup
{
	/// <summary>
	/// Start-up hook called first in instance constructors; the fields its callers assign after it
	/// override anything it could set, so it sets nothing. Initialize and ocx0f6Bz2SpB3 are one hook.
	/// </summary>
	internal static class ComponentInitializer
	{
		internal static void Initialize()
		{
		}

		internal static void ocx0f6Bz2SpB3()
		{
			Initialize();
		}
	}
}
