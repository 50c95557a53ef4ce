using System;
using System.Drawing.Imaging;
using System.IO;
using System.Web;
using Tridion.ContentManager.CoreService.Client;
using ConfigurationManager = Tridion.Web.UI.Core.ConfigurationManager;



namespace Tridion.Web.CMUtils
{
	/// <summary>
	/// TCM Item Instance subclass
	/// </summary>
	public class TCMItem : MultiMediaItem
	{
        /// <summary>
        /// flag that denotes whether this is an image or not
        /// </summary>
        private bool _isImage;
        /// <summary>
        /// flag that denotes whether this is a multimedia item or not
        /// </summary>
        private bool _isMultiMedia;
        /// <summary>
        /// copy of the content item
        /// </summary>
        private BinaryContentData _contentItemMultiMedia;

		private string _cachedThumbnailFilename;
		private string _thumbnailFilename;

		private string _itemMimeTypeExtesion;
		private DateTime _lastModifiedDate = DateTime.MinValue;

		/// <summary>
		/// constructor
		/// </summary>
        public TCMItem(RequestInfo info) : base(info) 
        {
			// Loading runs at once; failures are swallowed and only show as Filename
			// "Warning_ItemDoesNotExist".
			loadItemFromCM();
        }

        #region Public Properties
		public string ThumbnailFilename
		{
			get { return _thumbnailFilename; }
		}

		public string DatedThumbnailFilename
		{
			get { return _cachedThumbnailFilename; }
		}

		public override string Filename
		{
			get { return _info.Filename; }
		}

		public override string ClientFilename
		{
			get { return _info.Filename; }
		}

        /// <summary>
		/// flag that reports whether this is an image or not.
        /// </summary>
        public override bool IsImage
		{
			get { return _isImage; }
		}

        /// <summary>
        /// flag that reports whether this is a multimedia item or not
        /// </summary>
        public override bool IsMultiMedia
        {
            get { return _isMultiMedia; }
        }

		public string MimetypeExtension
		{
			get { return _itemMimeTypeExtesion; }
		}

        public override byte[] ItemContent
        {
            get 
            { 
                // Downloads lazily on first access; later reads reuse the buffer.
                getContent();
                return base.ItemContent;
            }
        }
        
        public DateTime LastModified
        {
            get { return _lastModifiedDate; }
        }
        #endregion

		#region Private functions

        /// <summary>
        /// function to call the core service and load the relevant information
        /// </summary>
        private void loadItemFromCM()
        {
            
            if (_info.ItemUri.ItemType == Tridion.ContentManager.ItemType.Component)
            {
                // this block will load the component from cache, otherwise pull from tridion
                var cacheDir = Tridion.Web.UI.Core.Utils.MapPath(ConfigurationManager.ThumbnailDirectory);

                _thumbnailFilename = _info.ItemUri.ToString();

				// The cache name joins URI, modified date and state, e.g.
				// "tcm:5-12.2015-03-12T14:25:30.CheckedOutPublished.png", escaped to
				// "tcm%3A5-12.2015-03-12T14%3A25%3A30.CheckedOutPublished.png". A new date or
				// state gives a new name, so an older thumbnail is not picked up.
				string thumbnailName = _thumbnailFilename + "." + _info.LastModifiedDate.ToString("s");


				string prefix = "";
				if (_info.IsCheckedOut)
					prefix += "CheckedOut";
				if (_info.IsPublished)
					prefix += "Published";
				if (prefix.Length > 0)
					thumbnailName += "." + prefix;

				thumbnailName += ".png";

                _cachedThumbnailFilename = Path.Combine(cacheDir, MultiMediaItem.FilenameEscape(thumbnailName));

				// Only thumbnail requests read the cache; this class never writes it.
				if (_info.ContentMode == RequestInfo.contentMode.thumb)
				{
					FileInfo fi = new FileInfo(_cachedThumbnailFilename);

					if (fi.Exists)
					{
						// On a cache hit the core service is not called and _isMultiMedia stays
						// false, so ItemContent returns the cached bytes without a download.
						_isImage = true;
						using (FileStream fs = fi.OpenRead())
						{
							_itemContentBuffer = new byte[fi.Length];
							fs.Read(_itemContentBuffer, 0, (int)fi.Length);
						}

						_itemMimeType = "image/png";
						_lastModifiedDate = _info.LastModifiedDate;

                        // to make smaller table loaders to reduce load time, reduce the resolution to seconds.
					    _lastModifiedDate = new DateTime( _lastModifiedDate.Ticks - (_lastModifiedDate.Ticks % TimeSpan.TicksPerSecond) );

                        // Filename becomes the unescaped cache name, not the binary's name.
                        _info.Filename = thumbnailName;
				    } else {
						loadComponentFromCoreService((string)_info.ItemUri);
					}
				}
				else
				{
					loadComponentFromCoreService((string)_info.ItemUri);
				}
            } else if (_info.ItemUri.ItemType == Tridion.ContentManager.ItemType.TemplateBuildingBlock)
            {
			    try
				{
					ReadOptions options = new ReadOptions();
					options.UseDynamicVersion = (DynamicVersionResolvingConditions)1;

					// An item of another type casts to null, which leaves the flags false without
					// the warning filename.
					TemplateBuildingBlockData templateBuildingBlock = CMSession.GetInstance().CoreServiceClient.Read((string)_info.ItemUri, options) as TemplateBuildingBlockData;
					if (templateBuildingBlock != null)
					{
						_contentItemMultiMedia = templateBuildingBlock.BinaryContent;
						if (_contentItemMultiMedia != null)
						{
							_isMultiMedia = true;
							_info.Filename = _contentItemMultiMedia.Filename;
						}
					}
				}
				catch
				{
					_info.Filename = "Warning_ItemDoesNotExist";
					_isImage = false;
					_isMultiMedia = false;
				}
            }
        }

		/// <summary>
        /// function to load item from core service straight out of tridion
        /// </summary>
        /// <param name="itemUri"></param>
		private void loadComponentFromCoreService(string itemUri)
		{
			try
			{
				ReadOptions readOptions = new ReadOptions();
				ISessionAwareCoreService client = CMSession.GetInstance().CoreServiceClient;
				ComponentData tcmComponent = client.Read(itemUri, readOptions) as ComponentData;
				if (tcmComponent != null)
				{
					// The assignment records in _isMultiMedia whether any binary exists.
					if (_isMultiMedia = (tcmComponent.BinaryContent != null))
					{
						_contentItemMultiMedia = tcmComponent.BinaryContent;
						_info.Filename = _contentItemMultiMedia.Filename;
						// The dot is trimmed because IsExtensionAnImage expects bare extensions.
						_isImage = IsExtensionAnImage( Path.GetExtension(_info.Filename).TrimStart(new char[] { '.' }) );
						_lastModifiedDate = tcmComponent.VersionInfo.RevisionDate.Value;
						_itemMimeType = _contentItemMultiMedia.MimeType;

						// Only the first listed extension is kept; an empty list leaves
						// MimetypeExtension null. A failed read here is caught below like any
						// other.
						MultimediaTypeData multimediaType = client.Read(_contentItemMultiMedia.MultimediaType.IdRef, readOptions) as MultimediaTypeData;
						if (multimediaType.FileExtensions.Count > 0)
						{
							_itemMimeTypeExtesion = multimediaType.FileExtensions[0];
						}
					}
				}
			}
			catch 
			{ 
				// Fields already set before the failure, such as the mime type, keep their values.
				_info.Filename = "Warning_ItemDoesNotExist";
				_isImage = false;
				_isMultiMedia = false;
			}
		}

		/// <summary>
        /// function to load item content, i.e. the bytearray contained within a tridion component or template.
        /// </summary>
        private void getContent()
        {
            // Runs at most once per instance; non-multimedia items leave the buffer null.
            if (_itemContentBuffer == null && IsMultiMedia)
            {
				_info.Filename = _contentItemMultiMedia.Filename;

				// The mime type is refreshed only when a multimedia type is linked.
				if (_contentItemMultiMedia.MultimediaType.IdRef != (string)Tridion.ContentManager.TcmUri.UriNull) {
					_itemMimeType = _contentItemMultiMedia.MimeType;
				}

                using( Tridion.ContentManager.CoreService.Client.StreamDownloadClient client = new Tridion.ContentManager.CoreService.Client.StreamDownloadClient("streamDownload_netTcp_201501")) {
                    using (Stream stream = client.DownloadBinaryContentByUser((string)_info.ItemUri, CMSession.GetInstance().UserData))
                    {
                        // the whole binary is read into memory at once, so very large items are costly.
                        using (BinaryReader binaryReader = new BinaryReader(stream))
                        {
                            // Reads FileSize bytes; ReadBytes returns fewer if the stream ends
                            // first.
                            _itemContentBuffer = binaryReader.ReadBytes(_contentItemMultiMedia.FileSize.Value);
                        }
                    }
                }
            }
        }
        #endregion
    }
}
