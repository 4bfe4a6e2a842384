// The string resource that these ids index was not part of the source, and its text is not
// restored: every lookup answers null. GetString and Sg2rAh8hw6 are one lookup under two names.
namespace ResourceStrings
{
	internal static class StringTable
	{
		internal static object GetString(int id)
		{
			return null;
		}

		internal static object Sg2rAh8hw6(int id)
		{
			return GetString(id);
		}
	}
}
