/*
 * Declares a second WCF contract, named Lists, built the same way as General: each operation is an
 * HTTP POST with JSON in and out, marked with DataExtenderBehavior at its default settings. The
 * operations return listings such as an item's contents, checked-out or classified items,
 * directory and system users, publications and their parents or children, template types, versions
 * and search results. Most results come back as strings, usually shaped by a Filter or
 * SearchFilter DTO and an int columns argument. It holds no state and needs no call order.
 */
using System.ServiceModel;
using System.ServiceModel.Web;
using Tridion.Web.UI.Core.Extensibility;
using Tridion.Web.UI.Models.Interfaces.DTO;

namespace Tridion.Web.UI.Models.Interfaces.TCM
{
	/// <summary>
	/// Shares its Namespace with the General contract; only the Name differs.
	/// </summary>
	[ServiceContract(Namespace = "http://Tridion/Web/UI/Models/TCM", Name = "Lists")]
	public interface IWSLists
	{
		[OperationContract]
		[WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		[DataExtenderBehavior]
		string FindItem(string id, string fromId);

		/// <summary>
		/// The only operation here that returns a DTO. It takes the same id, Filter and columns
		/// arguments as GetList, GetListTemplateTypes and GetVersionList.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		[DataExtenderBehavior]
		CompareInfo GetItemCompareInfo(string id, Filter filter, int columns);

		/// <summary>
		/// Filter is deserialized from the JSON request body into the DTO type. columns is an int
		/// whose meaning the contract does not define.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		[DataExtenderBehavior]
		string GetList(string id, Filter filter, int columns);

		[OperationContract]
		[WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		[DataExtenderBehavior]
		string GetListCheckedOutItems(Filter filter, int columns);

		[OperationContract]
		[WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		[DataExtenderBehavior]
		string GetListClassifiedItems(string keywordId, Filter filter, int columns);

		/// <summary>
		/// Takes three strings describing a directory service and a search.
		/// GetListDirectoryServiceUsers below takes a service name, subtree and user name prefix
		/// instead.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		[DataExtenderBehavior]
		string GetListDirectoryServiceTestUsers(string dsName, string dsSearchDN, string dsSearchType);

		[OperationContract]
		[WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		[DataExtenderBehavior]
		string GetListDirectoryServiceUsers(string directoryServiceName, string directoryServiceSubtreeName, string startWithUsername);

		[OperationContract]
		[WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		[DataExtenderBehavior]
		string GetListEnumerationValues(string enumeration);

		[OperationContract]
		[WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		[DataExtenderBehavior]
		string GetListNonSystemUsers(int userType, string nameOfDomainOrDirectory, string nameOfUser);

		[OperationContract]
		[WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		[DataExtenderBehavior]
		string GetListPublicationsFilter();

		/// <summary>
		/// The null default applies only to C# code calling the interface directly, because default
		/// values are inserted at the call site. JSON callers get no default from the contract
		/// itself.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		[DataExtenderBehavior]
		string GetListPublications(string publicationType = null);

		[OperationContract]
		[WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		[DataExtenderBehavior]
		string GetListPublicationTypes(int columns);

		[OperationContract]
		[WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		[DataExtenderBehavior]
		string GetListTemplateTypes(string id, Filter filter, int columns);

		/// <summary>
		/// currentPublications is a single string, not an array, and publicationType has the same
		/// call-site null default as in GetListPublications.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		[DataExtenderBehavior]
		string GetListValidParents(string id, string currentPublications, string publicationType = null);

		/// <summary>
		/// GetListChildPublicationsForItem below is the counterpart of this operation and takes the
		/// same single item id.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		[DataExtenderBehavior]
		string GetListParentPublicationsForItem(string itemId);

		[OperationContract]
		[WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		[DataExtenderBehavior]
		string GetListChildPublicationsForItem(string itemId);

		/// <summary>
		/// Takes one SearchFilter DTO in place of the Filter and columns pair used elsewhere.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		[DataExtenderBehavior]
		string GetListSearch(SearchFilter filter);

		[OperationContract]
		[WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		[DataExtenderBehavior]
		string GetListWorkflowProcessAssociations(string publicationId, int columns);

		[OperationContract]
		[WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		[DataExtenderBehavior]
		string GetLocales();

		/// <summary>
		/// version is an int version number of the item named by id.
		/// </summary>
		[OperationContract]
		[WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		[DataExtenderBehavior]
		string GetRollBackComment(string id, int version);

		[OperationContract]
		[WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		[DataExtenderBehavior]
		string GetTridionLanguages();

		[OperationContract]
		[WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
		[DataExtenderBehavior]
		string GetVersionList(string id, Filter filter, int columns);
	}
}
