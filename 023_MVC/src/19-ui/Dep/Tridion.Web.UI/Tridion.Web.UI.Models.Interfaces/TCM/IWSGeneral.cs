/*
 * Declares a WCF service contract, named General, that exposes every operation as an HTTP POST
 * taking its arguments and returning its result as JSON, and marks each with DataExtenderBehavior.
 * The operations read, create, save, copy, move, delete and classify items, and also handle
 * bundles, schemas, user settings and favorites. Most pass item data as plain strings; only a few
 * use DTOs from the Interfaces.DTO namespace. The contract holds no state and sets no call order,
 * so all behaviour comes from the implementing class. Operations that take an xml parameter name
 * it in the attribute, and three set TreatReturnValueAsXml to false instead of leaving the
 * default.
 */
using System.ServiceModel;
using System.ServiceModel.Web;
using Tridion.Web.UI.Core.Extensibility;
using Tridion.Web.UI.Models.Interfaces.DTO;

namespace Tridion.Web.UI.Models.Interfaces.TCM
{
	/// <summary>
	/// Name General is what separates this contract from the Lists contract, which uses the same
	/// Namespace.
	/// </summary>
	[ServiceContract(Namespace = "http://Tridion/Web/UI/Models/TCM", Name = "General")]
	public interface IWSGeneral
	{
		/// <summary>
		/// The same three attributes repeat on every operation. Because WebInvoke fixes the method
		/// to POST, read-only calls such as GetItem or GetVersion must also be sent as POST
		/// requests with a JSON body.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		[DataExtenderBehavior]
		string AddItemsToBundle(string bundleId, string[] itemIds);

		/// <summary>
		/// The keywords array arrives as a JSON array. ReclassifyItem below combines removal and
		/// addition in one call, where this method and UnclassifyItem each take a single list.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		[DataExtenderBehavior]
		string ClassifyItem(string itemId, string[] keywords);

		[OperationContract]
		[WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		[DataExtenderBehavior]
		string CopyPasteItem(string id, string target, bool makeUnique);
		
		/// <summary>
		/// Takes the same four file, item and publication arguments as CreateComponentXmlFromFile
		/// below, plus a doneEditing flag, which that operation lacks.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		[DataExtenderBehavior]
		string CreateComponentFromFile(string fileOnServer, string originalFile, string orgItemId, string pubId, bool doneEditing);

		[OperationContract]
		[WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		[DataExtenderBehavior]
		string CreateComponentXmlFromFile(string fileOnServer, string originalFile, string orgItemId, string pubId);

		[OperationContract]
		[WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		[DataExtenderBehavior]
		string CutPasteItem(string id, string target);

		/// <summary>
		/// This is one of four void operations in this contract, so the caller gets no result value
		/// back.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		[DataExtenderBehavior]
		void DeleteItem(string id);

		[OperationContract]
		[WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		[DataExtenderBehavior]
		void DeleteKeywordBranch(string id);

		/// <summary>
		/// XmlReaderRequestParameter names only the xml parameter, so xsd is not covered. The
		/// setting refers to the parameter by its string name, so renaming xml without changing the
		/// attribute would leave it matching no parameter.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		[DataExtenderBehavior(XmlReaderRequestParameter = "xml")]
		string GetConvertedSchema(string id, string orgItemId, string xml, string xsd);

		[OperationContract]
		[WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		[DataExtenderBehavior]
		string GetInstanceData(string schemaId, string orgItemId);

		[OperationContract]
		[WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		[DataExtenderBehavior]
		string GetItem(string id, int openMode);

		[OperationContract]
		[WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		[DataExtenderBehavior]
		string GetListUserFavorites();

		[OperationContract]
		[WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		[DataExtenderBehavior]
		string GetNewItem(string itemType, string orgItemId, string pubId, string itemSubType);

		[OperationContract]
		[WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		[DataExtenderBehavior]
		string GetNewTridionWebSchema(string orgItemId, string pubId);

		/// <summary>
		/// Returns a DTO object rather than a string, so its members are serialized as structured
		/// JSON instead of one string value.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		[DataExtenderBehavior]
		PublicationRootItems GetPublicationRootItems(string publicationId);

		[OperationContract]
		[WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		[DataExtenderBehavior]
		string GetRootFolderId(string publicationId);

		[OperationContract]
		[WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		[DataExtenderBehavior]
		string GetRootStructureGroupId(string publicationId);

		[OperationContract]
		[WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		[DataExtenderBehavior]
		string GetTridionWebSchema(string id, int openMode, bool expand);

		[OperationContract]
		[WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		[DataExtenderBehavior]
		string GetUserSettings();

		/// <summary>
		/// Sets TreatReturnValueAsXml to false, as GetWebDAVURL and IsExistingObject also do; every
		/// other operation leaves the default.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		[DataExtenderBehavior(TreatReturnValueAsXml = false)]
		string GetVersion();

		[OperationContract]
		[WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		[DataExtenderBehavior(TreatReturnValueAsXml = false)]
		string GetWebDAVURL(string id);

		/// <summary>
		/// Takes two separate arrays, so keywords can be removed and added in one request.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		[DataExtenderBehavior]
		string ReclassifyItem(string itemId, string[] keywordsToRemove, string[] keywordsToAdd);

		/// <summary>
		/// Returns a bool and sets TreatReturnValueAsXml to false. UserHasRightInPublication also
		/// returns a bool but keeps the default setting.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		[DataExtenderBehavior(TreatReturnValueAsXml = false)]
		bool IsExistingObject(string name);

		[OperationContract]
		[WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		[DataExtenderBehavior]
		string RemoveItemsFromBundle(string bundleId, string[] itemIds);

		/// <summary>
		/// In this operation and the save operations below it, the string xml must keep its name so
		/// that it matches XmlReaderRequestParameter.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		[DataExtenderBehavior(XmlReaderRequestParameter = "xml")]
		string SaveApprovalStatus(string xml);

		/// <summary>
		/// doneEditing also appears on SaveNewItem, SaveNewSchema, SaveSchema and
		/// CreateComponentFromFile, so all five save paths take the same flag.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		[DataExtenderBehavior(XmlReaderRequestParameter = "xml")]
		string SaveItem(string id, string xml, bool doneEditing);

		[OperationContract]
		[WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		[DataExtenderBehavior(XmlReaderRequestParameter = "xml")]
		string SaveNewItem(string itemType, string orgItemId, string pubId, string xml, bool doneEditing);

		[OperationContract]
		[WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		[DataExtenderBehavior(XmlReaderRequestParameter = "xml")]
		string SaveNewSchema(string orgItemId, string pubId, string xml, string xsd, bool doneEditing);

		[OperationContract]
		[WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		[DataExtenderBehavior(XmlReaderRequestParameter = "xml")]
		void SaveNewUsers(string xml);

		[OperationContract]
		[WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		[DataExtenderBehavior(XmlReaderRequestParameter = "xml")]
		string SaveSchema(string id, string xml, string xsd, bool doneEditing);

		/// <summary>
		/// Here the XML-bearing parameter is named xmlData and the attribute sets no
		/// XmlReaderRequestParameter, so it is handled as a plain string argument. The actions
		/// array is a DTO list deserialized from the JSON body.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		[DataExtenderBehavior]
		void SaveUserFavorites(UserFavoritesSaveAction[] actions, string xmlData);

		[OperationContract]
		[WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		[DataExtenderBehavior(XmlReaderRequestParameter = "xml")]
		string SaveUserSettings(string xml);

		[OperationContract]
		[WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		[DataExtenderBehavior]
		string UnclassifyItem(string itemId, string[] keywords);

		/// <summary>
		/// rightToCheck is passed as a bare int with no enumeration type in the contract.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		[DataExtenderBehavior]
		bool UserHasRightInPublication(string publicationUri, int rightToCheck);
	}
}
