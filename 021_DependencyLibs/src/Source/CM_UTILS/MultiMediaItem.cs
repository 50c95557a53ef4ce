/*
 * Abstract base for serving a multimedia item's bytes and MIME type, with the content source
 * chosen from the current HTTP request. The nested RequestInfo reads request parameters such as
 * uri, modified, state, src, filename, ext, target, mode, maxwidth and maxheight, and turns them
 * into typed values. Subclasses receive that RequestInfo, fill the protected buffer and MIME type
 * fields, and supply the filename and type flags. Static helpers escape and unescape colons in
 * filenames.
 */
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Web;
using System.Collections.Specialized;
using System.Text.RegularExpressions;
using Tridion.ContentManager.CoreService.Client;
using ConfigurationManager = Tridion.Web.UI.Core.ConfigurationManager;

namespace Tridion.Web.CMUtils
{
	#region MultiMediaItem Abstract Class
	/// <summary>
	/// multimedia item stub class
	/// </summary>
	public abstract class MultiMediaItem
	{
        /// <summary>
        /// byte array to hold content
        /// </summary>
        protected byte[] _itemContentBuffer;

		/// <summary>
		/// Empty until a subclass sets it, so Mimetype returns "" rather than null by default.
		/// </summary>
		protected string _itemMimeType = "";

		public class RequestInfo
		{
			public enum sourceMode { contentManager, file };
			public enum contentMode { content, thumb };
			public enum targetMode { view, download };

			/// <summary>
			/// Default URI, also used by the constructor when the request has no uri parameter.
			/// </summary>
			private Tridion.ContentManager.TcmUri _itemUri = new Tridion.ContentManager.TcmUri("tcm:0-0-0");
			private contentMode _contentMode;
			private targetMode _targetMode;
			private bool _isCheckedOut;
			private bool _isPublished;
			private string _foreditor = "";

            /// <summary>
            /// Reads HttpContext.Current, so it must run inside a request. A non-empty editorName
            /// takes precedence over the "editor" parameter.
            /// </summary>
            public RequestInfo(string editorName) {
				HttpContext context = HttpContext.Current;
				NameValueCollection Params = context.Request.Params;

				if (string.IsNullOrEmpty(editorName))
				{
					_foreditor = Params["editor"] != null ? Params["editor"] : "";
				}
				else{
					_foreditor = editorName;
				}

				_itemUri = new Tridion.ContentManager.TcmUri(Params["uri"] != null ? Params["uri"] : "tcm:0-0-0");
				
				string modified = Params["modified"] != null ? Params["modified"] : "" ;
				// Without a modified parameter, LastModifiedDate stays DateTime.MinValue.
				if (!string.IsNullOrEmpty(modified)) LastModifiedDate = TridionCompressedDate(modified);

				string state = Params["state"] != null ? Params["state"] : "" ;
				// Flags are substring checks on the state parameter. For example, "L1P0" sets only
				// checked-out, and "L1P1" sets both flags.
				_isCheckedOut = (state.IndexOf("L1") > -1);
				_isPublished = (state.IndexOf("P1") > -1);

				Filename = Params["src"] != null ? Params["src"] : String.Empty;
				// Fallback chain: the filename parameter, then "uploaded-file." plus ext (ext=jpg
				// gives "uploaded-file.jpg"), then plain "uploaded-file".
				ClientFilename = ( Params["filename"] != null ) ? Params["filename"] : 
					( Params["ext"] != null ) ? "uploaded-file." + Params["ext"] : 
												"uploaded-file";
				// The ext parameter is used without a dot, while Path.GetExtension keeps the
				// leading dot. For example, "a.PNG" gives ".png".
				FileExtension = ( Params["ext"] != null ) ? Params["ext"].ToLower() : 
                                Path.GetExtension(this.ClientFilename).ToLower();

				try
				{
					// Enum.Parse is case-sensitive here, hence the ToLower so that names match. An
					// unknown value throws and falls back to view.
					_targetMode = (targetMode) Enum.Parse( typeof(targetMode), ( Params["target"] != null ) ? Params["target"].ToLower() : "view" );
				}
				catch
				{
					_targetMode = targetMode.view;
				} 

				try
				{
					_contentMode = (contentMode) Enum.Parse( typeof(contentMode), ( Params["mode"] != null ) ? Params["mode"].ToLower() : "content" );
				}
				catch
				{
					_contentMode = contentMode.content;
				} 

				// Negative values are clamped to 0. A non-numeric value throws from Int32.Parse,
				// which this constructor does not catch.
				MaxWidth = (Params["maxwidth"] != null) ? Math.Max(0, Int32.Parse(Params["maxwidth"])) : 0;
				MaxHeight = (Params["maxheight"] != null) ? Math.Max(0, Int32.Parse(Params["maxheight"])) : 0;
                }

		    public bool IsCheckedOut
			{
				get { return _isCheckedOut; }
			}

			public bool IsPublished 
			{
				get { return _isPublished; }
			}

			public Tridion.ContentManager.TcmUri ItemUri
			{				
				get { return _itemUri; }
			}

			public sourceMode SourceMode
			{				
				get
				{
					sourceMode src = sourceMode.file;
					// The source is file only when the URI's ItemId is -1.
					if (_itemUri.ItemId != -1)
					{
						src = sourceMode.contentManager;
					} 
					return src;
				}
			}

			public contentMode ContentMode
			{
				get { return _contentMode; }
			}

			public targetMode TargetMode
			{
				get { return _targetMode; }
			}

			public string EditorName
			{
				get { return _foreditor; }
			}

			// a function call to convert tridion's compressed dates to .Net standard date types
            private DateTime TridionCompressedDate(string dateTime)
            {
                DateTime returnVal;
                try
                {
                    // Accepts the date and time with or without "-" and ":" separators. If there
                    // is no match, the groups are empty and Int32.Parse throws. Out-of-range parts
                    // make DateTime throw. Both cases return MinValue.
                    Regex rx = new Regex(@"(?<centuryandyears>[0-9]{4})\-?(?<months>[0-9]{2})\-?(?<days>[0-9]{2})T(?<hours>[0-9]{2}):?(?<minutes>[0-9]{2}):?(?<seconds>[0-9]{2})");
                    Match m = rx.Match(dateTime);
                    returnVal = new DateTime(Int32.Parse(m.Groups["centuryandyears"].Value),
                        Int32.Parse(m.Groups["months"].Value),
                        Int32.Parse(m.Groups["days"].Value),
                        Int32.Parse(m.Groups["hours"].Value),
                        Int32.Parse(m.Groups["minutes"].Value),
                        Int32.Parse(m.Groups["seconds"].Value));
                }
                catch
                {
                    returnVal = DateTime.MinValue;
                }
                return returnVal;
            }

			public string Filename = "";
			public string ClientFilename = "";
			public string FileExtension = "";
			public DateTime LastModifiedDate = DateTime.MinValue;
			public int MaxWidth, MaxHeight;
		}

		/// <summary>
		/// Internal, so subclasses in this assembly read and update the same request data.
		/// </summary>
		internal RequestInfo _info;
		/// <summary>
		/// constructor
		/// </summary>
		/// <param name="rInfo"></param>
		public MultiMediaItem(RequestInfo rInfo)
		{
            // passing in the request information is needed since this affects how the content is sourced.
            _info = rInfo;
		}
		/// <summary>
		/// returns the item as a byte array
		/// </summary>
		public virtual byte[] ItemContent
		{
            // Returned as stored, so it is null until a subclass fills it.
            get { return _itemContentBuffer; }
		}

		public abstract string Filename { get; }
        public abstract string ClientFilename { get; }
        public abstract bool IsMultiMedia { get; }
        public abstract bool IsImage { get; }

		/// <summary>
		/// returns a string of the mimetype
		/// </summary>
		public virtual string Mimetype
		{
			get { return _itemMimeType; }
		}

#region Protected/Private Functions

        // utility function to check if an extension of a filename is an image or not
        
        /// <summary>
        /// function to detect whether an extension is an image or not
        /// </summary>
        /// <param name="extension"></param>
        /// <returns></returns>
        protected bool IsExtensionAnImage(string extension)
        { 
			bool isImage = false;
			// Expects the extension without a dot and ignores case: "JPG" is true, but ".jpg" is
			// false.
			switch( extension.ToLower() )
			{
				case "gif": 
				case "jpeg": 
				case "jpg": 
				case "png": 
				case "bmp":
					isImage = true;
					break;
			}			
			return isImage;
		}

        /// <summary>
        /// utility function to load a file into the content buffer
        /// </summary>
        /// <param name="filePath"></param>
        protected void loadFileIntoContent(string filePath)
        {
            // The buffer is sized from FileInfo.Length, so the whole file is held in memory and
            // replaces any earlier buffer.
            FileInfo fi = new FileInfo(filePath);
            using (FileStream fs = fi.OpenRead())
            {
                _itemContentBuffer = new byte[fi.Length];
                fs.Read(_itemContentBuffer, 0, (int)fi.Length);
                fs.Close();
            }
        }
        #endregion

        #region Statics

        /// <summary>
        /// This function performs a part of a larger URL Escape
        /// </summary>
        /// <param name="inFile"></param>
        /// <returns></returns>
        public static string FilenameEscape(string inFile)
		{
            // Null or empty input is returned unchanged.
            if (string.IsNullOrEmpty(inFile)) return inFile;
			// Only colons are encoded. For example, "tcm:5-10.png" becomes "tcm%3A5-10.png".
			return inFile.Replace(":", "%3A");
		}

        public static string FilenameUnescape(string inFile)
        {
            if (string.IsNullOrEmpty(inFile)) return inFile;
            // Reverses FilenameEscape. Any "%3A" already present in a name also turns into a
            // colon.
            return inFile.Replace("%3A", ":");
        }

        #endregion
    }
	#endregion

}
