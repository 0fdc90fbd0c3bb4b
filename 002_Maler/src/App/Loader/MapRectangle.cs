/*
 * Lists seven values numbered implicitly from zero (Idle) to six (Closed).
 */
namespace App.Loader
{
	internal enum MapRectangle
	{
		Idle,
		Loading,
		Ready,
		Active,
		Paused,
		Failed,
		Closed
	}
}
