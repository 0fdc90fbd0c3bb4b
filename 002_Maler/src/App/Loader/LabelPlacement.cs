/*
 * Groups three integers and a single-precision weight into one mutable value type.
 */
using System;

namespace App.Loader
{
	internal struct LabelPlacement
	{
		internal Int32 Offset;
		internal Int32 Length;
		internal Single Weight;
		internal Int32 Flags;
	}
}
