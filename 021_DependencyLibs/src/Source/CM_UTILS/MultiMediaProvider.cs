using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Web;
using Tridion.Web.CMUtils;

namespace Tridion.Web.UI.Editors.CME.Http
{
	/// <summary>
	/// HTTP handler that serves a multimedia item of the Content Manager (a component's or template's binary,
	/// or a thumbnail of an image, cached in the thumbnail directory) through <see cref="TCMItem"/>.
	/// </summary>
	public class MultiMediaProvider : IHttpHandler
	{
		public bool IsReusable
		{
			get { return true; }
		}

		public void ProcessRequest(HttpContext context)
		{
			MultiMediaItem.RequestInfo info = new MultiMediaItem.RequestInfo(null);
			TCMItem item = new TCMItem(info);
			if (!item.IsMultiMedia && !item.IsImage)
			{
				throw new HttpException(404, "Item " + (string)info.ItemUri + " has no multimedia content.");
			}

			byte[] content;
			string mimeType = item.Mimetype;
			if (info.ContentMode == MultiMediaItem.RequestInfo.contentMode.thumb && item.IsImage)
			{
				if (item.IsMultiMedia)
				{
					// not cached yet: make the thumbnail, mark its status and keep it in the thumbnail directory
					using (Image thumbnail = new ImageProcessor(item.ItemContent).GetThumbnail(info.MaxWidth, info.MaxHeight))
					using (Bitmap marked = new Bitmap(thumbnail))
					{
						AddStatusIcons(marked, info.IsCheckedOut, info.IsPublished, false);
						using (MemoryStream stream = new MemoryStream())
						{
							marked.Save(stream, ImageFormat.Png);
							content = stream.ToArray();
						}
					}
					Directory.CreateDirectory(Path.GetDirectoryName(item.DatedThumbnailFilename));
					File.WriteAllBytes(item.DatedThumbnailFilename, content);
				}
				else
				{
					content = item.ItemContent;
				}
				mimeType = "image/png";
			}
			else
			{
				content = item.ItemContent;
			}

			HttpResponse response = context.Response;
			response.ContentType = string.IsNullOrEmpty(mimeType) ? "application/octet-stream" : mimeType;
			if (item.LastModified != DateTime.MinValue)
			{
				response.Cache.SetLastModified(item.LastModified);
			}
			if (info.TargetMode == MultiMediaItem.RequestInfo.targetMode.download)
			{
				response.AddHeader("Content-Disposition", "attachment; filename=\"" + Path.GetFileName(item.ClientFilename) + "\"");
			}
			response.OutputStream.Write(content, 0, content.Length);
		}

		/// <summary>
		/// Marks an icon or thumbnail with its status: grayed out, a checked-out mark (bottom left)
		/// and a published mark (bottom right).
		/// </summary>
		public static void AddStatusIcons(Image image, bool checkedOut, bool published, bool gray)
		{
			Bitmap bitmap = image as Bitmap;
			if (gray && bitmap != null)
			{
				for (int x = 0; x < bitmap.Width; x++)
				{
					for (int y = 0; y < bitmap.Height; y++)
					{
						Color c = bitmap.GetPixel(x, y);
						int level = (int)(c.R * 0.3 + c.G * 0.59 + c.B * 0.11);
						bitmap.SetPixel(x, y, Color.FromArgb(c.A, level, level, level));
					}
				}
			}

			int size = Math.Max(image.Width / 3, 4);
			using (Graphics g = Graphics.FromImage(image))
			{
				if (checkedOut)
				{
					g.FillRectangle(Brushes.Goldenrod, 0, image.Height - size, size, size);
					g.DrawRectangle(Pens.Black, 0, image.Height - size, size - 1, size - 1);
				}
				if (published)
				{
					g.FillEllipse(Brushes.SteelBlue, image.Width - size, image.Height - size, size - 1, size - 1);
					g.DrawEllipse(Pens.Black, image.Width - size, image.Height - size, size - 1, size - 1);
				}
			}
		}
	}
}
