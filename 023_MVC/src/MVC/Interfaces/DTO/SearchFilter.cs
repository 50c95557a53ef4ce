/*
 * Search request contract: a text query with its scope and paging fields, then predefined criteria
 * such as author, dates, publish state, schema, keyword, workflow, lock status and item types. No
 * DataMember gives an explicit name, so the lower-case field names are the serialized names
 * callers must use.
 */
using System;
using System.Runtime.Serialization;

namespace Tridion.Web.UI.Models.Interfaces.DTO
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/Tridion.Web.UI.Models.TCM54.Interfaces")]
    public struct SearchFilter
    {
        // Test-Search Parameters

        [DataMember]
        public string searchIn;

        [DataMember]
        public string searchQuery;

        [DataMember]
        public Boolean? caseSensitive;

        [DataMember]
        public Boolean? searchAsName;

        [DataMember]
        public Boolean? searchAsDescription;

        [DataMember]
        public Boolean? recursive;

        [DataMember]
        public Int32? numberOfItems;

        /// <summary>
        /// startIndex, endIndex and numberOfItems are all nullable, so a request can leave paging
        /// unset.
        /// </summary>
        [DataMember]
        public Int32? startIndex;

        [DataMember]
        public Int32? endIndex;

        // End test-search Parameters
        
        // Predefined filters from the backend - LHS of Template Advanced Search
        [DataMember]
        public string author;

        [DataMember]
        public Boolean? filterByDate;

        [DataMember]
        public Boolean? isBetweenDates;

        /// <summary>
        /// The absolute dates and the relative monthsAgo and daysAgo fields sit alongside the
        /// filterByDate and isBetweenDates switches, and the contract itself does not stop several
        /// of them being set at once.
        /// </summary>
        [DataMember]
        public DateTime? startDate;

        [DataMember]
        public DateTime? endDate;

        [DataMember]
        public Int32? monthsAgo;

        [DataMember]
        public Int32? daysAgo;

        [DataMember]
        public Int32? publishState;

        [DataMember]
        public string blueprinting;

        [DataMember]
        public string publication;

        /// <summary>
        /// basedOnSchema holds one schema ID, while basedOnSchemas holds several.
        /// </summary>
        [DataMember]
        public string basedOnSchema;

        [DataMember]
        public string basedOnSchemaField;

        [DataMember]
        public string basedOnSchemaQuery;

        [DataMember]
        public string[] basedOnSchemas;

        [DataMember]
        public string keyword;

        [DataMember]
        public Boolean? inAnyWorkflow;

        [DataMember]
        public string workflowProcess;

        [DataMember]
        public string workflowActivity;

        [DataMember]
        public Int32? lockStatus;

        [DataMember]
        public string lockUser;

        [DataMember]
        public string[] itemTypes;
        // End of predefined filters from the backend - LHS of Template Advanced Search
    }
}
