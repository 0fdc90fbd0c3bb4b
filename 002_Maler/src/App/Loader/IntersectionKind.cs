/*
 * Declares three values numbered implicitly from zero: Initial, Running, Finished.
 */
namespace App.Loader
{
	internal enum IntersectionKind
	{
		Initial,
		Running,
		Finished
	}
}
