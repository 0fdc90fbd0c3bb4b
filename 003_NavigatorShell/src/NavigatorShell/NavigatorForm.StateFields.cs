namespace NavigatorShell
{
	public partial class NavigatorForm
	{
		private sealed partial class StateFields
		{
			/// <summary>
			/// Discrete input number index of the third field: '1' is on, any other character off.
			/// </summary>
			public bool IsDiscreteInputOn(int index)
			{
				return Parts[2][index] == '1';
			}
		}
	}
}
