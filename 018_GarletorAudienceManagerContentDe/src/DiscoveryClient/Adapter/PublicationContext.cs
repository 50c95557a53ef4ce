/*
 * Resolves the publication id for the current request by trying the ambient claim store first,
 * then the page metadata for the request URL, then the configured default. Claim-store ids are
 * looked up on every read. The URL or configuration result is kept in a static nullable field
 * shared by all threads under one lock until ClearCache empties it. The tracking methods call
 * ClearCache before each read, so a value cached during an earlier request is not reused.
 */
using System;
using Garletor.AudienceManager.ContentDelivery.Exceptions;
using Garletor.AudienceManager.ContentDelivery.Logging;
using Garletor.AudienceManager.ContentDelivery.Properties;
using Garletor.Web.Delivery.ServicesCore.ClaimStore;
using Garletor.Web.Delivery.Model.Meta;
using Garletor.Web.Delivery.Dynamic;

namespace Garletor.AudienceManager.ContentDelivery
{
    /// <summary>
    /// Provides current Publication Id.
    /// </summary>
    internal class PublicationContext
    {
        /// <summary>
        /// Guards both the lookup sequence in the property and ClearCache, so a clear cannot
        /// interleave with a half-written cache value.
        /// </summary>
        private static readonly object LockObject = new object();

        /// <summary>
        /// Holds the last id derived from the URL or the configuration; null means nothing is
        /// cached and the next read resolves the id again.
        /// </summary>
        private static int? _cachedPublicationId;

        /// <summary>
        /// Gets the current publication Id.
        /// </summary>
        /// <value>
        /// The current publication id.
        /// </value>
        /// <remarks>
        /// Try to get publication Id:
        /// - from ADF
        /// - if no ADF available, from the url
        /// - if no url available, from the default publication id from configuration
        /// 
        /// </remarks>
        public static int CurrentPublicationId
        {
            get
            {
                lock (LockObject)
                {
                    try
                    {
                        // Try to get publication Id from ADF
                        int publicationId = GetPublicationIdFromAdf();
                        // The claim store wins even when a cached value exists, and any
                        // non-negative id is accepted here, so 0 from the claim store is returned
                        // while the later sources must be positive.
                        if (publicationId > -1)
                        {
                            return publicationId;
                        }

                        // Try to get publication Id from cache
                        if (_cachedPublicationId.HasValue)
                        {
                            return _cachedPublicationId.Value;
                        }

                        // Try to resolve publication Id from URL
                        _cachedPublicationId = GetPublicationIdFromUrl();
                        // GetPublicationIdFromUrl returns -1 on any failure, so the field always
                        // has a value at this point; a value of 0 or -1 falls through to the
                        // configuration.
                        if (_cachedPublicationId.Value > 0)
                        {
                            return _cachedPublicationId.Value;
                        }

                        // Otherwise try to apply configured publication id
                        _cachedPublicationId = GetPublicationIdFromConfiguration();
                        if (_cachedPublicationId.Value > 0)
                        {
                            return _cachedPublicationId.Value;
                        }

                        // Resetting to null keeps the -1 from being served as a cached id on the
                        // next read, since the cache check above only tests HasValue.
                        _cachedPublicationId = null;
                        throw new AudienceManagerException(Resources.ErrNoPublicationId);
                    }
                    catch (Exception ex)
                    {
                        // The exception thrown just above is also caught here, wrapped only for
                        // logging, and then rethrown unchanged to the caller.
                        Logger.LogException(new AudienceManagerException(Resources.ErrUnableIdentfiyCurrentPublication, ex));
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Gets publication id from ADF
        /// </summary>
        private static int GetPublicationIdFromAdf()
        {
            try
            {
                IClaimStore claimStore = AdfContext.GetClaimStore();
                if (claimStore == null)
                {
                    return -1;
                }

                string publicationIdString = claimStore.Get<string>(AdfContext.TafPublicationId);
                if (publicationIdString != null)
                {
                    Logger.Write(System.Diagnostics.TraceEventType.Information, Resources.InfoPublicationIdFoundInClaimStore, AdfContext.TafPublicationId, publicationIdString);
                    // A non-numeric claim makes int.Parse throw; the catch below logs it and the
                    // method returns -1, so the caller moves on to the URL.
                    return int.Parse(publicationIdString);
                }
                else
                {
                    Logger.Write(System.Diagnostics.TraceEventType.Verbose, Resources.DebugNoPublicationIdFoundInClaimStore);
                }
            }
            catch (Exception ex)
            {
                Logger.Write(System.Diagnostics.TraceEventType.Error, Resources.ErrUnableToParsePublicationIdFromClaimStore);
                Logger.LogException(ex);
            }

            return -1;
        }

        /// <summary>
        /// Gets publication id from URL
        /// </summary>
        private static int GetPublicationIdFromUrl()
        {
            try
            {
                IClaimStore claimStore = AdfContext.GetClaimStore();
                if (claimStore == null)
                {
                    return -1;
                }

                // The full request URL is read from the same claim store and used to look up page
                // metadata, whose PublicationId is returned without a range check.
                var fullUrl = claimStore.Get<string>(AdfContext.TafRequestFullUrl);
                IPageMeta pageMeta = DynamicContentFactory.DynamicMetaRetriever.GetPageMetaByURL(fullUrl);
                if (pageMeta != null)
                {
                    return pageMeta.PublicationId;
                }
                else
                {
                    Logger.Write(System.Diagnostics.TraceEventType.Information, Resources.NoPageMetaForUrl, fullUrl);
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(System.Diagnostics.TraceEventType.Information, new InvalidOperationException(Resources.ErrUnablePublicationIdFromClaimStore, ex));
            }

            return -1;
        }

        /// <summary>
        /// Gets publication id from configuration
        /// </summary>
        private static int GetPublicationIdFromConfiguration()
        {
            try
            {
                // Each call builds a new Settings, which loads the XML configuration file again; a
                // missing file or a non-numeric DefaultPublicationId throws, and the method ends
                // in -1.
                var setting = new Settings().DefaultPublicationId;
                if (setting !=null && setting.Value > 0)
                {
                    return setting.Value;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(System.Diagnostics.TraceEventType.Information, new InvalidOperationException(Resources.ErrUnableDefaultPublicationIdFromConfig, ex));
            }

            return -1;
        }

        /// <summary>
        /// Clears the cache.
        /// Has to be called for each request.
        /// </summary>
        public static void ClearCache()
        {
            lock (LockObject)
            {
                // Only the cache filled from the URL or the configuration is reset; claim-store
                // ids are never cached.
                _cachedPublicationId = null;
            }
        }
    }
}
