using System;
using Tridion.ConnectorFramework.Contracts;
using Tridion.ConnectorFramework.Contracts.Data.Entity;
using Tridion.Remoting.Contracts;

namespace Tridion.ConnectorFramework.Connector.SDK
{
	/// <summary>
	/// A value object representing the identity of an <see cref="IEntity"/>.
	/// </summary>
	/// <see cref="IEntityIdentity" />
	public class EntityIdentity : IEntityIdentity
	{
		///<inheritdoc/>
		public virtual string NamespaceId
		{
			get;
			set;
		}
		///<inheritdoc/>
		public virtual string Id
		{
			get;
		}
		///<inheritdoc/>
		public virtual string Type
		{
			get;
			set;
		}
		///<inheritdoc/>
		public virtual string LocaleId
		{
			get;
			set;
		}
		///<inheritdoc/>
		public virtual StructureType StructureType
		{
			get;
		}

		/// <summary>
		/// The constructor for a minimal identity entity.
		/// Used when only the entityId / structureType are available e.g in GetAssemblyItem request. 
		/// In some cases the <see cref="Type"/> and <see cref="NamespaceId"/>, may also be known - see below constructor.
		/// </summary>
		/// <param name="id">The entity id (required).</param>
		/// <param name="structureType">The type of structure the Identity represents.</param>
		/// <exception cref="ArgumentNullException">Thrown when <paramref name="id"/> is an
		/// empty string or <see langword="null" />.</exception>
		public EntityIdentity(string id, StructureType structureType = StructureType.Folder)
		{
            // Root identities may have a null or empty id. Every other structure type needs one,
            // and an empty string throws ArgumentNullException too.
            if (structureType != StructureType.Root && string.IsNullOrEmpty(id))
            {
                throw new ArgumentNullException("id");
            }

			// Id and StructureType are get-only, so only a constructor sets them. NamespaceId,
			// Type and LocaleId stay settable, which RootEntity relies on through an object
			// initializer.
			Id = id;
			StructureType = structureType;
		}

		/// <summary>
		/// The lackadaisic constructor for a full identity entity
		/// </summary>
		/// <param name="type">The entity type.</param>
		/// <param name="namespaceId">The namespace id.</param>
		/// <param name="id">The entity id (required).</param>
		/// <param name="localeId">The locale id,</param>
		/// <param name="structureType">The type of structure the Identity represents.</param>
		/// <exception cref="ArgumentNullException">Thrown when <paramref name="id"/>, <paramref name="type"/> or <paramref name="namespaceId"/> is an
		/// empty string or <see langword="null" />.</exception>
		public EntityIdentity(string type, string namespaceId, string id, string localeId = null, StructureType structureType = StructureType.Folder) 
			: this(id, structureType) 
		{
			// These checks run after the chained constructor, so a missing id is reported before a
			// missing type or namespaceId. localeId may be null.
			if (string.IsNullOrEmpty(type))
			{
				throw new ArgumentNullException("type");
			}
			if (string.IsNullOrEmpty(namespaceId))
			{
				throw new ArgumentNullException("namespaceId");
			}

			Type = type;
			NamespaceId = namespaceId;
			LocaleId = localeId;
		}

		/// <summary>
		/// Returns a value indicating whether or not the entity identity is equal to another object.
		/// </summary>
		/// <param name="obj">The object to compare</param>
		/// <returns>
		/// <see langword="true" /> if the other object is an identical entity identity, otherwise; <see langword="false" />.
		/// </returns>
		public override bool Equals(object obj)
		{
			// Matches any IEntityIdentity implementation with the same five values, not only this
			// class. Strings compare ordinally and case-sensitively, and two nulls count as equal.
			var other = obj as IEntityIdentity;
			return other != null &&
					NamespaceId == other.NamespaceId &&
					Id == other.Id &&
					Type == other.Type &&
					LocaleId == other.LocaleId &&
					StructureType == other.StructureType;
		}

		/// <summary>
		/// Returns the string representation of an entity identity object.
		/// </summary>
		/// <returns>
		/// The string representation of an entity identity object.
		/// </returns>
		public override string ToString()
		{
			// GetType().Name gives the runtime type, so subclasses print their own name. A null
			// value prints as empty, e.g. LocaleId=''.
			return string.Format("{0} NamespaceId='{1}' Id='{2}' Type='{3}' LocaleId='{4}' StructureType={5}",
					GetType().Name, NamespaceId, Id, Type, LocaleId, StructureType);
		}

		/// <summary>
		/// Gets a hash code value for the object.
		/// </summary>
		/// <returns>A hash code for the current object</returns>
		public override int GetHashCode()
		{
			// Hashes the same five members that Equals compares, so equal identities hash equally.
			// With XOR, swapped values such as Id "a" and Type "b" versus Id "b" and Type "a" give
			// the same hash, which only costs collisions.
			return SafeHashCode(NamespaceId) ^ SafeHashCode(Id) ^ SafeHashCode(Type) ^ SafeHashCode(LocaleId) ^ StructureType.GetHashCode();
		}

		// Saves passing nulls to GetHashCode.
		private static int SafeHashCode(string value)
		{
			// A null field hashes to 0, so it leaves the XOR unchanged.
			if (value != null)
			{
				return value.GetHashCode();
			}
			return 0;
		}
	}
}
