using System.Drawing;
using System.Drawing.Drawing2D;

namespace Maler
{
	/// <summary>
	/// Report structs
	/// </summary>
	public class ReportStreets
	{
		public string Street;

		public int StartIndex;
		public int EndIndex;
	}

	/// <summary>
	/// General Report settings
	/// </summary>
	public class SettingsSelect	
	{
		/// <summary>
		/// Every index starts at -1, which no zero-based position can equal.
		/// </summary>
		internal int SelectionStart = -1;
		internal int SelectionEnd = -1;
		internal int HoverIndex = -1;
		internal int FocusIndex = -1;
		internal int AnchorIndex = -1;
		internal int CaretIndex = -1;
	}

	/// <summary>
	/// Palette Struct
	/// </summary>
	public class PaletteInfo	{
		public int		Code; 
		internal Color	PrimaryColor;
		internal Color	SecondaryColor;
		internal int	RangeStart;
		internal int	RangeEnd;
		internal DashStyle PrimaryDashStyle;
		internal DashStyle SecondaryDashStyle;
		internal int LineWidth;
		internal bool	IsVisible ;
		internal int	Alpha;
		internal bool	IsEnabled;
		internal int	Priority;
		internal int	Weight;
		internal bool	IsBold;
		internal bool	IsItalic;
		internal bool	IsUnderlined;
		internal Color	FillColor;
		internal int	Offset;
		internal Bitmap	Texture;
		internal string	Label;
		internal FontStyle TextStyle = FontStyle.Regular;


		internal  PaletteInfo(  
						int _Code, 
						uint _pText,
						uint _pPointer,
						int _pMin,
						int _pMax,
						DashStyle _pArrow1,
						DashStyle _pArrow2,
						int _pLine, 
						bool _pPoint,
						byte _pArrow,
						bool _pShare,
						int _pMissSegm,
						int _SplitType,
						bool _Italic,
						bool _Underline,
						bool _Bold,
						uint _Fill,
						int _Laying,
						Bitmap _Pic,
						string _Descript
			)
		{
			if (_pMin<_pMax) _pMin = _pMax;

			Code = _Code; 
			// The unchecked cast keeps all 32 bits, so the top byte becomes alpha: 0xFF0000FF
			// gives opaque blue, while a value below 0x01000000 gives a fully transparent colour.
			PrimaryColor = Color.FromArgb((int)_pText);
			SecondaryColor = Color.FromArgb((int)_pPointer);
			RangeStart = _pMin;
			RangeEnd = _pMax;
			PrimaryDashStyle = _pArrow1;
			SecondaryDashStyle = _pArrow2;
			LineWidth = _pLine;
			IsVisible = _pPoint;
			// A byte keeps Alpha within 0 to 255.
			Alpha = _pArrow;
			IsEnabled = _pShare;
			Priority = _pMissSegm;
			Weight = _SplitType;
			IsBold = _Bold;
			IsItalic = _Italic;
			IsUnderlined = _Underline;
			FillColor = Color.FromArgb((int)_Fill);
			// Values of 3 or more collapse to 0; lower values, negatives included, are kept, so 5
			// becomes 0 and 2 stays 2.
			Offset = _Laying >=3? 0 : _Laying;
			Texture = _Pic;
			Label = _Descript;

			// Flags are OR'ed onto Regular, so all three set gives Bold | Italic | Underline.
			if (IsItalic) TextStyle|=FontStyle.Italic;
			if (IsUnderlined) TextStyle|=FontStyle.Underline;
			if (IsBold) TextStyle|=FontStyle.Bold;
		}
	}
}
