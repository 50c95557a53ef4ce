/*
 * Serves binaries of three kinds: local icon files, image thumbnails from Dropbox and raw asset
 * downloads. DownloadBinary first authenticates through the shared content provider, then decodes
 * the reference type into a BinaryReferenceInfo and switches on its entity type. Icons are chosen
 * by requested size and resolved inside the Images folder beside the assembly. Thumbnails are only
 * fetched for image MIME types and can be resized by the framework's thumbnail capability. An
 * empty Binary with no stream is returned whenever there is nothing to serve.
 */
namespace Garletor.Connectors.Tridion.DropboxConnector.Services
{
	using System;
	using System.IO;
	using System.Linq;
	using System.Threading.Tasks;
	using global::Tridion.ConnectorFramework.Connector.SDK;
	using global::Tridion.ConnectorFramework.Contracts;
	using global::Tridion.ConnectorFramework.Contracts.Capabilities;
	using global::Tridion.ConnectorFramework.Contracts.Content.Capabilities;
	using global::Tridion.ConnectorFramework.Contracts.Exception;
	using Data;
	using Entities;
	using DropboxContentService.Contracts.Models;

	public class DownloadBinaryService : IDownloadBinaryCapability
	{
		/// <summary>
		/// Supplied by the connector manager and may be null; thumbnails are then returned at their
		/// downloaded size.
		/// </summary>
		private readonly ICreateThumbnailCapability createThumbnailCapability;
		private readonly IContentProvider provider;

		/// <summary>
		/// MIME types treated as images for thumbnails; the lookup is an exact, case-sensitive
		/// match, so image/JPEG is not found.
		/// </summary>
		private string[] _mimeTypes = {
			"image/apng", //APNG		Animated Portable Network Graphics
			"image/bmp", //BMP			Bitmap
			"image/gif", //GIF			Graphics Interchange Format(GIF)
			"image/jpeg", //JPEG		Joint Photographic Experts Group image(same as image/jpg)
			"image/jpg", //JPEG		Joint Photographic Experts Group image(same as image/jpeg)
			"image/png", //PNG		Portable Network Graphics
			"image/svg+xml", //SVG	Scalable Vector Graphics
			"image/tif", //TIF		Tagged Image File Format
			"image/webp" //WEBP		WEBP image
        };

		public DownloadBinaryService(ICreateThumbnailCapability createThumbnailCapability, IContentProvider provider)
		{
			this.createThumbnailCapability = createThumbnailCapability;
			this.provider = provider;
		}

		public async Task<IBinary> DownloadBinary(IBinaryReference binaryReference, IBinaryDownloadOptions options = null, IConnectorContext context = null)
		{
			var binary = new Binary();

			// Authentication runs before the reference is checked, so even an empty reference
			// triggers it.
			await this.provider.EnsureAuthentication().ConfigureAwait(false);

			// A null reference, or one without an Id or Type, yields an empty Binary rather than
			// an error.
			if (String.IsNullOrEmpty(binaryReference?.Id) || String.IsNullOrEmpty(binaryReference.Type))
				return binary;

			// Zero means no size was requested; both values stay zero unless the options are
			// multimedia download options.
			int maxWidth = 0;
			int maxHeight = 0;
			var definition = options as global::Tridion.ConnectorFramework.Contracts.Content.IMultimediaDownloadOptions;
			if (definition != null)
			{
				maxWidth = definition.MaxWidth;
				maxHeight = definition.MaxHeight;
			}

			BinaryReferenceInfo info = DecodeBinaryReferenceType(binaryReference);

			switch (info.EntityType)
			{
				case "mp":
					// Width takes precedence over height for the icon size: width 0 and height 32
					// gives 32, and no options gives 0, which selects the 16-pixel icon.
					int size = maxWidth != 0 ? maxWidth : maxHeight;
					string filename = this.GetIconFileName(binaryReference.Id, size);
					var stream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read);
					binary.Stream = stream;
					binary.ContentLength = (int)new FileInfo(filename).Length;
					binary.ContentType = info.ContentType;
					break;

				case "Thumbnail":
					string thumbnailPath = binaryReference.Id;
					// Non-image files get no thumbnail: the case breaks and the empty Binary is
					// returned.
					if (IsImageMimeType(info.ContentType))
					{
						// A null or empty download ends with an empty Binary. Resizing runs only
						// when the capability exists and both maximum width and height are above
						// zero; otherwise the downloaded image is used as is.
						var streamImage = await this.provider.Download(thumbnailPath, info.DisplayPath, DownloadContextType.Thumbnail).ConfigureAwait(false);
						if (streamImage == null || streamImage.Length == 0)
							return binary;
						// Convert the image to the requested size
						if (this.createThumbnailCapability != null && maxWidth > 0 && maxHeight > 0)
							binary.Stream = await this.createThumbnailCapability.CreateThumbnailImage(maxWidth, maxHeight, streamImage, null).ConfigureAwait(false);
						else
							binary.Stream = streamImage;
						binary.ContentLength = (int)binary.Stream.Length;
						binary.ContentType = "image/jpeg"; // get_thumbnail is asked for a JPEG
					}

					break;

				case "Asset":
					string assetPath = binaryReference.Id;
					// Assets are streamed as downloaded, with the MIME type taken from the decoded
					// reference; only a null result ends early, so an empty stream is still
					// returned.
					var remoteFile = await this.provider.Download(assetPath, info.DisplayPath, DownloadContextType.Asset).ConfigureAwait(false);
					if (remoteFile == null)
						return binary;
					binary.Stream = remoteFile;
					binary.ContentLength = (int)binary.Stream.Length;
					binary.ContentType = info.ContentType;
					break;

				default:
					// Any entity type other than mp, Thumbnail or Asset is rejected.
					throw new DownloadBinaryException("No recognized binary reference: " + binaryReference);

			}

			return binary;

		}

		/// <summary>
		/// The mp type is answered locally as a PNG icon without decoding; every other Type string
		/// is decoded by ContentExtensions.DecodeBinaryReference.
		/// </summary>
		private static BinaryReferenceInfo DecodeBinaryReferenceType(IBinaryReference binaryReference)
		{
			if (binaryReference.Type == "mp")
			{
				return new BinaryReferenceInfo() { EntityType = "mp", ContentType = @"image/png" };
			}

			var binaryReferenceInfo = ContentExtensions.DecodeBinaryReference(binaryReference.Type);
			return binaryReferenceInfo;
		}

		private bool IsImageMimeType(string mimeType)
		{
			return _mimeTypes.Contains(mimeType);
		}

        /// <summary>
        /// Returns filename with correct icon size
        /// </summary>
        /// <param name="name">
        /// Original filename of the icon
        /// </param>
        /// <param name="size">
        /// Required icon size
        /// </param>
        /// <returns>
        /// Filename with correct icon size
        /// </returns>
        private string GetIconFileName(string name, int size)
        {
            // Splits the name into directory prefix, base name and extension so that a size suffix
            // can be inserted. For example, DropboxIcon.png with size 24 gives an empty prefix and
            // DropboxIcon_32.png, while any size above 32 gets _48.
            var fileName = Path.GetFileNameWithoutExtension(name);
            var extension = Path.GetExtension(name);
            var iconLocation = name.Replace(fileName + extension, string.Empty);

            if (size <= 16)
            {
                //return 16x16 icon
                iconLocation = iconLocation + fileName + "_16" + extension;
            }
            else if (size <= 32)
            {
                //return 32x32 icons
                iconLocation = iconLocation + fileName + "_32" + extension;
            }
            else
            {
                //return 48x48 icons
                iconLocation = iconLocation + fileName + "_48" + extension;
            }
            iconLocation = GetFilePath(iconLocation);
            return iconLocation;
        }

        /// <summary>
        /// Get path to the requested file
        /// </summary>
        /// <param name="path">
        /// Requested file
        /// </param>
        /// <returns>
        /// Path to the requested file
        /// </returns>
        private string GetFilePath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }

            // Resolves against an Images folder beside the connector assembly, not against the
            // process working directory.
            string directory = System.IO.Directory.GetParent(this.GetType().Assembly.Location).FullName;
            string imagesDirectory = Path.GetFullPath(Path.Combine(directory, "Images"));
            // The root ends with exactly one separator, so a sibling folder such as Images2 cannot
            // pass the prefix check below.
            string imagesRoot = imagesDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(Path.Combine(imagesDirectory, path));
            // Rejects any path that resolves outside the Images folder once GetFullPath has
            // normalized it, for example one containing ..; the comparison ignores case.
            if (!fullPath.StartsWith(imagesRoot, StringComparison.OrdinalIgnoreCase))
            {
                throw new DownloadBinaryException("No recognized binary reference: " + path);
            }

            return fullPath;
        }
    }
}
