internal partial class Module1 {

/// <summary>
/// Reads the first eight bytes at r as a signed 64-bit value and returns that value typed as a
/// ReportWhereClauseLineNode pointer. Neither r nor the value read is checked for null, so r must
/// point at readable memory, and a zero stored there comes back as a null node pointer.
/// </summary>
internal static unsafe SRMReports.ReportWhereClauseLineNode* ReadWhereClauseLineNodePointer(stlp_std.WhereClauseLineNodeRef* r) {
    return (SRMReports.ReportWhereClauseLineNode*)(*((long*)r));
}

/// <summary>
/// Returns r unchanged and alters neither allocator, so the result is the same address as the first
/// argument; the attribute marks the method as special-named.
/// </summary>
[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.WhereClauseLineNodeAllocator* CopyWhereClauseLineNodeAllocator(stlp_std.WhereClauseLineNodeAllocator* r, stlp_std.WhereClauseLineNodeAllocator* s) {
    return r;
}

/// <summary>
/// Passes adhy the node pointer and a byte count of __n * 280, but only when __p is non-null. For
/// example, __n = 3 gives 840.
/// </summary>
internal static unsafe void FreeWhereClauseLineNodeArray(stlp_std.WhereClauseLineNodeAllocator* r, SRMReports.ReportWhereClauseLineNode* __p, ulong __n) {
    // A null __p skips the call whatever __n holds, so calling this with a null pointer and any
    // count does nothing.
    if ((__p != null)) {
        // The ulong product is unchecked by default, so an __n near ulong.MaxValue wraps around
        // instead of throwing. __n = 0 with a non-null __p still reaches adhy, with a count of
        // zero.
        adhy(((void*)(__p)), (__n * 280uL));
    }
}

/// <summary>
/// Works the same way as the where-clause reader: the first eight bytes at r become the returned
/// ReportParameterCellNode address.
/// </summary>
internal static unsafe SRMReports.ReportParameterCellNode* ReadParameterCellNodePointer(stlp_std.ParameterCellNodeRef* r) {
    return (SRMReports.ReportParameterCellNode*)(*((long*)r));
}

/// <summary>
/// Returns the destination allocator r itself; s is not read, so no state moves between the two.
/// </summary>
[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.ParameterCellNodeAllocator* CopyParameterCellNodeAllocator(stlp_std.ParameterCellNodeAllocator* r, stlp_std.ParameterCellNodeAllocator* s) {
    return r;
}

/// <summary>
/// Null __p does nothing; otherwise adhy gets __p and __n * 176, so two cells give 352.
/// </summary>
internal static unsafe void FreeParameterCellNodeArray(stlp_std.ParameterCellNodeAllocator* r, SRMReports.ReportParameterCellNode* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 176uL));
    }
}

/// <summary>
/// Hands back r as passed in; nothing is written through either pointer.
/// </summary>
[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.FilteredBrowseCriteriaValueAllocator* CopyFilteredBrowseCriteriaValueAllocator(stlp_std.FilteredBrowseCriteriaValueAllocator* r, stlp_std.FilteredBrowseCriteriaValueAllocator* s) {
    return r;
}

/// <summary>
/// Scales the count by 152 before calling adhy; __n = 4 gives 608, and a null array is skipped.
/// </summary>
internal static unsafe void FreeFilteredBrowseCriteriaValueArray(stlp_std.FilteredBrowseCriteriaValueAllocator* r, databrowse.FilteredBrowseCriteriaValue* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 152uL));
    }
}

/// <summary>
/// Loads the eight-byte address stored at the start of r and returns it as a uint pointer.
/// </summary>
internal static unsafe uint* ReadUIntPointer(stlp_std.UIntRef* r) {
    return (uint*)(*((long*)r));
}

/// <summary>
/// Returns r with no copying.
/// </summary>
[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.UIntAllocator* CopyUIntAllocator(stlp_std.UIntAllocator* r, stlp_std.UIntAllocator* s) {
    return r;
}

/// <summary>
/// Multiplies the count by 4, so ten entries give 40; a null pointer skips adhy.
/// </summary>
internal static unsafe void FreeUIntArray(stlp_std.UIntAllocator* r, uint* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 4uL));
    }
}

/// <summary>
/// Reads the stored eight-byte address at r as a ReportTemplateNode pointer, with no check on r or
/// on the result.
/// </summary>
internal static unsafe SRMReports.ReportTemplateNode* ReadReportTemplateNodePointer(stlp_std.ReportTemplateNodeRef* r) {
    return (SRMReports.ReportTemplateNode*)(*((long*)r));
}

/// <summary>
/// The returned pointer is always r.
/// </summary>
[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.ReportTemplateNodeAllocator* CopyReportTemplateNodeAllocator(stlp_std.ReportTemplateNodeAllocator* r, stlp_std.ReportTemplateNodeAllocator* s) {
    return r;
}

/// <summary>
/// Uses the largest multiplier in this class; __n = 2 already gives 11408, so overflow is reached
/// sooner here than with the smaller multipliers.
/// </summary>
internal static unsafe void FreeReportTemplateNodeArray(stlp_std.ReportTemplateNodeAllocator* r, SRMReports.ReportTemplateNode* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 5704uL));
    }
}

/// <summary>
/// Returns r untouched.
/// </summary>
[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.ReviewSetEntityAllocator* CopyReviewSetEntityAllocator(stlp_std.ReviewSetEntityAllocator* r, stlp_std.ReviewSetEntityAllocator* s) {
    return r;
}

/// <summary>
/// Non-null __p reaches adhy with __n * 368; three entries give 1104.
/// </summary>
internal static unsafe void FreeReviewSetEntityArray(stlp_std.ReviewSetEntityAllocator* r, CvEntities.ReviewSetEntity* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 368uL));
    }
}

/// <summary>
/// Gives back r and leaves s alone.
/// </summary>
[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.WebServerEntityAllocator* CopyWebServerEntityAllocator(stlp_std.WebServerEntityAllocator* r, stlp_std.WebServerEntityAllocator* s) {
    return r;
}

/// <summary>
/// The count is multiplied by 336, so __n = 5 gives 1680.
/// </summary>
internal static unsafe void FreeWebServerEntityArray(stlp_std.WebServerEntityAllocator* r, CvEntities.WebServerEntity* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 336uL));
    }
}

/// <summary>
/// Same identity return as the other allocator copies.
/// </summary>
[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.MonitoringPolicyEntityAllocator* CopyMonitoringPolicyEntityAllocator(stlp_std.MonitoringPolicyEntityAllocator* r, stlp_std.MonitoringPolicyEntityAllocator* s) {
    return r;
}

/// <summary>
/// Uses a multiplier of 320, the value most often shared in this class; __n = 2 passes 640.
/// </summary>
internal static unsafe void FreeMonitoringPolicyEntityArray(stlp_std.MonitoringPolicyEntityAllocator* r, CvEntities.MonitoringPolicyEntity* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 320uL));
    }
}

/// <summary>
/// Returns r.
/// </summary>
[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.LMCriteriaEntityAllocator* CopyLMCriteriaEntityAllocator(stlp_std.LMCriteriaEntityAllocator* r, stlp_std.LMCriteriaEntityAllocator* s) {
    return r;
}

/// <summary>
/// Multiplies by 320 as well, so one entry gives 320 and zero entries give 0.
/// </summary>
internal static unsafe void FreeLMCriteriaEntityArray(stlp_std.LMCriteriaEntityAllocator* r, CvEntities.LMCriteriaEntity* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 320uL));
    }
}

/// <summary>
/// Identity return of r.
/// </summary>
[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.MediaAgentEntityAllocator* CopyMediaAgentEntityAllocator(stlp_std.MediaAgentEntityAllocator* r, stlp_std.MediaAgentEntityAllocator* s) {
    return r;
}

/// <summary>
/// __n = 7 yields 2240 for adhy; a null __p yields no call.
/// </summary>
internal static unsafe void FreeMediaAgentEntityArray(stlp_std.MediaAgentEntityAllocator* r, CvEntities.MediaAgentEntity* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 320uL));
    }
}

[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.LibraryEntityAllocator* CopyLibraryEntityAllocator(stlp_std.LibraryEntityAllocator* r, stlp_std.LibraryEntityAllocator* s) {
    return r;
}

/// <summary>
/// Passes __n * 320 to adhy; __n = 10 gives 3200.
/// </summary>
internal static unsafe void FreeLibraryEntityArray(stlp_std.LibraryEntityAllocator* r, CvEntities.LibraryEntity* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 320uL));
    }
}

[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.LocationEntityAllocator* CopyLocationEntityAllocator(stlp_std.LocationEntityAllocator* r, stlp_std.LocationEntityAllocator* s) {
    return r;
}

/// <summary>
/// With __n = 6 the count sent is 1920; a null pointer ends the method at once.
/// </summary>
internal static unsafe void FreeLocationEntityArray(stlp_std.LocationEntityAllocator* r, CvEntities.LocationEntity* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 320uL));
    }
}

[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.ShelfEntityAllocator* CopyShelfEntityAllocator(stlp_std.ShelfEntityAllocator* r, stlp_std.ShelfEntityAllocator* s) {
    return r;
}

/// <summary>
/// __n = 3 gives 960; nothing runs when __p is null.
/// </summary>
internal static unsafe void FreeShelfEntityArray(stlp_std.ShelfEntityAllocator* r, CvEntities.ShelfEntity* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 320uL));
    }
}

[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.TrackingPolicyEntityAllocator* CopyTrackingPolicyEntityAllocator(stlp_std.TrackingPolicyEntityAllocator* r, stlp_std.TrackingPolicyEntityAllocator* s) {
    return r;
}

/// <summary>
/// __n * 320, so 4 entries give 1280.
/// </summary>
internal static unsafe void FreeTrackingPolicyEntityArray(stlp_std.TrackingPolicyEntityAllocator* r, CvEntities.TrackingPolicyEntity* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 320uL));
    }
}

/// <summary>
/// Returns r directly.
/// </summary>
[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.SpareMediaGroupEntityAllocator* CopySpareMediaGroupEntityAllocator(stlp_std.SpareMediaGroupEntityAllocator* r, stlp_std.SpareMediaGroupEntityAllocator* s) {
    return r;
}

/// <summary>
/// Scales by 416; two entries give 832.
/// </summary>
internal static unsafe void FreeSpareMediaGroupEntityArray(stlp_std.SpareMediaGroupEntityAllocator* r, CvEntities.SpareMediaGroupEntity* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 416uL));
    }
}

[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.MediaEntityAllocator* CopyMediaEntityAllocator(stlp_std.MediaEntityAllocator* r, stlp_std.MediaEntityAllocator* s) {
    return r;
}

/// <summary>
/// __n * 320; __n = 1 sends exactly 320.
/// </summary>
internal static unsafe void FreeMediaEntityArray(stlp_std.MediaEntityAllocator* r, CvEntities.MediaEntity* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 320uL));
    }
}

/// <summary>
/// Returns r; s has no effect on the result.
/// </summary>
[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.SubStoreAllocator* CopySubStoreAllocator(stlp_std.SubStoreAllocator* r, stlp_std.SubStoreAllocator* s) {
    return r;
}

/// <summary>
/// Multiplier 536; three entries give 1608.
/// </summary>
internal static unsafe void FreeSubStoreArray(stlp_std.SubStoreAllocator* r, TMMsg.SubStore* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 536uL));
    }
}

[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.DriveEntityAllocator* CopyDriveEntityAllocator(stlp_std.DriveEntityAllocator* r, stlp_std.DriveEntityAllocator* s) {
    return r;
}

/// <summary>
/// Sends __n * 320; eight entries give 2560.
/// </summary>
internal static unsafe void FreeDriveEntityArray(stlp_std.DriveEntityAllocator* r, CvEntities.DriveEntity* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 320uL));
    }
}

[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.MountPathEntityAllocator* CopyMountPathEntityAllocator(stlp_std.MountPathEntityAllocator* r, stlp_std.MountPathEntityAllocator* s) {
    return r;
}

/// <summary>
/// __n = 5 gives 1600; skipped entirely for a null pointer.
/// </summary>
internal static unsafe void FreeMountPathEntityArray(stlp_std.MountPathEntityAllocator* r, CvEntities.MountPathEntity* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 320uL));
    }
}

/// <summary>
/// Returns r unchanged.
/// </summary>
[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.AppTypePatchStatusAllocator* CopyAppTypePatchStatusAllocator(stlp_std.AppTypePatchStatusAllocator* r, stlp_std.AppTypePatchStatusAllocator* s) {
    return r;
}

/// <summary>
/// Multiplier 184; __n = 4 gives 736.
/// </summary>
internal static unsafe void FreeAppTypePatchStatusArray(stlp_std.AppTypePatchStatusAllocator* r, App.AppTypePatchStatus* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 184uL));
    }
}

[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.OracleDataFileAllocator* CopyOracleDataFileAllocator(stlp_std.OracleDataFileAllocator* r, stlp_std.OracleDataFileAllocator* s) {
    return r;
}

/// <summary>
/// Also 184 per entry, so two entries give 368.
/// </summary>
internal static unsafe void FreeOracleDataFileArray(stlp_std.OracleDataFileAllocator* r, App.OracleDataFile* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 184uL));
    }
}

[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.OracleTableSpaceInfoAllocator* CopyOracleTableSpaceInfoAllocator(stlp_std.OracleTableSpaceInfoAllocator* r, stlp_std.OracleTableSpaceInfoAllocator* s) {
    return r;
}

/// <summary>
/// Multiplier 192; __n = 3 gives 576.
/// </summary>
internal static unsafe void FreeOracleTableSpaceInfoArray(stlp_std.OracleTableSpaceInfoAllocator* r, App.OracleTableSpaceInfo* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 192uL));
    }
}

[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.SnapVendorAllocator* CopySnapVendorAllocator(stlp_std.SnapVendorAllocator* r, stlp_std.SnapVendorAllocator* s) {
    return r;
}

/// <summary>
/// 136 per entry; __n = 5 gives 680.
/// </summary>
internal static unsafe void FreeSnapVendorArray(stlp_std.SnapVendorAllocator* r, App.SnapVendor* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 136uL));
    }
}

[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.DataPathsForSubclientAllocator* CopyDataPathsForSubclientAllocator(stlp_std.DataPathsForSubclientAllocator* r, stlp_std.DataPathsForSubclientAllocator* s) {
    return r;
}

/// <summary>
/// 144 per entry; two entries give 288.
/// </summary>
internal static unsafe void FreeDataPathsForSubclientArray(stlp_std.DataPathsForSubclientAllocator* r, App.DataPathsForSubclient* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 144uL));
    }
}

/// <summary>
/// Returns r.
/// </summary>
[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.VMSubClientEntityAllocator* CopyVMSubClientEntityAllocator(stlp_std.VMSubClientEntityAllocator* r, stlp_std.VMSubClientEntityAllocator* s) {
    return r;
}

/// <summary>
/// Multiplier 344; three entries give 1032.
/// </summary>
internal static unsafe void FreeVMSubClientEntityArray(stlp_std.VMSubClientEntityAllocator* r, VirtualServer.VMSubClientEntity* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 344uL));
    }
}

[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.LotuesNotesCommonPropAllocator* CopyLotuesNotesCommonPropAllocator(stlp_std.LotuesNotesCommonPropAllocator* r, stlp_std.LotuesNotesCommonPropAllocator* s) {
    return r;
}

/// <summary>
/// 368 per entry; __n = 2 gives 736.
/// </summary>
internal static unsafe void FreeLotuesNotesCommonPropArray(stlp_std.LotuesNotesCommonPropAllocator* r, App.LotuesNotesCommonProp* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 368uL));
    }
}

[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.EntityItemAllocator* CopyEntityItemAllocator(stlp_std.EntityItemAllocator* r, stlp_std.EntityItemAllocator* s) {
    return r;
}

/// <summary>
/// 208 per entry; four entries give 832.
/// </summary>
internal static unsafe void FreeEntityItemArray(stlp_std.EntityItemAllocator* r, App.EntityItem* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 208uL));
    }
}

/// <summary>
/// Identity return.
/// </summary>
[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.ExchangeSpecificSubclientInfoAllocator* CopyExchangeSpecificSubclientInfoAllocator(stlp_std.ExchangeSpecificSubclientInfoAllocator* r, stlp_std.ExchangeSpecificSubclientInfoAllocator* s) {
    return r;
}

/// <summary>
/// Multiplier 528; __n = 2 gives 1056.
/// </summary>
internal static unsafe void FreeExchangeSpecificSubclientInfoArray(stlp_std.ExchangeSpecificSubclientInfoAllocator* r, App.ExchangeSpecificSubclientInfo* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 528uL));
    }
}

[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.SQLFileInfoAllocator* CopySQLFileInfoAllocator(stlp_std.SQLFileInfoAllocator* r, stlp_std.SQLFileInfoAllocator* s) {
    return r;
}

/// <summary>
/// 488 per entry; three entries give 1464.
/// </summary>
internal static unsafe void FreeSQLFileInfoArray(stlp_std.SQLFileInfoAllocator* r, App.SQLFileInfo* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 488uL));
    }
}

[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.SQLFileGroupInfoAllocator* CopySQLFileGroupInfoAllocator(stlp_std.SQLFileGroupInfoAllocator* r, stlp_std.SQLFileGroupInfoAllocator* s) {
    return r;
}

/// <summary>
/// 296 per entry; __n = 4 gives 1184.
/// </summary>
internal static unsafe void FreeSQLFileGroupInfoArray(stlp_std.SQLFileGroupInfoAllocator* r, App.SQLFileGroupInfo* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 296uL));
    }
}

[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.SybaseIQDataspaceInfoAllocator* CopySybaseIQDataspaceInfoAllocator(stlp_std.SybaseIQDataspaceInfoAllocator* r, stlp_std.SybaseIQDataspaceInfoAllocator* s) {
    return r;
}

/// <summary>
/// Multiplier 376; two entries give 752.
/// </summary>
internal static unsafe void FreeSybaseIQDataspaceInfoArray(stlp_std.SybaseIQDataspaceInfoAllocator* r, App.SybaseIQDataspaceInfo* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 376uL));
    }
}

[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.AttributeInfoExAllocator* CopyAttributeInfoExAllocator(stlp_std.AttributeInfoExAllocator* r, stlp_std.AttributeInfoExAllocator* s) {
    return r;
}

/// <summary>
/// 248 per entry; __n = 3 gives 744.
/// </summary>
internal static unsafe void FreeAttributeInfoExArray(stlp_std.AttributeInfoExAllocator* r, App.AttributeInfoEx* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 248uL));
    }
}

/// <summary>
/// Returns r as passed.
/// </summary>
[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.SubClientContentsAllocator* CopySubClientContentsAllocator(stlp_std.SubClientContentsAllocator* r, stlp_std.SubClientContentsAllocator* s) {
    return r;
}

/// <summary>
/// 328 per entry; __n = 2 gives 656.
/// </summary>
internal static unsafe void FreeSubClientContentsArray(stlp_std.SubClientContentsAllocator* r, App.SubClientContents* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 328uL));
    }
}

[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.DataPathEntityAllocator* CopyDataPathEntityAllocator(stlp_std.DataPathEntityAllocator* r, stlp_std.DataPathEntityAllocator* s) {
    return r;
}

/// <summary>
/// 136 per entry; six entries give 816.
/// </summary>
internal static unsafe void FreeDataPathEntityArray(stlp_std.DataPathEntityAllocator* r, CvEntities.DataPathEntity* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 136uL));
    }
}

[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.CapabilitiesAllocator* CopyCapabilitiesAllocator(stlp_std.CapabilitiesAllocator* r, stlp_std.CapabilitiesAllocator* s) {
    return r;
}

/// <summary>
/// Multiplier 4; __n = 25 gives 100, the same scaling as the uint array.
/// </summary>
internal static unsafe void FreeCapabilitiesArray(stlp_std.CapabilitiesAllocator* r, App.Capabilities* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 4uL));
    }
}

[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.AttributeInfoAllocator* CopyAttributeInfoAllocator(stlp_std.AttributeInfoAllocator* r, stlp_std.AttributeInfoAllocator* s) {
    return r;
}

/// <summary>
/// 240 per entry; three entries give 720.
/// </summary>
internal static unsafe void FreeAttributeInfoArray(stlp_std.AttributeInfoAllocator* r, App.AttributeInfo* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 240uL));
    }
}

/// <summary>
/// Returns r.
/// </summary>
[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.SubClientInfoAllocator* CopySubClientInfoAllocator(stlp_std.SubClientInfoAllocator* r, stlp_std.SubClientInfoAllocator* s) {
    return r;
}

/// <summary>
/// Multiplier 560; two entries give 1120.
/// </summary>
internal static unsafe void FreeSubClientInfoArray(stlp_std.SubClientInfoAllocator* r, App.SubClientInfo* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 560uL));
    }
}

[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.BackupSetInfoAllocator* CopyBackupSetInfoAllocator(stlp_std.BackupSetInfoAllocator* r, stlp_std.BackupSetInfoAllocator* s) {
    return r;
}

/// <summary>
/// 296 per entry, the same as the SQL file-group array; __n = 3 gives 888.
/// </summary>
internal static unsafe void FreeBackupSetInfoArray(stlp_std.BackupSetInfoAllocator* r, App.BackupSetInfo* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 296uL));
    }
}

[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.ActivityControlOptionsAllocator* CopyActivityControlOptionsAllocator(stlp_std.ActivityControlOptionsAllocator* r, stlp_std.ActivityControlOptionsAllocator* s) {
    return r;
}

/// <summary>
/// 136 per entry; __n = 4 gives 544.
/// </summary>
internal static unsafe void FreeActivityControlOptionsArray(stlp_std.ActivityControlOptionsAllocator* r, App.ActivityControlOptions* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 136uL));
    }
}

[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.GroupAssociationAllocator* CopyGroupAssociationAllocator(stlp_std.GroupAssociationAllocator* r, stlp_std.GroupAssociationAllocator* s) {
    return r;
}

/// <summary>
/// 160 per entry; five entries give 800.
/// </summary>
internal static unsafe void FreeGroupAssociationArray(stlp_std.GroupAssociationAllocator* r, App.GroupAssociation* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 160uL));
    }
}

[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.InstanceInfoAllocator* CopyInstanceInfoAllocator(stlp_std.InstanceInfoAllocator* r, stlp_std.InstanceInfoAllocator* s) {
    return r;
}

/// <summary>
/// 176 per entry; __n = 2 gives 352.
/// </summary>
internal static unsafe void FreeInstanceInfoArray(stlp_std.InstanceInfoAllocator* r, App.InstanceInfo* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 176uL));
    }
}

/// <summary>
/// Returns r untouched.
/// </summary>
[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.OpWindowRuleAllocator* CopyOpWindowRuleAllocator(stlp_std.OpWindowRuleAllocator* r, stlp_std.OpWindowRuleAllocator* s) {
    return r;
}

/// <summary>
/// 240 per entry; four entries give 960.
/// </summary>
internal static unsafe void FreeOpWindowRuleArray(stlp_std.OpWindowRuleAllocator* r, App.OpWindowRule* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 240uL));
    }
}

[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.ComponentInfoAllocator* CopyComponentInfoAllocator(stlp_std.ComponentInfoAllocator* r, stlp_std.ComponentInfoAllocator* s) {
    return r;
}

/// <summary>
/// 176 per entry; __n = 3 gives 528.
/// </summary>
internal static unsafe void FreeComponentInfoArray(stlp_std.ComponentInfoAllocator* r, App.ComponentInfo* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 176uL));
    }
}

[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.IDAInfoAllocator* CopyIDAInfoAllocator(stlp_std.IDAInfoAllocator* r, stlp_std.IDAInfoAllocator* s) {
    return r;
}

/// <summary>
/// Multiplier 408; two entries give 816.
/// </summary>
internal static unsafe void FreeIDAInfoArray(stlp_std.IDAInfoAllocator* r, App.IDAInfo* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 408uL));
    }
}

[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.FirewallTPPMAllocator* CopyFirewallTPPMAllocator(stlp_std.FirewallTPPMAllocator* r, stlp_std.FirewallTPPMAllocator* s) {
    return r;
}

/// <summary>
/// 144 per entry; __n = 5 gives 720.
/// </summary>
internal static unsafe void FreeFirewallTPPMArray(stlp_std.FirewallTPPMAllocator* r, App.FirewallTPPM* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 144uL));
    }
}

[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.RestrictionToAllocator* CopyRestrictionToAllocator(stlp_std.RestrictionToAllocator* r, stlp_std.RestrictionToAllocator* s) {
    return r;
}

/// <summary>
/// 152 per entry; three entries give 456.
/// </summary>
internal static unsafe void FreeRestrictionToArray(stlp_std.RestrictionToAllocator* r, App.RestrictionTo* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 152uL));
    }
}

[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.PortRangeAllocator* CopyPortRangeAllocator(stlp_std.PortRangeAllocator* r, stlp_std.PortRangeAllocator* s) {
    return r;
}

/// <summary>
/// Multiplier 128; __n = 8 gives 1024.
/// </summary>
internal static unsafe void FreePortRangeArray(stlp_std.PortRangeAllocator* r, App.PortRange* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 128uL));
    }
}

[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.FirewallOutGoingRoutesAllocator* CopyFirewallOutGoingRoutesAllocator(stlp_std.FirewallOutGoingRoutesAllocator* r, stlp_std.FirewallOutGoingRoutesAllocator* s) {
    return r;
}

/// <summary>
/// 184 per entry; two entries give 368.
/// </summary>
internal static unsafe void FreeFirewallOutGoingRoutesArray(stlp_std.FirewallOutGoingRoutesAllocator* r, App.FirewallOutGoingRoutes* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 184uL));
    }
}

[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.ThrottleScheduleOptionAllocator* CopyThrottleScheduleOptionAllocator(stlp_std.ThrottleScheduleOptionAllocator* r, stlp_std.ThrottleScheduleOptionAllocator* s) {
    return r;
}

/// <summary>
/// 160 per entry; __n = 3 gives 480.
/// </summary>
internal static unsafe void FreeThrottleScheduleOptionArray(stlp_std.ThrottleScheduleOptionAllocator* r, App.ThrottleScheduleOption* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 160uL));
    }
}

[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.DataInterfacePairAllocator* CopyDataInterfacePairAllocator(stlp_std.DataInterfacePairAllocator* r, stlp_std.DataInterfacePairAllocator* s) {
    return r;
}

/// <summary>
/// 144 per entry; four entries give 576.
/// </summary>
internal static unsafe void FreeDataInterfacePairArray(stlp_std.DataInterfacePairAllocator* r, App.DataInterfacePair* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 144uL));
    }
}

/// <summary>
/// Returns r.
/// </summary>
[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.RegistryKeyInfoAllocator* CopyRegistryKeyInfoAllocator(stlp_std.RegistryKeyInfoAllocator* r, stlp_std.RegistryKeyInfoAllocator* s) {
    return r;
}

/// <summary>
/// 328 per entry; __n = 3 gives 984.
/// </summary>
internal static unsafe void FreeRegistryKeyInfoArray(stlp_std.RegistryKeyInfoAllocator* r, App.RegistryKeyInfo* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 328uL));
    }
}

[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.BackupsetSCPolicyAssociationAllocator* CopyBackupsetSCPolicyAssociationAllocator(stlp_std.BackupsetSCPolicyAssociationAllocator* r, stlp_std.BackupsetSCPolicyAssociationAllocator* s) {
    return r;
}

/// <summary>
/// 144 per entry; two entries give 288.
/// </summary>
internal static unsafe void FreeBackupsetSCPolicyAssociationArray(stlp_std.BackupsetSCPolicyAssociationAllocator* r, App.BackupsetSCPolicyAssociation* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 144uL));
    }
}

[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.DAGMemberServerAllocator* CopyDAGMemberServerAllocator(stlp_std.DAGMemberServerAllocator* r, stlp_std.DAGMemberServerAllocator* s) {
    return r;
}

/// <summary>
/// 176 per entry; __n = 4 gives 704.
/// </summary>
internal static unsafe void FreeDAGMemberServerArray(stlp_std.DAGMemberServerAllocator* r, App.DAGMemberServer* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 176uL));
    }
}

[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.OpaqueCommonRecordAllocator* CopyOpaqueCommonRecordAllocator(stlp_std.OpaqueCommonRecordAllocator* r, stlp_std.OpaqueCommonRecordAllocator* s) {
    return r;
}

/// <summary>
/// The element type is Common.FixedStateBlock and the multiplier is 272; two entries give 544.
/// </summary>
internal static unsafe void FreeOpaqueCommonRecordArray(stlp_std.OpaqueCommonRecordAllocator* r, Common.FixedStateBlock* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 272uL));
    }
}

[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.XenServerInfoAllocator* CopyXenServerInfoAllocator(stlp_std.XenServerInfoAllocator* r, stlp_std.XenServerInfoAllocator* s) {
    return r;
}

/// <summary>
/// 176 per entry; __n = 5 gives 880.
/// </summary>
internal static unsafe void FreeXenServerInfoArray(stlp_std.XenServerInfoAllocator* r, App.XenServerInfo* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 176uL));
    }
}

[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.MemberServerAllocator* CopyMemberServerAllocator(stlp_std.MemberServerAllocator* r, stlp_std.MemberServerAllocator* s) {
    return r;
}

/// <summary>
/// 128 per entry; three entries give 384.
/// </summary>
internal static unsafe void FreeMemberServerArray(stlp_std.MemberServerAllocator* r, App.MemberServer* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 128uL));
    }
}

[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.ArrayInterfaceAllocator* CopyArrayInterfaceAllocator(stlp_std.ArrayInterfaceAllocator* r, stlp_std.ArrayInterfaceAllocator* s) {
    return r;
}

/// <summary>
/// 176 per entry; __n = 2 gives 352.
/// </summary>
internal static unsafe void FreeArrayInterfaceArray(stlp_std.ArrayInterfaceAllocator* r, Common.ArrayInterface* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 176uL));
    }
}

[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.IdNameAllocator* CopyIdNameAllocator(stlp_std.IdNameAllocator* r, stlp_std.IdNameAllocator* s) {
    return r;
}

/// <summary>
/// 208 per entry; __n = 3 gives 624.
/// </summary>
internal static unsafe void FreeIdNameArray(stlp_std.IdNameAllocator* r, App.IdName* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 208uL));
    }
}

/// <summary>
/// Returns r.
/// </summary>
[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.vServerAllocator* CopyvServerAllocator(stlp_std.vServerAllocator* r, stlp_std.vServerAllocator* s) {
    return r;
}

/// <summary>
/// 272 per entry; four entries give 1088.
/// </summary>
internal static unsafe void FreevServerArray(stlp_std.vServerAllocator* r, App.vServer* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 272uL));
    }
}

[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.ComponentEntityAllocator* CopyComponentEntityAllocator(stlp_std.ComponentEntityAllocator* r, stlp_std.ComponentEntityAllocator* s) {
    return r;
}

/// <summary>
/// Multiplier 352; two entries give 704.
/// </summary>
internal static unsafe void FreeComponentEntityArray(stlp_std.ComponentEntityAllocator* r, CvEntities.ComponentEntity* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 352uL));
    }
}

[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.LicenseEntityAllocator* CopyLicenseEntityAllocator(stlp_std.LicenseEntityAllocator* r, stlp_std.LicenseEntityAllocator* s) {
    return r;
}

/// <summary>
/// 288 per entry; __n = 3 gives 864.
/// </summary>
internal static unsafe void FreeLicenseEntityArray(stlp_std.LicenseEntityAllocator* r, CvEntities.LicenseEntity* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 288uL));
    }
}

[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.StoragePolicyEntityAllocator* CopyStoragePolicyEntityAllocator(stlp_std.StoragePolicyEntityAllocator* r, stlp_std.StoragePolicyEntityAllocator* s) {
    return r;
}

/// <summary>
/// 320 per entry; __n = 4 gives 1280.
/// </summary>
internal static unsafe void FreeStoragePolicyEntityArray(stlp_std.StoragePolicyEntityAllocator* r, CvEntities.StoragePolicyEntity* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 320uL));
    }
}

[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.ContentIndexingClusterEntityAllocator* CopyContentIndexingClusterEntityAllocator(stlp_std.ContentIndexingClusterEntityAllocator* r, stlp_std.ContentIndexingClusterEntityAllocator* s) {
    return r;
}

/// <summary>
/// 288 per entry; two entries give 576.
/// </summary>
internal static unsafe void FreeContentIndexingClusterEntityArray(stlp_std.ContentIndexingClusterEntityAllocator* r, CvEntities.ContentIndexingClusterEntity* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 288uL));
    }
}

[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.AvailableContentIndexingClustersAllocator* CopyAvailableContentIndexingClustersAllocator(stlp_std.AvailableContentIndexingClustersAllocator* r, stlp_std.AvailableContentIndexingClustersAllocator* s) {
    return r;
}

/// <summary>
/// 184 per entry; __n = 5 gives 920.
/// </summary>
internal static unsafe void FreeAvailableContentIndexingClustersArray(stlp_std.AvailableContentIndexingClustersAllocator* r, CVInstallManager.AvailableContentIndexingClusters* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 184uL));
    }
}

[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.AvailableWebServersAllocator* CopyAvailableWebServersAllocator(stlp_std.AvailableWebServersAllocator* r, stlp_std.AvailableWebServersAllocator* s) {
    return r;
}

/// <summary>
/// 136 per entry; three entries give 408.
/// </summary>
internal static unsafe void FreeAvailableWebServersArray(stlp_std.AvailableWebServersAllocator* r, CVInstallManager.AvailableWebServers* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 136uL));
    }
}

[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.EDCGroupsAllocator* CopyEDCGroupsAllocator(stlp_std.EDCGroupsAllocator* r, stlp_std.EDCGroupsAllocator* s) {
    return r;
}

/// <summary>
/// 176 per entry; __n = 6 gives 1056.
/// </summary>
internal static unsafe void FreeEDCGroupsArray(stlp_std.EDCGroupsAllocator* r, CVInstallManager.EDCGroups* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 176uL));
    }
}

/// <summary>
/// Returns r.
/// </summary>
[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.SIMApplicationInstanceAllocator* CopySIMApplicationInstanceAllocator(stlp_std.SIMApplicationInstanceAllocator* r, stlp_std.SIMApplicationInstanceAllocator* s) {
    return r;
}

/// <summary>
/// Multiplier 264; two entries give 528.
/// </summary>
internal static unsafe void FreeSIMApplicationInstanceArray(stlp_std.SIMApplicationInstanceAllocator* r, CVInstallManager.SIMApplicationInstance* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 264uL));
    }
}

[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.PackageInformationAllocator* CopyPackageInformationAllocator(stlp_std.PackageInformationAllocator* r, stlp_std.PackageInformationAllocator* s) {
    return r;
}

/// <summary>
/// 512 per entry; __n = 3 gives 1536.
/// </summary>
internal static unsafe void FreePackageInformationArray(stlp_std.PackageInformationAllocator* r, CVInstallManager.PackageInformation* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 512uL));
    }
}

[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.AddOnComponentsAllocator* CopyAddOnComponentsAllocator(stlp_std.AddOnComponentsAllocator* r, stlp_std.AddOnComponentsAllocator* s) {
    return r;
}

/// <summary>
/// 128 per entry; four entries give 512.
/// </summary>
internal static unsafe void FreeAddOnComponentsArray(stlp_std.AddOnComponentsAllocator* r, CVInstallManager.AddOnComponents* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 128uL));
    }
}

[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.ClientsCompositionAllocator* CopyClientsCompositionAllocator(stlp_std.ClientsCompositionAllocator* r, stlp_std.ClientsCompositionAllocator* s) {
    return r;
}

/// <summary>
/// Multiplier 360; two entries give 720.
/// </summary>
internal static unsafe void FreeClientsCompositionArray(stlp_std.ClientsCompositionAllocator* r, CVInstallManager.ClientsComposition* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 360uL));
    }
}

[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.DialogAllocator* CopyDialogAllocator(stlp_std.DialogAllocator* r, stlp_std.DialogAllocator* s) {
    return r;
}

/// <summary>
/// 176 per entry; __n = 3 gives 528.
/// </summary>
internal static unsafe void FreeDialogArray(stlp_std.DialogAllocator* r, CVInstallManager.Dialog* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 176uL));
    }
}

[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.ClientInfoAllocator* CopyClientInfoAllocator(stlp_std.ClientInfoAllocator* r, stlp_std.ClientInfoAllocator* s) {
    return r;
}

/// <summary>
/// 136 per entry; __n = 2 gives 272.
/// </summary>
internal static unsafe void FreeClientInfoArray(stlp_std.ClientInfoAllocator* r, TMMsg.ClientInfo* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 136uL));
    }
}

[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.ADServerInfoAllocator* CopyADServerInfoAllocator(stlp_std.ADServerInfoAllocator* r, stlp_std.ADServerInfoAllocator* s) {
    return r;
}

/// <summary>
/// 232 per entry; four entries give 928.
/// </summary>
internal static unsafe void FreeADServerInfoArray(stlp_std.ADServerInfoAllocator* r, TMMsg.ADServerInfo* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 232uL));
    }
}

/// <summary>
/// Returns r.
/// </summary>
[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.VHardDiskAllocator* CopyVHardDiskAllocator(stlp_std.VHardDiskAllocator* r, stlp_std.VHardDiskAllocator* s) {
    return r;
}

/// <summary>
/// 184 per entry; __n = 3 gives 552.
/// </summary>
internal static unsafe void FreeVHardDiskArray(stlp_std.VHardDiskAllocator* r, Ida.VHardDisk* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 184uL));
    }
}

[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.SecurityGroupsAllocator* CopySecurityGroupsAllocator(stlp_std.SecurityGroupsAllocator* r, stlp_std.SecurityGroupsAllocator* s) {
    return r;
}

/// <summary>
/// Multiplier 168; two entries give 336.
/// </summary>
internal static unsafe void FreeSecurityGroupsArray(stlp_std.SecurityGroupsAllocator* r, Ida.SecurityGroups* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 168uL));
    }
}

[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.VMOpReqAllocator* CopyVMOpReqAllocator(stlp_std.VMOpReqAllocator* r, stlp_std.VMOpReqAllocator* s) {
    return r;
}

/// <summary>
/// 216 per entry; __n = 5 gives 1080.
/// </summary>
internal static unsafe void FreeVMOpReqArray(stlp_std.VMOpReqAllocator* r, Ida.VMOpReq* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 216uL));
    }
}

[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.VMSnapOpReqAllocator* CopyVMSnapOpReqAllocator(stlp_std.VMSnapOpReqAllocator* r, stlp_std.VMSnapOpReqAllocator* s) {
    return r;
}

/// <summary>
/// 136 per entry; three entries give 408.
/// </summary>
internal static unsafe void FreeVMSnapOpReqArray(stlp_std.VMSnapOpReqAllocator* r, Ida.VMSnapOpReq* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 136uL));
    }
}

[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.AdditionalFlagAllocator* CopyAdditionalFlagAllocator(stlp_std.AdditionalFlagAllocator* r, stlp_std.AdditionalFlagAllocator* s) {
    return r;
}

/// <summary>
/// 224 per entry; __n = 4 gives 896.
/// </summary>
internal static unsafe void FreeAdditionalFlagArray(stlp_std.AdditionalFlagAllocator* r, databrowse.AdditionalFlag* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 224uL));
    }
}

[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.FilteredBrowseFieldAllocator* CopyFilteredBrowseFieldAllocator(stlp_std.FilteredBrowseFieldAllocator* r, stlp_std.FilteredBrowseFieldAllocator* s) {
    return r;
}

/// <summary>
/// Multiplier 4; twelve entries give 48.
/// </summary>
internal static unsafe void FreeFilteredBrowseFieldArray(stlp_std.FilteredBrowseFieldAllocator* r, databrowse.FilteredBrowseField* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 4uL));
    }
}

/// <summary>
/// Returns r and writes nothing.
/// </summary>
[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.SelectItemAllocator* CopySelectItemAllocator(stlp_std.SelectItemAllocator* r, stlp_std.SelectItemAllocator* s) {
    return r;
}

/// <summary>
/// 200 per entry; __n = 3 gives 600.
/// </summary>
internal static unsafe void FreeSelectItemArray(stlp_std.SelectItemAllocator* r, databrowse.SelectItem* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 200uL));
    }
}

/// <summary>
/// Returns r.
/// </summary>
[System.Runtime.CompilerServices.SpecialNameAttribute()]
internal static unsafe stlp_std.CriteriaAllocator* CopyCriteriaAllocator(stlp_std.CriteriaAllocator* r, stlp_std.CriteriaAllocator* s) {
    return r;
}

/// <summary>
/// 136 per entry; __n = 2 gives 272, and a null __p returns at once.
/// </summary>
internal static unsafe void FreeCriteriaArray(stlp_std.CriteriaAllocator* r, databrowse.Criteria* __p, ulong __n) {
    if ((__p != null)) {
        adhy(((void*)(__p)), (__n * 136uL));
    }
}
}
