using System;

namespace RuntimeTypeResolver
{
	/// <summary>
	/// Resolves the type tokens of the original build. Those metadata tokens name other types in this
	/// module, so the ones in use are mapped to the types they stood for.
	/// </summary>
	internal static class TypeHandleResolver
	{
		internal static RuntimeTypeHandle dck0f6RHwcK0Y(int token)
		{
			switch (token)
			{
				case 33554440: return typeof(DorreVan.Backup).TypeHandle;
				case 33554453: return typeof(DorreVan.Upld12).TypeHandle;
				case 16777219: return typeof(string).TypeHandle;
				case 16777340: return typeof(DateTime).TypeHandle;
				case 16777341: return typeof(long).TypeHandle;
				default: throw new ArgumentOutOfRangeException("token");
			}
		}
	}
}
