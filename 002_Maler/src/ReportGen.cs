/*
 * Holds plain data classes for street index ranges, selection indices and per-code drawing styles.
 * PaletteInfo's constructor turns packed ARGB integers into colours, clamps zoom and offset
 * values, builds a Tahoma font from the weight and style flags, and precomputes icon half-sizes
 * and selection frame sizes for later drawing.
 */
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
		/// All six indices start at -1, which lies outside any zero-based index range.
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
						uint _Color,
						uint _TooColor,
						int _ZoomText,
						int _ZoomType,
						DashStyle _TypeLine,
						DashStyle _TooTypeLine,
						int _Width, 
						bool _YesNo,
						byte _LayerPriority,
						bool _UseSlopeCenter,
						int _WidthToo,
						int _Weight,
						bool _Italic,
						bool _Underline,
						bool _Bold,
						uint _FontColor,
						int _Offset,
						Bitmap _ImagePoi,
						string _Label
			)
		{
			// A label is never shown at a zoom where its object is not drawn.
			if (_ZoomText<_ZoomType) _ZoomText = _ZoomType;

			Code = _Code; 
			// The cast keeps the uint's bit pattern in an unchecked context, so the top byte
			// becomes alpha: 0xFF0000FF gives alpha 255, red 0, green 0, blue 255.
			Color = Color.FromArgb((int)_Color);
			TooColor = Color.FromArgb((int)_TooColor);
			ZoomText = _ZoomText;
			ZoomType = _ZoomType;
			TypeLine = _TypeLine;
			TooTypeLine = _TooTypeLine;
			Width = _Width;
			YesNo = _YesNo;
			// A byte keeps LayerPriority within 0 to 255.
			LayerPriority = _LayerPriority;
			UseSlopeCenter = _UseSlopeCenter;
			WidthToo = _WidthToo;
			Weight = _Weight;
			IsBold = _Bold;
			IsItalic = _Italic;
			IsUnderlined = _Underline;
			FontColor = Color.FromArgb((int)_FontColor);
			// Offsets of 3 or more fall back to 0: 5 becomes 0 and 2 stays 2, while negative
			// values pass unchanged.
			Offset = _Offset >=3? 0 : _Offset;
			ImagePoi = _ImagePoi;
			Label = _Label;

			// The flags are ORed onto Regular, so italic plus bold gives Bold|Italic.
			if (IsItalic) TextStyle|=FontStyle.Italic;
			if (IsUnderlined) TextStyle|=FontStyle.Underline;
			if (IsBold) TextStyle|=FontStyle.Bold;
			// Weight is used as the font size, and the Font constructor throws ArgumentException
			// when that size is zero or negative.
			font = new Font("Tahoma", Weight, TextStyle);

			// The icon is centred on the point, its selection frame is 2 pixels wider on each
			// side and its label starts under it.
			if (ImagePoi != null)
			{
				// Integer division truncates, so a 15-pixel-wide icon gives ImageWidthOfTwo 7,
				// ImageSelWidth 19 and ImageSelWidthOfTwo 9. Without an icon, all seven image
				// fields stay 0.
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
