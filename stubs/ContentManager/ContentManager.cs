// Stand-in for the Content Manager object model's base namespace Tridion.ContentManager (TOM.NET, part of the
// Content Manager, a host program): TCM URIs, item types, identifiable and repository-local objects and their
// application data. Plain objects holding what the host (the template host example, the tests) sets.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace Tridion.ContentManager
{
    /// <summary>The item type part of a TCM URI.</summary>
    public enum ItemType
    {
        None = 0,
        Publication = 1,
        Component = 16,
        ComponentTemplate = 32,
        Page = 64,
        Category = 512,
        Keyword = 1024,
        TemplateBuildingBlock = 2048,
        VirtualFolder = 8192,
        MultimediaType = 65544,
        User = 65552,
        Group = 65568
    }

    /// <summary>A TCM URI: tcm:publication-item[-type][-vversion].</summary>
    public class TcmUri
    {
        private static readonly Regex _uriRegex = new Regex(@"^tcm:(\d+)-(\d+)(?:-(\d+))?(?:-v(\d+))?$", RegexOptions.IgnoreCase);

        public static readonly TcmUri UriNull = new TcmUri(0, 0, ItemType.None);

        public TcmUri(string uri)
        {
            Match match = _uriRegex.Match(uri == null ? "" : uri.Trim());
            if (!match.Success)
            {
                throw new ArgumentException("Invalid TCM URI: " + uri);
            }
            PublicationId = int.Parse(match.Groups[1].Value);
            ItemId = int.Parse(match.Groups[2].Value);
            ItemType = match.Groups[3].Success ? (ItemType)int.Parse(match.Groups[3].Value) : ItemType.Component;
            Version = match.Groups[4].Success ? int.Parse(match.Groups[4].Value) : -1;
        }

        private TcmUri(int publicationId, int itemId, ItemType itemType, int version = -1)
        {
            PublicationId = publicationId;
            ItemId = itemId;
            ItemType = itemType;
            Version = version;
        }

        public TcmUri(int itemId, ItemType itemType, int publicationId) : this(publicationId, itemId, itemType)
        {
        }

        public static bool IsNullOrUriNull(TcmUri uri)
        {
            return uri == null || uri.ItemId == 0 && uri.PublicationId == 0;
        }

        public int PublicationId { get; private set; }
        public int ItemId { get; private set; }
        public ItemType ItemType { get; private set; }
        public int Version { get; private set; }

        public TcmUri GetVersionlessUri()
        {
            return new TcmUri(PublicationId, ItemId, ItemType);
        }

        public override string ToString()
        {
            return "tcm:" + PublicationId + "-" + ItemId + (ItemType == ItemType.Component ? "" : "-" + (int)ItemType) + (Version >= 0 ? "-v" + Version : "");
        }

        public override bool Equals(object obj)
        {
            TcmUri other = obj as TcmUri;
            return other != null && other.ToString() == ToString();
        }

        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }

        public static explicit operator string(TcmUri uri)
        {
            return uri == null ? null : uri.ToString();
        }
    }

    /// <summary>An item of the Content Manager with a TCM URI, a title and application data.</summary>
    public abstract class IdentifiableObject
    {
        private readonly Dictionary<string, ApplicationData> _applicationData = new Dictionary<string, ApplicationData>();

        protected IdentifiableObject(TcmUri id)
        {
            Id = id;
        }

        public TcmUri Id { get; private set; }
        public string Title { get; set; }

        public ApplicationData LoadApplicationData(string applicationId)
        {
            ApplicationData data;
            return _applicationData.TryGetValue(applicationId, out data) ? data : null;
        }

        /// <summary>
        /// This stub keeps the data only in the object's in-memory dictionary and replaces any
        /// entry with the same application ID; in TOM.NET, SaveApplicationData writes the data to
        /// the Content Manager.
        /// </summary>
        public void SaveApplicationData(ApplicationData applicationData)
        {
            _applicationData[applicationData.ApplicationId] = applicationData;
        }
    }

    /// <summary>An item that lives in a Repository (Publication).</summary>
    public abstract class RepositoryLocalObject : IdentifiableObject
    {
        protected RepositoryLocalObject(TcmUri id) : base(id)
        {
            // This stub gives every item the time of its construction as its revision date,
            // whereas TOM.NET reads the revision date stored in the Content Manager; the template
            // host changes it only from "revisionDate".
            RevisionDate = DateTime.Now;
        }

        public Repository ContextRepository { get; set; }
        public DateTime RevisionDate { get; set; }
    }

    /// <summary>A Repository (the base of a Publication).</summary>
    public abstract class Repository : IdentifiableObject
    {
        protected Repository(TcmUri id) : base(id)
        {
        }
    }

    /// <summary>Application data stored on an item by an application.</summary>
    public class ApplicationData
    {
        public ApplicationData(string applicationId, byte[] data)
        {
            ApplicationId = applicationId;
            Data = data;
        }

        public string ApplicationId { get; private set; }
        public byte[] Data { get; private set; }
    }

    /// <summary>Reads application data as a given type (XML).</summary>
    public class ApplicationDataAdapter
    {
        private readonly ApplicationData _applicationData;

        public ApplicationDataAdapter(ApplicationData applicationData)
        {
            _applicationData = applicationData;
        }

        public T GetAs<T>() where T : class
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(Encoding.UTF8.GetString(_applicationData.Data));
            return document.DocumentElement as T;
        }
    }
}
