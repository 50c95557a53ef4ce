using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace Garletor.AudienceManager.ContentDelivery.Properties
{
    /// <summary>
    /// A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [DebuggerNonUserCode]
    internal class Resources
    {
        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        internal Resources()
        {
        }

        /// <summary>
        /// Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("Garletor.AudienceManager.ContentDelivery.Properties.Resources", typeof(Resources).Assembly);
                }

                return resourceMan;
            }
        }

        /// <summary>
        /// Overrides the current thread's CurrentUICulture property for all
        /// resource lookups using this strongly typed resource class.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string DebugNoPublicationIdFoundInClaimStore
        {
            get { return ResourceManager.GetString("DebugNoPublicationIdFoundInClaimStore", resourceCulture); }
        }

        internal static string ErrAMTargetNotFound
        {
            get { return ResourceManager.GetString("ErrAMTargetNotFound", resourceCulture); }
        }

        internal static string ErrCommaSeparatorNotAllowed
        {
            get { return ResourceManager.GetString("ErrCommaSeparatorNotAllowed", resourceCulture); }
        }

        internal static string ErrConfigurationValueNotFound
        {
            get { return ResourceManager.GetString("ErrConfigurationValueNotFound", resourceCulture); }
        }

        internal static string ErrContactNotFoundInternalId
        {
            get { return ResourceManager.GetString("ErrContactNotFoundInternalId", resourceCulture); }
        }

        internal static string ErrEmailAddressDetailNotFound
        {
            get { return ResourceManager.GetString("ErrEmailAddressDetailNotFound", resourceCulture); }
        }

        internal static string ErrExtendedDetailNotFound
        {
            get { return ResourceManager.GetString("ErrExtendedDetailNotFound", resourceCulture); }
        }

        internal static string ErrExtendedDetailReadonly
        {
            get { return ResourceManager.GetString("ErrExtendedDetailReadonly", resourceCulture); }
        }

        internal static string ErrIncorrectCredentials
        {
            get { return ResourceManager.GetString("ErrIncorrectCredentials", resourceCulture); }
        }

        internal static string ErrInvalidDecimalValue
        {
            get { return ResourceManager.GetString("ErrInvalidDecimalValue", resourceCulture); }
        }

        internal static string ErrInvalidEnumEncountered
        {
            get { return ResourceManager.GetString("ErrInvalidEnumEncountered", resourceCulture); }
        }

        internal static string ErrInvalidGrantError
        {
            get { return ResourceManager.GetString("ErrInvalidGrantError", resourceCulture); }
        }

        internal static string ErrInvalidTrackingActionQueryStringParam
        {
            get { return ResourceManager.GetString("ErrInvalidTrackingActionQueryStringParam", resourceCulture); }
        }

        internal static string ErrMandatoryDetailNotFilled
        {
            get { return ResourceManager.GetString("ErrMandatoryDetailNotFilled", resourceCulture); }
        }

        internal static string ErrMaxStringSizeExceeded
        {
            get { return ResourceManager.GetString("ErrMaxStringSizeExceeded", resourceCulture); }
        }

        internal static string ErrNoAMTargetsInCapability
        {
            get { return ResourceManager.GetString("ErrNoAMTargetsInCapability", resourceCulture); }
        }

        internal static string ErrNoPublicationId
        {
            get { return ResourceManager.GetString("ErrNoPublicationId", resourceCulture); }
        }

        internal static string ErrNoPublicationMapping
        {
            get { return ResourceManager.GetString("ErrNoPublicationMapping", resourceCulture); }
        }

        internal static string ErrNoSegmentUri
        {
            get { return ResourceManager.GetString("ErrNoSegmentUri", resourceCulture); }
        }

        internal static string ErrParseTcmUri
        {
            get { return ResourceManager.GetString("ErrParseTcmUri", resourceCulture); }
        }

        internal static string ErrResolveLink
        {
            get { return ResourceManager.GetString("ErrResolveLink", resourceCulture); }
        }

        internal static string ErrSegmentNotFound
        {
            get { return ResourceManager.GetString("ErrSegmentNotFound", resourceCulture); }
        }

        internal static string ErrUnableDefaultPublicationIdFromConfig
        {
            get { return ResourceManager.GetString("ErrUnableDefaultPublicationIdFromConfig", resourceCulture); }
        }

        internal static string ErrUnableIdentfiyCurrentPublication
        {
            get { return ResourceManager.GetString("ErrUnableIdentfiyCurrentPublication", resourceCulture); }
        }

        internal static string ErrUnableLoadAMCapabilities
        {
            get { return ResourceManager.GetString("ErrUnableLoadAMCapabilities", resourceCulture); }
        }

        internal static string ErrUnablePublicationIdFromClaimStore
        {
            get { return ResourceManager.GetString("ErrUnablePublicationIdFromClaimStore", resourceCulture); }
        }

        internal static string ErrUnableToLoadSegments
        {
            get { return ResourceManager.GetString("ErrUnableToLoadSegments", resourceCulture); }
        }

        internal static string ErrUnableToParsePublicationIdFromClaimStore
        {
            get { return ResourceManager.GetString("ErrUnableToParsePublicationIdFromClaimStore", resourceCulture); }
        }

        internal static string ErrUnableToReadExtendedDetailStructure
        {
            get { return ResourceManager.GetString("ErrUnableToReadExtendedDetailStructure", resourceCulture); }
        }

        internal static string ErrUnableToTrack
        {
            get { return ResourceManager.GetString("ErrUnableToTrack", resourceCulture); }
        }

        internal static string ErrUnableToTrackBinary
        {
            get { return ResourceManager.GetString("ErrUnableToTrackBinary", resourceCulture); }
        }

        internal static string ErrUnableToTrackLinkClick
        {
            get { return ResourceManager.GetString("ErrUnableToTrackLinkClick", resourceCulture); }
        }

        internal static string ErrUnableToTrackOpenEmail
        {
            get { return ResourceManager.GetString("ErrUnableToTrackOpenEmail", resourceCulture); }
        }

        internal static string ErrUnexpectedType
        {
            get { return ResourceManager.GetString("ErrUnexpectedType", resourceCulture); }
        }

        internal static string InfoPublicationIdFoundInClaimStore
        {
            get { return ResourceManager.GetString("InfoPublicationIdFoundInClaimStore", resourceCulture); }
        }

        internal static string NoPageMetaForUrl
        {
            get { return ResourceManager.GetString("NoPageMetaForUrl", resourceCulture); }
        }
    }
}
