/*
 * Loads a bitmap from a file or a byte array and makes a thumbnail within a maximum width and
 * height. Larger images shrink proportionally, and smaller ones are centred on a canvas of exactly
 * that size.
 */
using System;
using System.Drawing;
using System.IO;

namespace Tridion.Web.CMUtils
{
	/// <summary>
	/// Creation of Image Thumbnails
	/// </summary>
	public class ImageProcessor
	{
		private readonly Bitmap source;

		public ImageProcessor(string filename)
		{
			source = new Bitmap(filename);
		}

		public ImageProcessor(byte[] content)
		{
			var stream = new MemoryStream(content);
			source = new Bitmap(stream);
		}

		public Image GetThumbnail(int maxwidth, int maxheight)
		{
			// A zero bound means that side has no limit, so it falls back to the source size.
			if (maxwidth == 0)
			{
				maxwidth = source.Width;
			}
			if (maxheight == 0)
			{
				maxheight = source.Height;
			}

			Image thumbnail;
			if (source.Width > maxwidth || source.Height > maxheight)
			{
				float scale;
				var wscale = (float)maxwidth / source.Width;
				var hscale = (float)maxheight / source.Height;
				scale = Math.Min(wscale, hscale);

				// One factor for both axes keeps the aspect ratio: 400x200 into 100x100 gives
				// scale 0.25 and a 100x50 result, never below 1 pixel.
				var newwidth = Math.Max((int)(source.Width * scale), 1);
				var newheight = Math.Max((int)(source.Height * scale), 1);

				thumbnail = source.GetThumbnailImage(newwidth, newheight,
					getThumbnailImageAbort, IntPtr.Zero);
			}
			else
			{
				// Image is smaller than target size - pad.
				thumbnail = new Bitmap(maxwidth, maxheight);
				using (Graphics gOut = Graphics.FromImage(thumbnail))
				{
					gOut.DrawImage(source, maxwidth / 2 - source.Width / 2, maxheight / 2 - source.Height / 2,
											new Rectangle(0, 0, source.Width, source.Height), GraphicsUnit.Pixel);
				}
			}

			return thumbnail;
		}

		private bool getThumbnailImageAbort()
		{
			return false;
		}
	}
}
