// Stand-in for Android.Graphics, Android.Graphics.Drawables, Android.Media and Android.Provider: bitmaps, canvas and
// matrix hand on to System.Drawing, so decoding, scaling, rotating and JPEG compression of real images work.
using System;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SD = System.Drawing;

namespace Android.Graphics
{
	public struct Color
	{
		public Color(int argb)
		{
			ToArgb = argb;
		}

		public int ToArgb { get; private set; }
		public static Color White { get { return new Color(unchecked((int)0xFFFFFFFF)); } }

		/// <summary>"#RRGGBB" or "#AARRGGBB".</summary>
		public static Color ParseColor(string colorString)
		{
			var hex = colorString.TrimStart('#');
			// Only hex forms are read, so colour names such as "red", which Android's ParseColor
			// also accepts, fail here.
			var value = Convert.ToUInt32(hex, 16);
			if (hex.Length == 6)
				value |= 0xFF000000;
			else if (hex.Length != 8)
				throw new ArgumentException("Unknown color " + colorString);
			return new Color(unchecked((int)value));
		}

		public static implicit operator int(Color color) { return color.ToArgb; }
	}

	public class Bitmap : Java.Lang.Object
	{
		internal SD.Bitmap Image;

		internal Bitmap(SD.Bitmap image)
		{
			Image = image;
		}

		public int Width { get { return Image.Width; } }
		public int Height { get { return Image.Height; } }
		public bool IsRecycled { get { return Image == null; } }

		public void Recycle()
		{
			Image?.Dispose();
			Image = null;
		}

		protected override void Dispose(bool disposing)
		{
			Recycle();
		}

		public Bitmap Copy(Config config, bool isMutable)
		{
			// Config and isMutable are ignored here.
			return new Bitmap(new SD.Bitmap(Image));
		}

		public bool Compress(CompressFormat format, int quality, Stream stream)
		{
			// This always writes JPEG, whatever format is asked for, while Android writes PNG for
			// CompressFormat.Png.
			var jpeg = ImageCodecInfo.GetImageEncoders().First(c => c.FormatID == ImageFormat.Jpeg.Guid);
			var parameters = new EncoderParameters(1);
			parameters.Param[0] = new EncoderParameter(SD.Imaging.Encoder.Quality, (long)quality);
			Image.Save(stream, jpeg, parameters);
			return true;
		}

		public Task<bool> CompressAsync(CompressFormat format, int quality, Stream stream)
		{
			// This runs synchronously and returns a finished task.
			return Task.FromResult(Compress(format, quality, stream));
		}

		public void GetPixels(int[] pixels, int offset, int stride, int x, int y, int width, int height)
		{
			for (int row = 0; row < height; row++)
				for (int column = 0; column < width; column++)
					pixels[offset + row * stride + column] = Image.GetPixel(x + column, y + row).ToArgb();
		}

		public static Bitmap CreateBitmap(int[] colors, int width, int height, Config config)
		{
			var image = new SD.Bitmap(width, height);
			for (int row = 0; row < height; row++)
				for (int column = 0; column < width; column++)
					image.SetPixel(column, row, SD.Color.FromArgb(colors[row * width + column]));
			return new Bitmap(image);
		}

		public static Bitmap CreateBitmap(int width, int height, Config config)
		{
			return new Bitmap(new SD.Bitmap(width, height));
		}

		/// <summary>The part of source, transformed by m (scale, rotation), in a bitmap that just holds it.</summary>
		public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
		{
			var transform = m?.ToDrawing() ?? new System.Drawing.Drawing2D.Matrix();
			var corners = new[] { new SD.PointF(0, 0), new SD.PointF(width, 0), new SD.PointF(0, height), new SD.PointF(width, height) };
			transform.TransformPoints(corners);
			float left = corners.Min(p => p.X), top = corners.Min(p => p.Y);
			var image = new SD.Bitmap(Math.Max(1, (int)Math.Round(corners.Max(p => p.X) - left)), Math.Max(1, (int)Math.Round(corners.Max(p => p.Y) - top)));
			using (var graphics = SD.Graphics.FromImage(image))
			{
				graphics.InterpolationMode = filter ? InterpolationMode.HighQualityBicubic : InterpolationMode.NearestNeighbor;
				transform.Multiply(new System.Drawing.Drawing2D.Matrix(1, 0, 0, 1, -left, -top), MatrixOrder.Append);
				graphics.Transform = transform;
				graphics.DrawImage(source.Image, new SD.Rectangle(0, 0, width, height), x, y, width, height, SD.GraphicsUnit.Pixel);
			}
			return new Bitmap(image);
		}

		public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
		{
			// The filter flag is ignored, and a size under 1 becomes 1, whereas Android throws for
			// a width or height of 0 or less.
			return new Bitmap(new SD.Bitmap(src.Image, Math.Max(1, dstWidth), Math.Max(1, dstHeight)));
		}

		public enum CompressFormat
		{
			Jpeg,
			Png
		}

		public enum Config
		{
			Argb8888,
			Rgb565
		}
	}

	public class BitmapFactory : Java.Lang.Object
	{
		public static Bitmap DecodeFile(string pathName, Options opts)
		{
			if (!File.Exists(pathName))
				return null;
			return Decode(File.ReadAllBytes(pathName), 0, (int)new FileInfo(pathName).Length, opts);
		}

		public static Bitmap DecodeByteArray(byte[] data, int offset, int length, Options opts)
		{
			return Decode(data, offset, length, opts);
		}

		public static Task<Bitmap> DecodeByteArrayAsync(byte[] data, int offset, int length)
		{
			return Task.FromResult(Decode(data, offset, length, null));
		}

		public static Task<Bitmap> DecodeByteArrayAsync(byte[] data, int offset, int length, Options opts)
		{
			return Task.FromResult(Decode(data, offset, length, opts));
		}

		/// <summary>Null when the bytes are no image, or when only the bounds were asked for.</summary>
		static Bitmap Decode(byte[] data, int offset, int length, Options opts)
		{
			SD.Bitmap image;
			try
			{
				using (var decoded = SD.Image.FromStream(new MemoryStream(data, offset, length)))
					image = new SD.Bitmap(decoded);
			}
			catch (ArgumentException)
			{
				return null;
			}
			if (opts != null)
			{
				opts.OutWidth = image.Width;
				opts.OutHeight = image.Height;
				if (opts.InJustDecodeBounds)
				{
					image.Dispose();
					return null;
				}
				if (opts.InSampleSize > 1)
				{
					// Any factor above 1 divides the size directly, so 3 turns 300 by 200 into 100
					// by 66, while Android rounds the factor down to a power of two and would give
					// 150 by 100.
					var sampled = new SD.Bitmap(image, Math.Max(1, image.Width / opts.InSampleSize), Math.Max(1, image.Height / opts.InSampleSize));
					image.Dispose();
					image = sampled;
				}
			}
			return new Bitmap(image);
		}

		public class Options : Java.Lang.Object
		{
			public bool InJustDecodeBounds { get; set; }
			public int OutHeight { get; internal set; }
			public int OutWidth { get; internal set; }
			public int InSampleSize { get; set; }
			/// <summary>
			/// InDither, InPurgeable and InInputShareable are stored but never read.
			/// </summary>
			public bool InDither { get; set; }
			public bool InPurgeable { get; set; }
			public bool InInputShareable { get; set; }
		}
	}

	public class Matrix : Java.Lang.Object
	{
		public const int MscaleX = 0;
		public const int MtransX = 2;
		public const int MtransY = 5;

		float[] mValues = Identity();

		static float[] Identity() { return new float[] { 1, 0, 0, 0, 1, 0, 0, 0, 1 }; }

		public void Reset() { mValues = Identity(); }
		public void GetValues(float[] values) { Array.Copy(mValues, values, 9); }

		static float[] Multiply(float[] a, float[] b)
		{
			var result = new float[9];
			for (int row = 0; row < 3; row++)
				for (int column = 0; column < 3; column++)
					for (int k = 0; k < 3; k++)
						result[row * 3 + column] += a[row * 3 + k] * b[k * 3 + column];
			return result;
		}

		public bool PostScale(float sx, float sy) { mValues = Multiply(new float[] { sx, 0, 0, 0, sy, 0, 0, 0, 1 }, mValues); return true; }
		public bool PostTranslate(float dx, float dy) { mValues = Multiply(new float[] { 1, 0, dx, 0, 1, dy, 0, 0, 1 }, mValues); return true; }

		public bool PreRotate(float degrees)
		{
			var radians = degrees * Math.PI / 180;
			float cos = (float)Math.Cos(radians), sin = (float)Math.Sin(radians);
			mValues = Multiply(mValues, new float[] { cos, -sin, 0, sin, cos, 0, 0, 0, 1 });
			return true;
		}

		internal System.Drawing.Drawing2D.Matrix ToDrawing()
		{
			return new System.Drawing.Drawing2D.Matrix(mValues[0], mValues[3], mValues[1], mValues[4], mValues[2], mValues[5]);
		}
	}

	public class Rect : Java.Lang.Object
	{
		public Rect(int left, int top, int right, int bottom)
		{
			Left = left; Top = top; Right = right; Bottom = bottom;
		}

		public int Left { get; private set; }
		public int Top { get; private set; }
		public int Right { get; private set; }
		public int Bottom { get; private set; }
	}

	public class ColorFilter : Java.Lang.Object { }
	public class Xfermode : Java.Lang.Object { }

	public class ColorMatrix : Java.Lang.Object
	{
		public float Saturation { get; private set; } = 1;
		public void SetSaturation(float sat) { Saturation = sat; }
	}

	public class ColorMatrixColorFilter : ColorFilter
	{
		public ColorMatrixColorFilter(ColorMatrix matrix) { Matrix = matrix; }
		internal ColorMatrix Matrix { get; private set; }
	}

	public class PorterDuff : Java.Lang.Object
	{
		public enum Mode
		{
			SrcIn,
			Multiply
		}
	}

	public class PorterDuffXfermode : Xfermode
	{
		public PorterDuffXfermode(PorterDuff.Mode mode) { Mode = mode; }
		internal PorterDuff.Mode Mode { get; private set; }
	}

	public class Paint : Java.Lang.Object
	{
		public bool AntiAlias { get; set; }
		public bool FilterBitmap { get; set; }
		public bool Dither { get; set; }
		public Color Color { get; set; }
		public float StrokeWidth { get; set; }
		public Join StrokeJoin { get; set; }
		internal ColorFilter Filter { get; private set; }
		internal Xfermode Xfermode { get; private set; }
		internal Style PaintStyle { get; private set; }

		public ColorFilter SetColorFilter(ColorFilter filter) { Filter = filter; return filter; }
		public Xfermode SetXfermode(Xfermode xfermode) { Xfermode = xfermode; return xfermode; }
		public void SetStyle(Style style) { PaintStyle = style; }

		public enum Join { Miter, Round }
		public enum Style { Fill, Stroke }
	}

	/// <summary>Draws onto a bitmap through System.Drawing; a grey colour filter and a source-in circle mask are honoured.</summary>
	public class Canvas : Java.Lang.Object
	{
		readonly SD.Bitmap mImage;

		public Canvas(Bitmap bitmap)
		{
			mImage = bitmap.Image;
		}

		SD.Graphics Graphics()
		{
			var graphics = SD.Graphics.FromImage(mImage);
			graphics.SmoothingMode = SmoothingMode.AntiAlias;
			return graphics;
		}

		static ImageAttributes Attributes(Paint paint)
		{
			var attributes = new ImageAttributes();
			if (paint?.Filter is ColorMatrixColorFilter filter)
			{
				float s = filter.Matrix.Saturation, r = 0.213f * (1 - s), g = 0.715f * (1 - s), b = 0.072f * (1 - s);
				attributes.SetColorMatrix(new SD.Imaging.ColorMatrix(new[]
				{
					new[] { r + s, r, r, 0, 0 }, new[] { g, g + s, g, 0, 0 }, new[] { b, b, b + s, 0, 0 }, new float[] { 0, 0, 0, 1, 0 }, new float[] { 0, 0, 0, 0, 1 }
				}));
			}
			return attributes;
		}

		void Draw(Bitmap bitmap, SD.Rectangle source, SD.Rectangle target, Paint paint)
		{
			using (var graphics = Graphics())
			{
				// Only SrcIn is handled, and only by clearing pixels that were fully transparent
				// before the draw. Partly transparent pixels are not scaled by their alpha as
				// Android does, and Multiply draws like a plain paint.
				if (paint?.Xfermode is PorterDuffXfermode mode && mode.Mode == PorterDuff.Mode.SrcIn)
				{
					// Source-in: the new pixels only where the canvas already has some.
					var mask = new SD.Bitmap(mImage);
					graphics.DrawImage(bitmap.Image, target, source.X, source.Y, source.Width, source.Height, SD.GraphicsUnit.Pixel, Attributes(paint));
					for (int y = 0; y < mImage.Height; y++)
						for (int x = 0; x < mImage.Width; x++)
							if (mask.GetPixel(x, y).A == 0)
								mImage.SetPixel(x, y, SD.Color.Transparent);
					return;
				}
				graphics.DrawImage(bitmap.Image, target, source.X, source.Y, source.Width, source.Height, SD.GraphicsUnit.Pixel, Attributes(paint));
			}
		}

		public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint)
		{
			Draw(bitmap, new SD.Rectangle(0, 0, bitmap.Width, bitmap.Height), new SD.Rectangle((int)left, (int)top, bitmap.Width, bitmap.Height), paint);
		}

		public void DrawBitmap(Bitmap bitmap, Rect src, Rect dst, Paint paint)
		{
			Draw(bitmap, new SD.Rectangle(src.Left, src.Top, src.Right - src.Left, src.Bottom - src.Top), new SD.Rectangle(dst.Left, dst.Top, dst.Right - dst.Left, dst.Bottom - dst.Top), paint);
		}

		public void DrawBitmap(Bitmap bitmap, Matrix matrix, Paint paint)
		{
			using (var graphics = Graphics())
			{
				// The paint is ignored in this overload.
				graphics.Transform = matrix.ToDrawing();
				graphics.DrawImage(bitmap.Image, 0, 0, bitmap.Width, bitmap.Height);
			}
		}

		public void DrawARGB(int a, int r, int g, int b)
		{
			using (var graphics = Graphics())
			{
				graphics.CompositingMode = CompositingMode.SourceCopy;
				graphics.Clear(SD.Color.FromArgb(a, r, g, b));
			}
		}

		public void DrawCircle(float cx, float cy, float radius, Paint paint)
		{
			using (var graphics = Graphics())
			using (var brush = new SD.SolidBrush(SD.Color.FromArgb(paint.Color.ToArgb)))
			using (var pen = new SD.Pen(SD.Color.FromArgb(paint.Color.ToArgb), paint.StrokeWidth))
			{
				var bounds = new SD.RectangleF(cx - radius, cy - radius, 2 * radius, 2 * radius);
				if (paint.PaintStyle == Paint.Style.Stroke)
					graphics.DrawEllipse(pen, bounds);
				else
					graphics.FillEllipse(brush, bounds);
			}
		}
	}
}

namespace Android.Graphics.Drawables
{
	public abstract class Drawable : Java.Lang.Object
	{
		public Color? Tint { get; private set; }

		/// <summary>
		/// The mode is ignored and only the colour is kept.
		/// </summary>
		public void SetColorFilter(Color color, PorterDuff.Mode mode)
		{
			Tint = color;
		}
	}

	public class BitmapDrawable : Drawable
	{
		public BitmapDrawable(Bitmap bitmap)
		{
			Bitmap = bitmap;
		}

		public Bitmap Bitmap { get; private set; }
	}

	/// <summary>A drawable of the app's resources, known by its name (the art itself is a blank placeholder).</summary>
	class ResourceDrawable : Drawable
	{
		public ResourceDrawable(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }
	}
}

namespace Android.Media
{
	/// <summary>Reads the orientation tag (0x0112) of a JPEG file through System.Drawing.</summary>
	public class ExifInterface : Java.Lang.Object
	{
		public const string TagOrientation = "Orientation";
		readonly string mFile;

		public ExifInterface(string filename)
		{
			mFile = filename;
		}

		public string GetAttribute(string tag)
		{
			// Only the orientation tag is read here, and every other tag gives null, unlike
			// Android, which reads many tags.
			if (tag != TagOrientation)
				return null;
			try
			{
				using (var image = SD.Image.FromFile(mFile))
				{
					var item = image.PropertyItems.FirstOrDefault(p => p.Id == 0x0112);
					return item == null ? null : BitConverter.ToUInt16(item.Value, 0).ToString();
				}
			}
			catch (Exception)
			{
				return null;
			}
		}
	}
}

namespace Android.Provider
{
	public static class MediaStore
	{
		public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
		public const string ExtraOutput = "output";

		public static class Images
		{
			public static class Media
			{
				public static class InterfaceConsts
				{
					public const string Data = "_data";
				}
			}
		}
	}
}
