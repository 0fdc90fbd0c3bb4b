/*
 * Declares three values with implicit numbering: Start is 0, Middle is 1 and End is 2.
 */
namespace App.Loader
{
	internal enum HitResult
	{
		Start,
		Middle,
		End
	}
}
