/*
 * Declares numeric codes for SharePoint list templates, moderation states, view types, web
 * templates, event kinds, rich-text modes and list flags. Most of these are plain codes compared
 * as whole values. EventType and CvFlags instead hold bits that combine with | and are tested with
 * &.
 */
using System;

namespace SPDirectDip
{
    // The enums of the 2003-schema copy (047 SPDirectDipWeb.cs) that this 2007-schema copy and its callers use,
    // and the list flag bits of the 2007 content database (the masks of CvListFlag under the names CvSPList tests).
    public enum CvSPListTemplateType
    {
        InvalidType = -1,
        SPCatalogTaxonomy = -2,          // list kinds that no list template id of this schema names
        SPStorageManagementPolicy = -3,
        SPCustomList = -4,
        GenericList = 100,
        DocumentLibrary = 101,
        Survey = 102,
        Links = 103,
        Announcements = 104,
        Contacts = 105,
        Events = 106,
        Tasks = 107,
        DiscussionBoard = 108,
        PictureLibrary = 109,
        DataSources = 110,
        WebTemplateCatalog = 111,
        UserInformation = 112,
        WebPartCatalog = 113,
        ListTemplateCatalog = 114,
        XMLForm = 115,
        MasterPageCatalog = 116,
        NoCodeWorkflows = 117,
        WorkflowProcess = 118,
        WebPageLibrary = 119,
        CustomGrid = 120,
        DataConnectionLibrary = 130,
        WorkflowHistory = 140,
        GanttTasks = 150,
        Meetings = 200,
        Agenda = 201,
        MeetingUser = 202,
        Decision = 204,
        MeetingObjective = 207,
        TextBox = 210,
        ThingsToBring = 211,
        HomePageLibrary = 212,
        Posts = 301,
        Comments = 302,
        Categories = 303,
        ReportLibrary = 433,
        PagesLibrary = 850,
        IssueTracking = 1100,
        AdminTasks = 1200,
        TransMgmtLib = 1300,
        LanguagesAndTranslators = 1301,
        SlideLibrary = 2100,
        WebMetaDataFiles = 10000
    }

    public enum CvSPModerationStatusType
    {
        Approved = 0,
        Denied = 1,
        Pending = 2,
        Draft = 3,
        Scheduled = 4
    }

    public enum CvSPViewtype
    {
        /// <summary>
        /// Every view code except Unknow has the HTML bit 0x1 set (0x801, 0x281001, 0x4000001). A
        /// test with &amp; HTML therefore matches them all, so compare whole values to tell the
        /// kinds apart.
        /// </summary>
        GRID        = 0x00000801,
        CALENDAR    = 0x00281001,
        GANTT       = 0x04000001,
        HTML        = 0x00000001,
        Unknow      = -1
    }

    public enum CvSPWebTemplate
    {
        Invalid = -1,
        STS = 1,
        Meetings = 2,
        CentralAdmin = 3,
        Wiki = 4,
        Blog = 9,
        Portal = 20,
        Spsbweb = 35,
        Areas = 30
    }

    public enum EventType
    {
        /// <summary>
        /// -1 has every bit set, so All &amp; x equals x for any combination, and (All &amp; flag)
        /// != 0 is true for each kind.
        /// </summary>
        All             =       -1,
        Add             =       0x0001,
        Modify          =       0x0002,
        Delete          =       0x0004,
        /// <summary>
        /// 0x0fF0 is 0xFF0, which covers bits 4 to 11. It overlaps none of Add, Modify or Delete,
        /// so Discussion can be combined with them and separated again with &amp;.
        /// </summary>
        Discussion      =       0x0fF0
    }

    public enum RichTextMode
    {
        Compatible = 0,
        FullHtml = 1
    }


    /// <summary>
    /// The underlying type is long because ServerDefaultDontCrawlFlag, 0x800000000, is bit 35 and
    /// does not fit in 32 bits.
    /// </summary>
    public enum CvFlags : long
    {
        ServerDefaultEnableAttachmentFlag           = 0x00000008,
        EnableVersioningFlag                        = 0x00000080,
        ContentApprovalListLegacy                   = 0x00000400,
        ServerCheckoutRequiredListFlag              = 0x00040000,
        MinorVersionEnabled                         = 0x00080000,
        ServerContentTypesEnabledList               = 0x00400000,
        /// <summary>
        /// 0xA00000 has two bits set, 0x800000 and 0x200000, on either side of
        /// ServerContentTypesEnabledList's 0x400000. (x &amp; mask) != 0 is true when either bit is
        /// set; (x &amp; mask) == mask requires both.
        /// </summary>
        BigServerContentApprovalWorkflowListLegacy  = 0x00A00000,
        ServerDisableFolders                        = 0x10000000,
        ServerDefaultNoFolderCreationFlag           = 0x20000000,
        ServerDefaultDontCrawlFlag                  = 0x800000000
    }
}
