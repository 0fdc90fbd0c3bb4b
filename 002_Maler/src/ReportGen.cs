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
		internal int LSelectPointers = -1;
		internal int LSelectPolyline = -1;
		internal int LSelectPolygone = -1;
		internal int ISelectPointers = -1;
		internal int ISelectPolyline = -1;
		internal int ISelectPolygone = -1;
	}

	/// <summary>
	/// Palette Struct
	/// </summary>
	public class PaletteInfo	{
		public int		Code; 
		internal Color	Color;
		internal Color	TooColor;
		internal int	ZoomText;
		internal int	ZoomType;
		internal DashStyle TypeLine;
		internal DashStyle TooTypeLine;
		internal int Width;
		internal bool	YesNo ;
		internal int	LayerPriority;
		internal bool	UseSlopeCenter;
		internal int	WidthToo;
		internal int	Weight;
		internal bool	IsBold;
		internal bool	IsItalic;
		internal bool	IsUnderlined;
		internal Color	FontColor;
		internal int	Offset;
		internal Bitmap	ImagePoi;
		internal string	Label;
		internal FontStyle TextStyle = FontStyle.Regular;
		internal Font	font;
		internal int	ImageWidthOfTwo, ImageHeightOfTwo, ImageSelWidth, ImageSelHeight, ImageSelWidthOfTwo, ImageSelHeightOfTwo, ImageOffsetTextY;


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
			Color = Color.FromArgb((int)_pText);
			TooColor = Color.FromArgb((int)_pPointer);
			ZoomText = _pMin;
			ZoomType = _pMax;
			TypeLine = _pArrow1;
			TooTypeLine = _pArrow2;
			Width = _pLine;
			YesNo = _pPoint;
			// A byte keeps LayerPriority within 0 to 255.
			LayerPriority = _pArrow;
			UseSlopeCenter = _pShare;
			WidthToo = _pMissSegm;
			Weight = _SplitType;
			IsBold = _Bold;
			IsItalic = _Italic;
			IsUnderlined = _Underline;
			FontColor = Color.FromArgb((int)_Fill);
			// Values of 3 or more collapse to 0; lower values, negatives included, are kept, so 5
			// becomes 0 and 2 stays 2.
			Offset = _Laying >=3? 0 : _Laying;
			ImagePoi = _Pic;
			Label = _Descript;

			// Flags are OR'ed onto Regular, so all three set gives Bold | Italic | Underline.
			if (IsItalic) TextStyle|=FontStyle.Italic;
			if (IsUnderlined) TextStyle|=FontStyle.Underline;
			if (IsBold) TextStyle|=FontStyle.Bold;
			font = new Font("Tahoma", Weight, TextStyle);

			// The icon is centred on the point, its selection frame is 2 pixels wider on each
			// side and its label starts under it.
			if (ImagePoi != null)
			{
				ImageWidthOfTwo = ImagePoi.Width / 2;
				ImageHeightOfTwo = ImagePoi.Height / 2;
				ImageSelWidth = ImagePoi.Width + 4;
				ImageSelHeight = ImagePoi.Height + 4;
				ImageSelWidthOfTwo = ImageSelWidth / 2;
				ImageSelHeightOfTwo = ImageSelHeight / 2;
				ImageOffsetTextY = ImageHeightOfTwo;
			}
		}
	}
}
