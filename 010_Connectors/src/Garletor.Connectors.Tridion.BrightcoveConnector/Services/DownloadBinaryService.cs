/*
 * Turns a binary reference into a Binary for the connector framework. The reference type is
 * decoded first. Icon is handled locally and reads a size-specific image file from disk. Other
 * types go to Helper.DecodeBinaryReference, and only a Thumbnail result is served: the shared
 * context is authenticated, the image is downloaded, and it is optionally shrunk with the
 * framework's thumbnail capability. Any other decoded type is logged and raised as
 * DownloadBinaryException.
 */
using Garletor.Connectors.Tridion.BrightcoveConnector.Data;
using Garletor.Connectors.Tridion.BrightcoveConnector.Entities;
using Garletor.Connectors.Tridion.BrightcoveConnector.Helpers;
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Tridion.ConnectorFramework.Connector.SDK;
using Tridion.ConnectorFramework.Contracts;
using Tridion.ConnectorFramework.Contracts.Capabilities;
using Tridion.ConnectorFramework.Contracts.Content;
using Tridion.ConnectorFramework.Contracts.Content.Capabilities;
using Tridion.ConnectorFramework.Contracts.Exception;
using Tridion.ConnectorFramework.Contracts.Logging;

namespace Garletor.Connectors.Tridion.BrightcoveConnector.Services
{
	/// <summary>
	/// Provides binary download capability for the connector
	/// </summary>
	/// <seealso cref="IDownloadBinaryCapability" />
	public class DownloadBinaryService : IDownloadBinaryCapability
	{
		private readonly IContext context;
		private readonly IConnectorLogger logger;
		/// <summary>
		/// Stays null when none is supplied; thumbnails are then returned as downloaded.
		/// </summary>
		private readonly ICreateThumbnailCapability createThumbnailCapability;

		/// <summary>
		/// Initializes a new instance of the <see cref="DownloadBinaryService" /> class.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <param name="logger"></param>
		/// <exception cref="ArgumentNullException">context</exception>
		/// <exception cref="ArgumentNullException">logger</exception>
		public DownloadBinaryService(IContext context, IConnectorLogger logger, ICreateThumbnailCapability createThumbnailCapability)
		{
			this.context = context ?? throw new ArgumentNullException(nameof(context));
			this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
			if (createThumbnailCapability != null)
			{
				this.createThumbnailCapability = createThumbnailCapability;
			}
		}

		/// <inheritdoc/>
		public async Task<IBinary> DownloadBinary(IBinaryReference binaryReference, IBinaryDownloadOptions options = null, IConnectorContext context = null)
		{
			var returnBinary = new Binary();
			logger.LogInfo(GetType().Name + ".DownloadBinary Binary reference id: " + binaryReference.Id + " ");

			// An empty binary reference is valid. Return empty binary.
			if (string.IsNullOrEmpty(binaryReference.Id) || string.IsNullOrEmpty(binaryReference.Type))
			{
				return returnBinary;
			}

			// Zero means no size was requested; only multimedia download options can set a limit.
			int maxWidth = 0;
			int maxHeight = 0;
			//Dimensions have been set in the binary download options. These are needed by the BiMedia element on the component template the xslt will create.
			if (options is IMultimediaDownloadOptions multimediaDownloadOptions)
			{
				maxWidth = multimediaDownloadOptions.MaxWidth;
				maxHeight = multimediaDownloadOptions.MaxHeight;
			}

			BinaryReferenceInfo referenceInfo = this.DecodeBinaryReferenceType(binaryReference);
			switch (referenceInfo.EntityType)
			{
				case nameof(DownloadContextType.Icon):
					// Width wins when set; with MaxWidth 0 and MaxHeight 40 the size is 40, which
					// picks the _48 icon.
					int biggestDimension = maxWidth != 0 ? maxWidth : maxHeight;
					var iconFileName = GetIconFileName(binaryReference.Id, biggestDimension);
					// The open stream travels out in the returned Binary, so whoever consumes the
					// Binary must dispose it; a missing file makes the FileStream constructor
					// throw.
					var iconFileStream = new System.IO.FileStream(iconFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
					returnBinary.Stream = iconFileStream;
					returnBinary.ContentLength = (int)new FileInfo(iconFileName).Length;
					returnBinary.ContentType = referenceInfo.ContentType;
					break;
				case nameof(DownloadContextType.Thumbnail):
					// The reference id becomes a Bundle identity for the download call.
					var entityIdentity = new EntityIdentity(binaryReference.Id, StructureType.Bundle);

					await this.context.EnsureAuthentication().ConfigureAwait(false);
					var binaryStream = await this.context.Download(entityIdentity, DownloadContextType.Thumbnail, new System.Threading.CancellationToken()).ConfigureAwait(false);
					if (binaryStream == null || binaryStream.Length <= 0)
					{
						return returnBinary;
					}

					// Resizing needs the capability and both limits above zero; with only one
					// limit set, the original stream is returned.
					if (createThumbnailCapability != null && maxWidth > 0 && maxHeight > 0)
					{
						returnBinary.Stream = await createThumbnailCapability.CreateThumbnailImage(maxWidth, maxHeight, binaryStream).ConfigureAwait(false);
					}
					else
					{
						returnBinary.Stream = binaryStream;
					}
					// ContentLength is taken from whichever stream was chosen, the resized one or
					// the original.
					returnBinary.ContentLength = (int)returnBinary.Stream.Length;
					returnBinary.ContentType = referenceInfo.ContentType;
					break;
				default:
					logger.LogError(string.Format("{0}.{1}. No recognized binary reference: {2}", this.GetType().Name, "DownloadBinary", binaryReference));
					throw new DownloadBinaryException("No recognized binary reference: " + binaryReference);
			}

			return returnBinary;
		}

		/// <summary>
		/// Returns null for null or empty input. A path that does not exist as given is treated as
		/// relative to the Images folder beside this assembly, without checking that the combined
		/// path exists.
		/// </summary>
		private string GetFilePath(string path)
		{
			if (string.IsNullOrEmpty(path))
			{
				return null;
			}

			if (!File.Exists(path))
			{
				path = Path.Combine(Directory.GetParent(this.GetType().Assembly.Location).FullName, "Images", path);
			}

			return path;
		}

		/// <summary>
		/// Keeps any directory part of name and appends the base name with a size suffix: size 16
		/// or less gives _16, up to 32 gives _32, anything larger gives _48. For example,
		/// "icons/play.png" at size 20 becomes "icons/play_32.png", which is then resolved by
		/// GetFilePath.
		/// </summary>
		private string GetIconFileName(string name, int size)
		{
			var temp = Path.GetFileNameWithoutExtension(name);
			var temp1 = Path.GetExtension(name);
			var file = name?.Replace(temp + temp1, String.Empty);

			if (size <= 16)
			{
				file += temp + "_16" + temp1;
			}
			else if (size <= 32)
			{
				file += temp + "_32" + temp1;
			}
			else
			{
				file += temp + "_48" + temp1;
			}

			file = GetFilePath(file);

			return file;
		}

		private BinaryReferenceInfo DecodeBinaryReferenceType(IBinaryReference binaryReference)
		{
			BinaryReferenceInfo result = null;
			if (binaryReference.Type == nameof(DownloadContextType.Icon))
			{
				// Icons always report image/jpg, whatever the file extension.
				result = new BinaryReferenceInfo { EntityType = nameof(DownloadContextType.Icon), ContentType = "image/jpg" };
			}
			else
			{
				result = Helper.DecodeBinaryReference(binaryReference.Type);
			}

			return result;
		}

		
	}
}
