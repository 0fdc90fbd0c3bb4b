/*
 * Declares a parameterless callback type that returns a Boolean to its caller.
 */
using System;

namespace Maler
{
	public delegate Boolean AbortDelegate();
}
