using System;
using Tridion.ConnectorFramework.Contracts;
using Tridion.ConnectorFramework.Contracts.Data.Entity;
using Tridion.Remoting.Contracts;

namespace Tridion.ConnectorFramework.Connector.SDK
{
	/// <summary>
	/// An extension of the <see cref="EntityBase"/> implementing <see cref="IContainerEntity"/> representing a request for a root entity identity.
	/// </summary>
	/// <remarks>
	/// This value object will not return any properties.
	/// </remarks>
	public class RootEntity : EntityBase, IContainerEntity
	{
		/// <summary>
		/// The default root entity Id.
		/// </summary>
		public const string DEFAULT_ROOT_ID = "root";
		/// <summary>
		///  The default root entity type.
		/// </summary>
		public const string DEFAULT_ROOT_TYPE = "mp";

		/// <summary>
		/// The constructor.
		/// </summary>
		/// <param name="namespaceId">The namespace id.</param>
		/// <param name="localeId">The locale id.</param>
		public RootEntity(string namespaceId, string localeId)
		{
			// The root identity always uses DEFAULT_ROOT_ID and DEFAULT_ROOT_TYPE. Namespace and
			// locale come from the caller and may be null.
			Identity = CreateRootEntityIdentity(namespaceId, localeId);
		}

		/// <summary>
		/// Create an <see cref="EntityIdentity"/> that represents the root entity.
		/// </summary>
		/// <param name="namespaceId">The namespace id.</param>
		/// <param name="localeId">The locale id.</param>
		/// <returns>The root entity identity.</returns>
		public static EntityIdentity CreateRootEntityIdentity(string namespaceId, string localeId)
		{
			// StructureType.Root lets the constructor skip its id check. Namespace, locale and
			// type go through the initializer because the full constructor would reject a null
			// namespaceId.
			return new EntityIdentity(DEFAULT_ROOT_ID, StructureType.Root)
			{
				NamespaceId = namespaceId,
				LocaleId = localeId,
				Type = DEFAULT_ROOT_TYPE
			};
		}
	}
}
