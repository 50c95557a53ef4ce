/*
 * Holds one extended detail field of a profile: its name, flags, type and layout, plus the value
 * it carries, mapped to camel-case JSON keys by data contract attributes.
 */
using System;
using System.Runtime.Serialization;

namespace Garletor.AudienceManager.ContentDelivery.OData.Proxies.Profile
{
    /// <summary>
    /// Only members marked DataMember are serialized, and each Name sets the wire key, so renaming
    /// a C# property is harmless but changing a Name stops it matching the service JSON.
    /// </summary>
    [DataContract]
    internal class ExtendedDetail
    {
        /// <summary>
        /// The Internal id of the extended detail
        /// </summary>
        [DataMember(Name = "id")]
        public int Id { get; set; }

        [DataMember(Name = "fieldName")]
        public string FieldName { get; set; }

        [DataMember(Name = "email")]
        public bool IsEmail { get; set; }

        [DataMember(Name = "identificationField")]
        public bool IsIdentificationField { get; set; }

        [DataMember(Name = "type")]
        public ExtendedDetailType Type { get; set; }

        [DataMember(Name = "ordinalPosition")]
        public int OrdinalPosition { get; set; }

        [DataMember(Name = "maxStringSize")]
        public int MaxStringSize { get; set; }

        [DataMember(Name = "precision")]
        public int Precision { get; set; }

        [DataMember(Name = "scale")]
        public int Scale { get; set; }

        [DataMember(Name = "nullable")]
        public bool Nullable { get; set; }
                
        [DataMember(Name = "stringValue")]
        public string StringValue { get; set; }

        /// <summary>
        /// Nullable value slots let an absent value stay null instead of reading back as zero or a
        /// default date.
        /// </summary>
        [DataMember(Name = "integerValue")]
        public Nullable<int> IntegerValue { get; set; }

        [DataMember(Name = "decimalValue")]
        public Nullable<decimal> DecimalValue { get; set; }

        [DataMember(Name = "dateValue")]
        public Nullable<DateTime> DateValue { get; set; }
    }
}
