/*
 * Contract for starting a workflow process on a set of subject items, naming the process
 * definition, the activity title, the assignee and an optional due date.
 */
using System;
using System.Runtime.Serialization;

namespace Tridion.Web.UI.Models.Interfaces.DTO
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/Tridion.Web.UI.Models.TCM54.Interfaces")]
    public struct StartWorkflowInstructionData
    {
        [DataMember]
        public string ActivityTitle { get; set; }

        [DataMember]
        public string AssigneeId { get; set; }

        [DataMember]
        public DateTime? DueDate { get; set; }

        [DataMember]
        public string ProcessDefinitionId { get; set; }

        [DataMember]
        public string ProcessInstanceTitle { get; set; }

        /// <summary>
        /// SubjectIds is an array, so one request can name several items.
        /// </summary>
        [DataMember]
        public string[] SubjectIds { get; set; }
    }
}
