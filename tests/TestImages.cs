/*
 * Encodes a blank bitmap of the given size as PNG bytes in memory, for tests needing image data.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Tests
{
	public static class TestImages
	{
		public static byte[] Png(int width, int height)
		{
			using (var bitmap = new Bitmap(width, height))
			using (var stream = new MemoryStream())
			{
				bitmap.Save(stream, ImageFormat.Png);
				return stream.ToArray();
			}
		}
	}
}
