/*
 * Names two kinds of trial limit, with implicit values 0 and 1.
 */
namespace Licensing
{
	internal enum TrialLimit
	{
		Trial_Days,
		Runtime_Minutes
	}
}
