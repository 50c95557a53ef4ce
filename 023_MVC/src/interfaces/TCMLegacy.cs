/*
 * Groups numeric enums for older service methods that take and return strongly typed values.
 * Several enums are bit flags, whose members are powers of two combined with bitwise OR, while
 * others are plain sequences. None carries the Flags attribute, so ToString on a combined value
 * that matches no member prints the number.
 */
namespace Tridion.Web.UI.Models
{
    //Added this class to support older service methods with strongly typed arguments and return values
    public class TCMLegacy
    {
        #region Defines

        /// <summary>
        /// Each state is its own bit, so a mask of Assigned and Started is 0x1 | 0x2 = 0x3, tested
        /// with AND.
        /// </summary>
        public enum EnumActivityState
        {
            ActivityStateAssigned = 0x1,
            ActivityStateStarted = 0x2,
            ActivityStateFailed = 0x4,
            ActivityStateFinished = 0x8,
            ActivityStateSuspended = 0x10
        }

        public enum EnumActivityType
        {
            ActivityTypeNormal = 0,
            ActivityTypeDecision = 1
        }

        public enum EnumComponentType
        {
            ComponentNormal = 0,
            ComponentMultimedia = 1
        }

        /// <summary>
        /// Values start at 1, so default(EnumDirectorySearchTypes), which is 0, matches no member;
        /// the same holds for EnumNonSystemUserType and EnumOpenMode.
        /// </summary>
        public enum EnumDirectorySearchTypes
        {
            DirectorySearchSubtree = 1,
            DirectorySearchGroup = 2
        }

        /// <summary>
        /// One bit per action, up to 0x10000000 (bit 28), which still fits a signed 32-bit int; for
        /// example, CheckOutAction plus EditAction gives 0x1 | 0x800 = 0x801.
        /// </summary>
        public enum EnumListAllowedActions
        {
            CheckOutAction = 0x1,
            CheckInAction = 0x2,
            UndoCheckOutAction = 0x4,
            HistoryListAction = 0x8,
            RollbackAction = 0x10,
            LocalizeAction = 0x20,
            UnlocalizeAction = 0x40,
            PublishAction = 0x80,
            UnPublishAction = 0x100,
            RePublishAction = 0x200,
            SearchAction = 0x400,
            EditAction = 0x800,
            AssignActivityAction = 0x1000,
            ViewAction = 0x2000,
            DeleteAction = 0x4000,
            CutAction = 0x8000,
            CopyAction = 0x10000,
            EnableAction = 0x20000,
            DisableAction = 0x40000,
            PermissionManagedAction = 0x80000,
            WorkflowManagedAction = 0x100000,
            BlueprintManagedAction = 0x200000,
            StartActivityAction = 0x400000,
            FinishActivityAction = 0x800000,
            RestartActivityAction = 0x1000000,
            FinishProcessAction = 0x2000000,
            ExecuteAction = 0x4000000,
            AbortAction = 0x8000000,
            ClassificationAction = 0x10000000
        }

        public enum EnumNonSystemUserType
        {
            Domain = 1,
            Directory = 2
        }

        public enum EnumOpenMode
        {
            OpenModeView = 1,
            OpenModeEdit = 2,
            OpenModeEditWithFallback = 3,
            OpenModeViewOrEdit = 4,
            OpenModeViewInAssignmentList = 5,
            OpenModeNonExpandedView = 6
        }

        public enum EnumPageState
        {
            PageState_UnPublished = 0,
            PageState_Published = 1
        }

        /// <summary>
        /// Sequential values 0 to 6, not flags, so OR-ing members yields another member's number: 1
        /// | 2 = 3 is PurposeMetadata.
        /// </summary>
        public enum EnumSchemaPurposes
        {
            PurposeComponent = 0,
            PurposeMultimedia = 1,
            PurposeEmbedded = 2,
            PurposeMetadata = 3,
            PurposeProtocol = 4,
            PurposeVirtualFolderType = 5,
			PurposeTemplateParameters = 6
        }

        /// <summary>
        /// The low values nest: XMLListIDAndTitle 0x3 contains the 0x1 ID bit, XMLListDefault 0x7
        /// adds 0x4, and XMLListExtended 0xF adds 0x8. The higher values are single bits OR-ed onto
        /// them, for example 0x7 | 0x400 = 0x407.
        /// </summary>
        public enum ListColumnFilter
        {
            XMLListID = 0x1,
            XMLListIDAndTitle = 0x3,
            XMLListDefault = 0x7,
            XMLListExtended = 0xF,
            XMLListAllowedActions = 0x10, //allowedActions
            XMLListVersions = 0x20, //versions
            XMLListInternals = 0x40, //internals
            XMLListURL = 0x80, //url
            XMLListXMLName = 0x100, //xmlName
            XMLListCheckOutUser = 0x200, //checkOutUser
            XMLListPath = 0x400, //path
            /// <summary>
            /// An alias with the same value 0x400 as XMLListPath, so the two cannot be told apart
            /// at runtime, and which name ToString returns for 0x400 is not defined.
            /// </summary>
            XMLListPubTitleAndItemPath = XMLListPath
        }

        /// <summary>
        /// TdsLockInWorkflow has the same value 8 as Constants.TDSDefines_TdsLockInWorkflow; the
        /// other nonzero locks are separate bits.
        /// </summary>
        public enum LockType
        {
            TdsLockNoLock = 0,
            TdsLockCheckedOut = 1, // (in RevCmp) checked out by user
            TdsLockPermanent = 0x2, // (in RevCmp) item is locked for CheckOut and UndoCheckOut
            TdsLockHide = 0x4, // (in RevCmp) item is locked for view (folder/sg only)
            TdsLockInWorkflow = 0x8
        }

        /// <summary>
        /// Bit flags: read plus write is 1 | 2 = 3, and secNoPermissions is the empty mask.
        /// </summary>
        public enum Permissions
        {
            secNoPermissions = 0,
            secRead = 1,
            secWrite = 2,
            secDelete = 4,
            secLocalize = 8
        }

        /// <summary>
        /// Each right is one bit from 0x1 to 0x8000, and secNoRights 0 is the empty mask, so a
        /// check is (value &amp; right) != 0.
        /// </summary>
        public enum Rights
        {
            secNoRights = 0,
            secAccessToPublication = 1,
            secPublicationMgmt = 2,
            secFolderMgmt = 4,
            secStructureGroupMgmt = 8,
            secSchemaMgmt = 0x10,
            secComponentMgmt = 0x20,
            secComponentTemplateMgmt = 0x40,
            secPageMgmt = 0x80,
            secPageTemplateMgmt = 0x100,
            secProfileMgmt = 0x200,
            secPublish = 0x400,
            secPermissionsMgmt = 0x800,
            secWorkflowMgmt = 0x1000,
            secCategoryMgmt = 0x2000, // Keyword and Category management
            secTemplateBuildingBlockMgmt = 0x4000,
            secVirtualFolderMgmt = 0x8000
        }
        #endregion
    }
}
