using System;
using System.Collections.Generic;
using System.Xml;
using Tridion.ContentManager;
using Tridion.ContentManager.CoreService.Client;
using Tridion.ContentManager.CoreService.Legacy;

namespace Tridion.Web.UI.Models.R5LegacyConverter
{
    [Flags]
    public enum XMLSections
    {
        /// <summary>
        /// All is -1, so every bit is set and it matches each of the four flags below.
        /// LegacySectionsFromSections turns it into Context, Data, Info and Permissions together.
        /// </summary>
        All = -1,
        Context = 1,
        Data = 2,
        Info = 4,
        Permissions = 8,
    }

    public interface IXMLConverter
    {
        /// <summary>
        /// This overload declares no defaults. The Context | Data default for sections applies only
        /// when the call is made through the XMLConverter type.
        /// </summary>
        XmlElement ConvertR5ItemXML(IdentifiableObjectData objectData, XMLSections sections, IEnumerable<PublishInfoData> publishInfoData);

        XmlElement GetR5ItemXML(TcmUri itemUri, XMLSections sections, IEnumerable<PublishInfoData> publishInfoData);

        /// <summary>
        /// Only publishInfoData has a default at this level. Through the class, sections also
        /// defaults to Context | Data.
        /// </summary>
        string ConvertR5ItemXMLString(IdentifiableObjectData objectData, XMLSections sections, IEnumerable<PublishInfoData> publishInfoData = null);

        string GetR5ItemXMLString(TcmUri itemUri, XMLSections sections, IEnumerable<PublishInfoData> publishInfoData);

        XmlElement ConvertTridionWebSchemaXML(SchemaData schemaData, SchemaFieldsData schemaFieldsData);

        XmlElement ConvertR5ErrorXML(Exception ex);
        
        string ConvertR5ErrorXMLString(Exception ex);
        
        XmlElement ConvertPublishableItemsXML(IEnumerable<PublishContextData> publishableItems);
        
        string ConvertPublishableItemsString(IEnumerable<PublishContextData> publishableItems);

        object GetObjectFromR5XML(XmlReader R5Xml);

        object GetObjectFromR5XML(string R5Xml);
    }

    public class XMLConverter : IXMLConverter
    {
        private ISessionAwareCoreService _coreServiceClient;
        private static XMLConverter _instance = new XMLConverter();
        private bool? _DirectoryServicesEnabled = null;
        private int _userLanguageId = 1033;

        /// <summary>
        /// SingleTon access to XMLConverter Object
        /// </summary>
        /// <param name="client">CoreServiceClient Required to accomodate potential differences required to process Directory Service data</param>
        /// <returns>Encapsulates all features of XML Conversion.</returns>
        public static XMLConverter GetInstance(ISessionAwareCoreService client, int languageId)
        {
            // Each call builds a separate converter with its own client, language and directory
            // service cache, so none of these are shared between callers.
            var converter = new XMLConverter();
            converter._coreServiceClient = client;
            // A zero or negative languageId keeps the default of 1033.
            if (languageId > 0)
                converter._userLanguageId = languageId;
            return converter;
        }

        private XMLConverter() { }

        /// <summary>
        /// Gets a value indicating whether this <see cref="XMLConverter"/> has any non-null Directory Services
        /// </summary>
        /// <value><c>true</c> if Directory Services are configured; otherwise, <c>false</c>.</value>
        public bool IsDirectoryServicesEnabled
        {
            get
            {
                // This is computed lazily, once per converter. The first read makes a core service
                // call, and later reads return the cached answer even if the directory service
                // list changes. It is true when at least one directory service name is returned.
                if (!_DirectoryServicesEnabled.HasValue)
                    _DirectoryServicesEnabled = _coreServiceClient.GetListDirectoryServiceNames().Length > 0;
                return _DirectoryServicesEnabled.GetValueOrDefault();
            }
        }

        /// <summary>
        /// Convert an Exception to an R5Legacy formatted Error XML Dom
        /// </summary>
        /// <param name="ex"></param>
        /// <returns></returns>
        public XmlElement ConvertR5ErrorXML(Exception ex)
        {
            return LegacyXmlAdapter.ConvertToR5ErrorXml(ex);
        }

        /// <summary>
        /// Convert an Exception to an R5Legacy formatted Error XML Dom
        /// </summary>
        /// <param name="ex"></param>
        /// <returns></returns>
        public string ConvertR5ErrorXMLString(Exception ex)
        {
            // Returns the serialized form of the same element that ConvertR5ErrorXML builds.
            return LegacyXmlAdapter.ConvertToR5ErrorXml(ex).OuterXml;
        }

        /// <summary>
        /// Convert a Schema Data object into an R5Legacy Schema XML Dom (to be used in the WebAPI)
        /// </summary>
        /// <param name="schemaData"></param>
        /// <param name="schemaFieldsData"></param>
        /// <returns></returns>
        public XmlElement ConvertTridionWebSchemaXML(SchemaData schemaData, SchemaFieldsData schemaFieldsData)
        {
            // Schema XML is always built with XmlSections.None, whatever sections a caller would
            // use for items.
            XmlElement r5Data = LegacyXmlAdapter.ConvertToR5TridionWebSchemaXml(schemaData, schemaFieldsData, new R5XmlConversionSettings { XmlSections = XmlSections.None });
            return r5Data;
        }

        /// <summary>
        /// Given Some Publishable Items Generate a list of the Items which Would be Published were we to Publish them
        /// </summary>
        /// <param name="publishableItems"></param>
        /// <returns></returns>
        public XmlElement ConvertPublishableItemsXML(IEnumerable<PublishContextData> publishableItems)
        {
            return LegacyXmlAdapter.ConvertToR5ListPublishItemsXml(publishableItems);
        }

        /// <summary>
        /// Given Some Publishable Items Generate a list of the Items which Would be Published were we to Publish them
        /// </summary>
        /// <param name="publishableItems"></param>
        /// <returns></returns>
        public string ConvertPublishableItemsString(IEnumerable<PublishContextData> publishableItems)
        {
            return ConvertPublishableItemsXML(publishableItems).OuterXml;
        }

        /// <summary>
        /// Convert an Item given its TcmURI to an R5Legacy compatible XML Dom
        /// </summary>
        /// <param name="itemUri"></param>
        /// <param name="sections"></param>
        /// <param name="publishInfoData"></param>
        /// <returns></returns>
        public XmlElement GetR5ItemXML(TcmUri itemUri, XMLSections sections = XMLSections.Context | XMLSections.Data, IEnumerable<PublishInfoData> publishInfoData = null)
        {
            // The item is read with LoadFlags.None and then converted with the requested sections.
            // A null publishInfoData is passed to the conversion settings unchanged.
            var data = _coreServiceClient.Read((string)itemUri, new ReadOptions { LoadFlags = LoadFlags.None });
            return ConvertR5ItemXML(data, sections, publishInfoData);
        }

        /// <summary>
        /// Convert an Item to an R5Legacy Style XML Dom
        /// </summary>
        /// <param name="objectData"></param>
        /// <param name="sections"></param>
        /// <param name="publishInfoData"></param>
        /// <returns></returns>
        public XmlElement ConvertR5ItemXML(IdentifiableObjectData objectData, XMLSections sections, IEnumerable<PublishInfoData> publishInfoData)
        {
            // Reading IsDirectoryServicesEnabled here means the first item conversion on this
            // instance also makes that extra core service call.
            var settings = new R5XmlConversionSettings
                               {
                                   DetailedPublishInfo = publishInfoData,
                                   XmlSections = LegacySectionsFromSections(sections),
                                   IsDirectoryGroupMappingEnabled = this.IsDirectoryServicesEnabled,
                                   LanguageId = this._userLanguageId
                               };
            return LegacyXmlAdapter.ConvertToR5Xml(objectData, settings);
        }

        /// <summary>
        /// Convert an Item given its TcmURI to an R5Legacy compatible XML String
        /// </summary>
        /// <param name="itemUri"></param>
        /// <param name="sections"></param>
        /// <param name="publishInfoData"></param>
        /// <returns></returns>
        public string GetR5ItemXMLString(TcmUri itemUri, XMLSections sections = XMLSections.Context | XMLSections.Data, IEnumerable<PublishInfoData> publishInfoData = null)
        {
            var dom = this.GetR5ItemXML(itemUri, sections, publishInfoData);
            return dom.OuterXml;
        }

        /// <summary>
        /// Convert an Item to an R5Legacy Style XML String
        /// </summary>
        /// <param name="objectData"></param>
        /// <param name="sections"></param>
        /// <param name="publishInfoData"></param>
        /// <returns></returns>
        public string ConvertR5ItemXMLString(IdentifiableObjectData objectData, XMLSections sections = XMLSections.Context | XMLSections.Data, IEnumerable<PublishInfoData> publishInfoData = null)
        {
            var dom = this.ConvertR5ItemXML(objectData, sections, publishInfoData);
            return dom.OuterXml;
        }

        /// <summary>
        /// Given an XML Dom that Serializes back into a CoreServiceCompatible Data Object
        /// Return the Object
        /// </summary>
        /// <param name="R5Xml"></param>
        /// <returns></returns>
        public object GetObjectFromR5XML(XmlReader R5Xml)
        {
            return LegacyXmlAdapter.ConvertToDataObject(R5Xml);
        }

        /// <summary>
        /// Given an XML String that Serializes back into a CoreServiceCompatible Data Object
        /// Return the Object
        /// </summary>
        /// <param name="R5Xml"></param>
        /// <returns></returns>
        public object GetObjectFromR5XML(string R5Xml)
        {
            return LegacyXmlAdapter.ConvertToDataObject(R5Xml);
        }

        /// <summary>
        /// Copies each flag on its own into the adapter's XmlSections, so the two enums never need
        /// matching numeric values. Zero gives XmlSections.None, and bits other than the four
        /// listed here are dropped. For example, Context | Info (value 5) becomes
        /// XmlSections.Context | XmlSections.Info.
        /// </summary>
        private static XmlSections LegacySectionsFromSections(XMLSections sections)
        {
            XmlSections legacySections = XmlSections.None;

            if ((sections & XMLSections.Context) != 0)
            {
                legacySections |= XmlSections.Context;
            }
            if ((sections & XMLSections.Data) != 0)
            {
                legacySections |= XmlSections.Data;
            }
            if ((sections & XMLSections.Info) != 0)
            {
                legacySections |= XmlSections.Info;
            }
            if ((sections & XMLSections.Permissions) != 0)
            {
                legacySections |= XmlSections.Permissions;
            }
            return legacySections;
        }
    }
}
