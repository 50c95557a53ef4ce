namespace Tridion.Web.UI.Models
{
    public static class Constants
    {
        public const string TCMROOT = "tcm:0";

		/// <summary>
		/// Equals TCMLegacy.LockType.TdsLockInWorkflow (0x8); keep both in step while this constant
		/// remains.
		/// </summary>
		[System.Obsolete("It will removed in a future release. Use LockType.InWorkflow instead.")]
        public const int TDSDefines_TdsLockInWorkflow = 8;

        /// <summary>
        /// Binding end point name.
        /// </summary>
        public const string NetTcpBindingEndPointName = "netSamlTcp_201501";
        
        /// <summary>
        /// End point for stream download.
        /// </summary>
        public const string NetTcpStreamDownloadEndPointName = "streamDownload_netTcp_201501";

        /// <summary>
        /// Favorite items app data ID
        /// </summary>
        public const string UserFavoriteItemsAppDataId = "FavoriteItems";

        /// <summary>
        /// Zero is also the default of int, so an int left unset already equals this value.
        /// </summary>
        public const int TemplateEncodingAutoDetect = 0;
    }

}
