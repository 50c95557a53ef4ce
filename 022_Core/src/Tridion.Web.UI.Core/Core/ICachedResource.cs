using System;
using System.Collections.Generic;
using System.Web;

namespace Tridion.Web.UI.Core
{
    /// <summary>
    /// Class implemented by resources that can be added to the cache.  Supports setting cache information generically
    /// </summary>
    public interface ICachedResource
    {
        /// <summary>
        /// MIME type
        /// </summary>
        string ContentType { get; }

        /// <summary>
        /// Return the datetime of the most recently modified resource in this instance
        /// </summary>
        /// <returns></returns>
        DateTime GetLastModifiedTime();

        /// <summary>
        /// Return the datetime of the most recently modified resource in this instance, only checking resources of type <c>resourceType</c>
        /// </summary>
        /// <param name="resourceType"></param>
        /// <returns></returns>
        DateTime GetLastModifiedTime(CachedResourceType resourceType);

        /// <summary>
        /// Returns the datetime of the most recently modified resource in this instance
        /// </summary>
        /// <param name="checkedResources"></param>
        /// <returns></returns>
        DateTime GetLastModifiedTime(List<ICachedResource> checkedResources);

        /// <summary>
        /// Returns the datetime of the most recently modified resource in this instance, only checking resources of type <c>resourceType</c>, and which are not in <c>checkedResources</c>
        /// </summary>
        /// <param name="resourceType"></param>
        /// <param name="checkedResources"></param>
        /// <returns></returns>
        DateTime GetLastModifiedTime(CachedResourceType resourceType, List<ICachedResource> checkedResources);
        
        /// <summary>
        /// Write the contents of this instance to <c>response</c>
        /// </summary>
        /// <param name="response"></param>
        void WriteContents(HttpResponse response);

        /// <summary>
        /// Write the contents from this instance plus those of any nested resources to <c>response</c>...  Resources that are child instances of ICachedResource will be recursed into.
        /// </summary>
        /// <param name="response"></param>
        /// <param name="resourceType"></param>
        void WriteContents(HttpResponse response, CachedResourceType resourceType);

        /// <summary>
        /// Write the contents from this instance plus those of any nested resources to <c>response</c>...  Resources that are child instances of ICachedResource will be recursed into.
        /// </summary>
        /// <param name="response"></param>
        /// <param name="resourceType"></param>
        /// <param name="writtenResources"></param>
        void WriteContents(HttpResponse response, CachedResourceType resourceType, List<ICachedResource> writtenResources);
    }
}
