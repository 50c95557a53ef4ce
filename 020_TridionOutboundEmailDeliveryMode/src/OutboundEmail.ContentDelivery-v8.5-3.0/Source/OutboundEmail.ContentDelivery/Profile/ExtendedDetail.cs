/*
 * Exposes one Garletor extended detail, a single contact field, through read-mostly properties;
 * only StringValue and Value write through. ExtendedDetails, IdentificationFields and
 * ExtendedDetailsEnumerator create these wrappers, each pointing at a detail they hold.
 */
using System;
using Garletor.AudienceManager.ContentDelivery.Logging;

namespace Tridion.OutboundEmail.ContentDelivery.Profile
{
    public class ExtendedDetail
    {
        /// <summary>
        /// The wrapped detail. All properties read it, and the two setters change it in place.
        /// </summary>
        private Garletor.AudienceManager.ContentDelivery.Profile.ExtendedDetail _wrappedDetail;

        internal ExtendedDetail(Garletor.AudienceManager.ContentDelivery.Profile.ExtendedDetail detail)
        {
            _wrappedDetail = detail;
        }

        public string FieldName
        {
            get
            {
                return _wrappedDetail.FieldName;
            }
        }

        public DetailType FieldType
        {
            get
            {
                // Cast by underlying number, so the Tridion DetailType must keep the same values
                // as the Garletor type.
                return (global::Tridion.OutboundEmail.ContentDelivery.Profile.DetailType)_wrappedDetail.ExtendedDetailType;
            }
        }

        public int MaxStringSize
        {
            get
            {
                return _wrappedDetail.MaxStringSize;
            }
        }
        public int OrdinalPosition
        {
            get
            {
                return _wrappedDetail.OrdinalPosition;
            }
        }

        public string StringValue
        {
            get
            {
                // Unlike the setter, the getter has no logging wrapper, so its failures pass
                // straight to the caller.
                return _wrappedDetail.GetValueAsString();
            }
            set
            {
                try
                {
                    // The Garletor detail converts the text itself. A failure is logged and the
                    // original exception rethrown.
                    _wrappedDetail.SetValueFromString(value);
                }
                catch (Exception ex)
                {
                    Garletor.AudienceManager.ContentDelivery.Logging.Logger.LogException(new InvalidOperationException(string.Format("Unable to set the string value of the current extended detail"), ex));
                    throw;
                }
            }
        }

        public Object Value
        {
            get
            {
                try
                {
                    // Returns the typed value, whereas StringValue goes through the wrapped string
                    // conversion.
                    return _wrappedDetail.Value;
                }
                catch (Exception ex)
                {
                    Garletor.AudienceManager.ContentDelivery.Logging.Logger.LogException(new InvalidOperationException("Unable to get the value of the current extended detail", ex));
                    throw;
                }
            }
            set
            {
                try
                {
                    _wrappedDetail.Value = value;
                }
                catch (Exception ex)
                {
                    Garletor.AudienceManager.ContentDelivery.Logging.Logger.LogException(new InvalidOperationException(string.Format("Unable to set the value of the current extended detail"), ex));
                    throw;
                }
            }
        }

        public bool IsEmailAddress
        {
            get
            {
                return _wrappedDetail.IsEmail;
            }
        }

        public bool IsIdentificationField
        {
            get
            {
                return _wrappedDetail.IsIdentificationField;
            }
        }

        public bool IsMandatory
        {
            get
            {
                // Inverts Nullable: a field that may not be null is mandatory, so Nullable false
                // gives IsMandatory true.
                return !_wrappedDetail.Nullable;
            }
        }

        public string Label
        {
            get
            {
                return _wrappedDetail.Label;
            }
        }
    }
}
