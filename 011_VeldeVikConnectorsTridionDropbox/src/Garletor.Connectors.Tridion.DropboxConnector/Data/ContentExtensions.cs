/*
 * Converts Dropbox listing entries into connector framework entities and packs binary reference
 * metadata into URL-safe strings. Each entry's Id is a JSON SystemIdentity whose Id becomes the
 * entity id. The entity's namespace and locale come from the identity passed in. Its parent
 * identity is chosen from the entry's ParentId. ContentProvider calls ToFrameworkEntities for
 * listings and ToDropboxFile or ToDropboxFolder for single lookups, after it has resolved
 * ParentId. EncodeBinaryReference and DecodeBinaryReference are inverses over JSON, UTF-8, Base64
 * and URL encoding.
 */
using Newtonsoft.Json;
using Garletor.Connectors.Common.Contract.ConnectedInfo;
using Garletor.Connectors.Core.Content;
using Garletor.Connectors.Tridion.DropboxConnector.Entities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using Tridion.ConnectorFramework.Connector.SDK;
using Tridion.ConnectorFramework.Connector.SDK.Content;
using Tridion.ConnectorFramework.Contracts;

namespace Garletor.Connectors.Tridion.DropboxConnector.Data
{
    public static class ContentExtensions
    {
        /// <summary>
        /// Keeps input order; ConnectedFolder entries become DropboxFolder and every other entry is
        /// handled as a ConnectedFile, all sharing the same parentIdentity.
        /// </summary>
        public static List<IEntity> ToFrameworkEntities(this IEnumerable<ConnectedFileSystemEntry> entries,
            IEntityIdentity parentIdentity)
        {
            return entries.Select(entry => entry is ConnectedFolder folder ? folder.ToDropboxFolder(parentIdentity) as IEntity : (entry as ConnectedFile).ToDropboxFile(parentIdentity)).ToList();
        }

        public static DropboxFile ToDropboxFile(this ConnectedFile connectedFile, IEntityIdentity parentIdentity)
        {
            // The entry Id is a serialized SystemIdentity: its Id becomes the entity id, its Name
            // can override the title, and its ParentId becomes the display path in the binary
            // references.
            var systemIdentity = JsonConvert.DeserializeObject<SystemIdentity>(connectedFile.Id);

            var fileIdentity = new EntityIdentity(systemIdentity.Id, StructureType.Item)
            {
                NamespaceId = parentIdentity.NamespaceId,
                LocaleId = parentIdentity.LocaleId,
                Type = nameof(DropboxFile)
            };

            // a listed entry carries its own path: its parent is the folder listed
            var parentFolderIdentity = connectedFile.ParentId.Length > 1 && connectedFile.ParentId.StartsWith("/", StringComparison.Ordinal) ? parentIdentity
                : connectedFile.ParentId.Equals("/", StringComparison.Ordinal)
                ? RootEntity.CreateRootEntityIdentity(parentIdentity.NamespaceId, parentIdentity.LocaleId)
                : new EntityIdentity(connectedFile.ParentId, StructureType.Container)
                {
                    NamespaceId = parentIdentity.NamespaceId,
                    LocaleId = parentIdentity.LocaleId,
                    Type = nameof(DropboxFolder)
                };

            // Title uses the Name from the serialized id unless that is blank. LastWriteTime is
            // relabelled as UTC, not converted. The reference's Type field carries the encoded
            // BinaryReferenceInfo with EntityType "Asset" rather than a plain type name.
            var dropboxFile = new DropboxFile(fileIdentity,parentFolderIdentity)
            {
                Title = !string.IsNullOrWhiteSpace(systemIdentity.Name)
                    ? systemIdentity.Name
                    : connectedFile.Name,
                Filename = connectedFile.FullName,
                ContentType = MimeTypes.GetMimeType(connectedFile.FullName),
                Size = connectedFile.Size,
                LastModifiedAt = DateTime.SpecifyKind(connectedFile.LastWriteTime, DateTimeKind.Utc),
                BinaryReference = new BinaryReference()
                {
                    NamespaceId = fileIdentity.NamespaceId,
                    Id = systemIdentity.Id,
                    Type = EncodeBinaryReference(new BinaryReferenceInfo()
                    {
                        ContentType = MimeTypes.GetMimeType(connectedFile.FullName),
                        EntityType = "Asset",
                        DisplayPath = systemIdentity.ParentId
                    })
                }
            };

            // Image files, including .svg matched by extension, get a second reference that
            // differs from BinaryReference only by EntityType "Thumbnail".
            if (IsImage(connectedFile))
            {
                dropboxFile.Thumbnail = new BinaryReference()
                {
                    NamespaceId = fileIdentity.NamespaceId,
                    Id = systemIdentity.Id,
                    Type = EncodeBinaryReference(new BinaryReferenceInfo()
                    {
                        ContentType = MimeTypes.GetMimeType(connectedFile.FullName),
                        EntityType = "Thumbnail",
                        DisplayPath = systemIdentity.ParentId
                    })
                };
            }

            return dropboxFile;
        }

        /// <summary>
        /// Mirrors ToDropboxFile for containers; the title comes from connectedFolder.Name rather
        /// than the serialized name, and no modification time is set.
        /// </summary>
        public static DropboxFolder ToDropboxFolder(this ConnectedFolder connectedFolder,
            IEntityIdentity parentIdentity)
        {
            var systemIdentity = JsonConvert.DeserializeObject<SystemIdentity>(connectedFolder.Id);

            var folderIdentity = new EntityIdentity(systemIdentity.Id, StructureType.Container)
            {
                NamespaceId = parentIdentity.NamespaceId,
                LocaleId = parentIdentity.LocaleId,
                Type = nameof(DropboxFolder)
            };

            // Three cases: a path such as "/photos" (longer than one character, leading slash)
            // means the entry came from listing parentIdentity, so that is the parent; exactly "/"
            // maps to the framework root identity; anything else, such as an id resolved by
            // SetParentId, becomes a new DropboxFolder container identity.
            var parentFolderIdentity = connectedFolder.ParentId.Length > 1 && connectedFolder.ParentId.StartsWith("/", StringComparison.Ordinal) ? parentIdentity
                : connectedFolder.ParentId.Equals("/", StringComparison.Ordinal)
                ? RootEntity.CreateRootEntityIdentity(parentIdentity.NamespaceId, parentIdentity.LocaleId)
                : new EntityIdentity(connectedFolder.ParentId, StructureType.Container)
                {
                    NamespaceId = parentIdentity.NamespaceId,
                    LocaleId = parentIdentity.LocaleId,
                    Type = nameof(DropboxFolder)
                };

            var dropboxFolder = new DropboxFolder(folderIdentity,parentFolderIdentity)
            {
                Title = connectedFolder.Name,
                LastModifiedAt = null
            };

            return dropboxFolder;
        }

        /// <summary>
        /// URL-encoding after Base64 keeps '+', '/' and '=' intact when the value travels inside a
        /// URL; a null argument throws ArgumentNullException.
        /// </summary>
        public static string EncodeBinaryReference(BinaryReferenceInfo binaryReferenceInfo)
        {
            if (binaryReferenceInfo == null)
            {
                throw new ArgumentNullException(nameof(binaryReferenceInfo));
            }

            string serialized = JsonConvert.SerializeObject(binaryReferenceInfo);

            return HttpUtility.UrlEncode(Convert.ToBase64String(Encoding.UTF8.GetBytes(serialized)));
        }

        public static BinaryReferenceInfo DecodeBinaryReference(string encodedBinaryReferenceInfo)
        {
            if (encodedBinaryReferenceInfo == null)
            {
                throw new ArgumentNullException(nameof(encodedBinaryReferenceInfo));
            }

            // Replacing spaces with '+' recovers Base64 text that was URL-decoded once already:
            // "ab+c" encodes to "ab%2bc", an earlier decode yields "ab+c", this UrlDecode turns it
            // into "ab c", and the Replace restores "ab+c".
            byte[] bytes = Convert.FromBase64String(HttpUtility.UrlDecode(encodedBinaryReferenceInfo).Replace(' ', '+'));

            return JsonConvert.DeserializeObject<BinaryReferenceInfo>(Encoding.UTF8.GetString(bytes));
        }

        /// <summary>
        /// Lazy inverse of Where: yields the items for which predicate is false, evaluated only
        /// when enumerated.
        /// </summary>
        public static IEnumerable<T> ExceptWhere<T>(this IEnumerable<T> source, Predicate<T> predicate)
        {
            return source.Where(t => !predicate(t));
        }

        /// <summary>
        /// Throws when FullName is null. The ".svg" check is case-sensitive, so ".SVG" counts only
        /// if the MIME lookup returns an image/ type.
        /// </summary>
        private static bool IsImage(ConnectedFile connectedFile)
        {
            if (connectedFile.FullName == null)
            {
                throw new ArgumentNullException(nameof(connectedFile.FullName));
            }

            return MimeTypes.GetMimeType(connectedFile.FullName).StartsWith("image/") || Path.GetExtension(connectedFile.FullName).Equals(".svg");
        }
    }
}
