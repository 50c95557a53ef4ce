// Runs the R5 legacy converter (024) as a CME model service would: a session's Core Service client (the CM stand-in,
// loaded from a data file) signed in as a user, one item converted to R5 XML, read back, and printed.
//   R5Convert.exe <CM data file> <user> <item id> [Context,Data,Info,Permissions]
// A failure (an unknown item or user) is printed as R5 error XML.
using System;
using System.Xml;
using Tridion.ContentManager;
using Tridion.ContentManager.CoreService.Client;
using Tridion.Web.UI.Models.R5LegacyConverter;

namespace R5Convert
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: R5Convert.exe <CM data file> <user> <item id> [Context,Data,Info,Permissions]");
                return 2;
            }
            ContentManagerStore.Current = ContentManagerStore.Load(args[0]);
            var client = new SessionAwareCoreServiceClient("netSamlTcp_201501");
            var sections = args.Length > 3 ? (XMLSections)Enum.Parse(typeof(XMLSections), args[3]) : XMLSections.Context | XMLSections.Data;
            XMLConverter converter = null;
            try
            {
                AccessTokenData user = client.Impersonate(args[1]);
                converter = XMLConverter.GetInstance(client, user.LanguageId ?? 0);
                XmlElement xml = converter.GetR5ItemXML(new TcmUri(args[2]), sections, null);
                Console.WriteLine(xml.OuterXml);
                var data = (IdentifiableObjectData)converter.GetObjectFromR5XML(xml.OuterXml);
                Console.WriteLine("read back: " + data.GetType().Name + " " + data.Id + " \"" + data.Title + "\"");
                return 0;
            }
            catch (Exception e)
            {
                Console.WriteLine((converter ?? XMLConverter.GetInstance(client, 0)).ConvertR5ErrorXMLString(e));
                return 1;
            }
        }
    }
}
