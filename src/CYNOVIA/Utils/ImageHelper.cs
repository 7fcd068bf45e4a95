/*
 * Decodes, filters and re-encodes Android bitmaps: a grayscale conversion that returns JPEG bytes,
 * a downsampled box blur, and a circular crop with a ring border. The async entry points decode on
 * the calling context, then run the pixel work on the thread pool through Task.Run, and dispose
 * the decoded source once that work finishes. Some helpers recycle bitmaps they are given or
 * create, so a bitmap handed to BitmapToByte, or to GetRoundedBitmap when it needs no scaling,
 * must not be used afterwards.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Android.Graphics;
using Android.Graphics.Drawables;
using Color = Android.Graphics.Color;
using Rect = Android.Graphics.Rect;
using PorterDuffXfermode = Android.Graphics.PorterDuffXfermode;
using PorterDuff = Android.Graphics.PorterDuff;

namespace CYNOVIA.Utils
{
	public class ImageHelper
	{
		public static async Task<byte[]> GrayScaleImageAsync(byte[] data)
		{
			Bitmap result = await BitmapFactory.DecodeByteArrayAsync(data, 0, data.Length);

			using (Bitmap orig = result)
			{
				// ConvertToGrayScale returns a new copy, and BitmapToByte recycles that copy after
				// compressing it, so only orig is left for the using block to release after the
				// await.
				byte[] grayImage = await Task.Run(() => BitmapToByte(ConvertToGrayScale(orig)));
				return grayImage;
			}
		}

		public static Bitmap ConvertToGrayScale(Bitmap src)
		{
			ColorMatrix cm = new ColorMatrix();
			cm.SetSaturation(0);
			ColorMatrixColorFilter f = new ColorMatrixColorFilter(cm);
			// Canvas can only draw into a mutable bitmap, so the filter is applied to a mutable
			// ARGB_8888 copy and src is left unchanged.
			Bitmap bm = src.Copy(Bitmap.Config.Argb8888, true);
			Paint paint = new Paint();
			paint.SetColorFilter(f);
			var c = new Canvas(bm);
			// Draws the copy onto itself through the zero-saturation filter, so every pixel is
			// replaced by its gray value.
			c.DrawBitmap(bm, 0, 0, paint);
			return bm;
		}

		public static byte[] BitmapToByte(Bitmap bmp)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				// JPEG has no alpha channel, so any transparency in the bitmap is lost in the
				// returned bytes.
				bmp.Compress(Bitmap.CompressFormat.Jpeg, 100, ms);
				var result = ms.ToArray();
				// The bitmap is recycled once its bytes are taken, so the caller hands over
				// ownership.
				bmp.Recycle();
				return result;
			}
		}

		public static async Task<Bitmap> BlurImageAsync(byte[] data, int width, int height)
		{
			var inSampleSize = 1;

			//Load the image width and height only for calculating the inSampleSize
			var options = new BitmapFactory.Options
			{
				InJustDecodeBounds = true
			};

			// With InJustDecodeBounds set, only the dimensions are filled into options, and the
			// returned bitmap is null, which using accepts.
			using (await BitmapFactory.DecodeByteArrayAsync(data, 0, data.Length, options))
			{

				var outHeight = options.OutHeight;
				var outWidth = options.OutWidth;
				if (outHeight > height || outWidth > width)
				{
					// The sample size comes from the shorter source side against its own target.
					// For a 4000x3000 source and a 400x300 target the width is larger, so the
					// value is 3000 / 300 = 10.
					inSampleSize = (outWidth > outHeight) ? outHeight / height : outWidth / width;
				}
			}

			//Now we got the inSampleSize, we can decode the bitmap
			options.InSampleSize = inSampleSize;
			options.InJustDecodeBounds = false;

			Bitmap result = await BitmapFactory.DecodeByteArrayAsync(data, 0, data.Length, options);

			using (Bitmap orig = result)
			{
				// Blurs with a fixed radius of 10 on the thread pool; GetBlurredBitmap builds a
				// new bitmap, so orig can be released when the using block ends.
				Bitmap blurred = await Task.Run(() => GetBlurredBitmap(orig, 10));
				return blurred;
			}
		}


		/// <summary>
		/// Blur image filter with given radius
		/// </summary>
		/// <returns>The blurred bitmap.</returns>
		/// <param name="original">The original bitmap.</param>
		/// <param name="radius">The Blur Radius in Pixels.</param>
		/// <exception cref="ArgumentOutOfRangeException">ArgumentOut of RangeException:Radius must be > =1.</exception>
		public static Bitmap GetBlurredBitmap(Bitmap original, int radius)
		{
			if (radius < 1)
			{
				throw (new ArgumentOutOfRangeException("radius", "Radius must be > =1."));
			}

			var width = original.Width;
			var height = original.Height;
			var wm = width - 1;
			var hm = height - 1;
			var wh = width * height;
			// div is the window length. With radius 10, each output pixel averages 21 samples per
			// pass.
			var div = radius + radius + 1;

			var r = new int[wh];
			var g = new int[wh];
			var b = new int[wh];
			int rsum, gsum, bsum, x, y, i, p, yp, yi, yw;
			var vmin = new int[Math.Max(width, height)];

			// dv[s] = s / div turns a window sum into its average without a division per pixel. A
			// sum of div bytes is at most 255 * div, so 256 * div entries always cover it.
			var dv = new int[256 * div];
			for (i = 0; i < 256 * div; i++)
			{
				dv[i] = i / div;
			}

			yw = yi = 0;

			var pix = new int[wh];
			original.GetPixels(pix, 0, width, 0, 0, width, height);

			var r1 = radius + 1;

			// Horizontal pass: each row keeps a running sum per channel over a 2*radius+1 window
			// and writes the averages into r, g and b.
			for (y = 0; y < height; y++)
			{
				rsum = gsum = bsum = 0;
				for (i = -radius; i <= radius; i++)
				{
					// Indices left of 0 or right of wm are clamped, so edge pixels are repeated to
					// fill the window.
					p = pix[yi + Math.Min(wm, Math.Max(i, 0))];
					rsum += (p & 0xff0000) >> 16;
					gsum += (p & 0x00ff00) >> 8;
					bsum += p & 0x0000ff;
				}
				for (x = 0; x < width; x++)
				{

					r[yi] = dv[rsum];
					g[yi] = dv[gsum];
					b[yi] = dv[bsum];

					if (y == 0)
					{
						// The clamped index of the pixel entering the window depends only on x, so
						// it is computed on the first row and reused for every later row.
						vmin[x] = Math.Min(x + radius + 1, wm);
					}
					p = pix[yw + vmin[x]];


					// Slides the window one step: the pixel at x+radius+1 is added and the one at
					// x-radius is taken away, each clamped to the row.
					rsum += ((p & 0xff0000) - (pix[yw + Math.Max(x - radius, 0)] & 0xff0000)) >> 16;
					gsum += ((p & 0x00ff00) - (pix[yw + Math.Max(x - radius, 0)] & 0x00ff00)) >> 8;
					bsum += (p & 0x0000ff) - (pix[yw + Math.Max(x - radius, 0)] & 0x0000ff);

					yi++;
				}
				yw += width;
			}
			// Vertical pass: the same running-sum window runs down each column over the row
			// results, so the two passes together give a square box blur.
			for (x = 0; x < width; x++)
			{
				rsum = gsum = bsum = 0;
				yp = -radius * width;
				for (i = -radius; i <= radius; i++)
				{
					yi = Math.Min(hm * width, Math.Max(0, yp)) + x;
					rsum += r[yi];
					gsum += g[yi];
					bsum += b[yi];
					yp += width;
				}
				yi = x;
				for (y = 0; y < height; y++)
				{

					// Alpha is always set to opaque, so any transparency in the source is dropped.
					pix[yi] = unchecked((int) 0xff000000) | (dv[rsum] << 16) | (dv[gsum] << 8) | dv[bsum];
					if (x == 0)
					{
						// Here vmin stores the row offset in the flat arrays rather than a column
						// index, computed during the first column and reused for the others.
						vmin[y] = Math.Min(y + r1, hm) * width;
					}
					p = x + vmin[y];


					rsum += r[p] - r[Math.Max(y - radius, 0) * width + x];
					gsum += g[p] - g[Math.Max(y - radius, 0) * width + x];
					bsum += b[p] - b[Math.Max(y - radius, 0) * width + x];

					yi += width;
				}
			}

			// The result is a new RGB_565 bitmap; the original is not modified or recycled.
			return Bitmap.CreateBitmap(pix, width, height, Bitmap.Config.Rgb565);

		}

		public static Bitmap GetRoundedBitmap(Bitmap bmp)
		{
			// Uses the longer side, so a 300x200 bitmap is scaled to a 300x300 square.
			var radius = bmp.Height > bmp.Width ? bmp.Height : bmp.Width;
			return GetRoundedBitmap(bmp, radius);
		}

		public static Bitmap GetRoundedBitmap(Bitmap bmp, int radius)
		{
			if (bmp.IsRecycled)
			{
				return null;
			}

			int OFFSET = 7;
			Bitmap sbmp;

			if (bmp.Width != radius || bmp.Height != radius)
			{
				// Non-square bitmaps are stretched to a square before the crop, which changes
				// their aspect ratio.
				sbmp = Bitmap.CreateScaledBitmap(bmp, radius, radius, false);
			}
			else
			{
				sbmp = bmp;
			}

			var width = sbmp.Width + OFFSET;
			var height = sbmp.Height + OFFSET;
			// The output is OFFSET pixels wider and taller than the square so the border ring has
			// room around it. For a radius of 100 it is 107x107.
			Bitmap output = Bitmap.CreateBitmap(width,
				height, Bitmap.Config.Argb8888);

			var canvas = new Android.Graphics.Canvas(output);

			var paint = new Paint();
			var rect = new Rect(0, 0, width, height);

			paint.AntiAlias = true;
			paint.FilterBitmap = true;
			paint.Dither = true;

			canvas.DrawARGB(0, 0, 0, 0);
			paint.Color = Color.ParseColor("#f26522");
			// The filled circle is only a mask: the SrcIn mode set next keeps bitmap pixels just
			// where this circle was drawn, leaving the rest transparent.
			canvas.DrawCircle(sbmp.Width / 2 + 0.7f,
				sbmp.Height / 2 + 0.7f, sbmp.Width / 2 + 0.1f, paint);
			paint.SetXfermode(new PorterDuffXfermode(PorterDuff.Mode.SrcIn));
			canvas.DrawBitmap(sbmp, rect, rect, paint);

			var paint2 = new Paint();
			paint2.FilterBitmap = false;
			paint2.Dither = false;
			paint2.Color = Color.ParseColor("#f26522");
			paint2.SetStyle(Paint.Style.Stroke);
			paint2.StrokeJoin = Paint.Join.Round;
			paint2.StrokeWidth = OFFSET;
			var circleRadius = width > height ? height / 2f : width / 2f;
			// The ring is stroked OFFSET wide with its centre line OFFSET / 2 (integer 3) inside
			// the output edge. For 107x107 it is centred at (53, 53) with radius 53.5 - 3 = 50.5.
			canvas.DrawCircle(width / 2, height / 2, circleRadius - OFFSET / 2, paint2);

			// sbmp is the caller's bitmap when no scaling was needed, so in that case the input is
			// recycled too.
			sbmp.Recycle();
			return output;
		}
	}
}
