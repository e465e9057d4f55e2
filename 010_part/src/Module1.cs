/*
 * Manages the lifetime of native structures reached through raw pointers, and stores managed
 * objects in 8-byte slots that native memory can hold. The DestroyAndFree overloads run a teardown
 * routine for their type and then release the block through the imported delete, but only when bit
 * 0 of their flag is set. The Construct, Destroy and Assign overloads set up, tear down or copy a
 * value in place, and many of them have no body and leave memory as it is. The handle families for
 * the server interface, restore receiver, job client, app manager and archive all use one order:
 * Alloc writes a GCHandle into the slot, Set stores the target, Get or Read casts it back, and
 * Free releases the handle and zeroes the slot. The pointer readers and handle helpers treat the
 * first eight bytes at their argument as the value they read or write.
 */
using TelleVia;

internal partial class Module1
{
    /// <summary>
    /// RestoreSucceeded calls this native check, passing a RALNEREXRestore reinterpreted as
    /// FclRestore. The U1 return marshaling reads a single byte: zero means false and any other
    /// value means true. Because SetLastError is on, Marshal.GetLastWin32Error can report the
    /// native error code right after the call.
    /// </summary>
    [System.Runtime.InteropServices.DllImportAttribute("msvcrt", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static unsafe extern bool ValidateInitDataV2(FclRestore* p0, FSRInitDataVer2* p1);
    
    /// <summary>
    /// DestroyAndFree(CVSession*) uses this native routine as its teardown before the optional
    /// delete. If it released the block itself, the later delete on the same pointer would release
    /// it a second time.
    /// </summary>
    [System.Runtime.InteropServices.DllImportAttribute("msvcrt", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static unsafe extern void ReleaseSession(CVSession* p0);
    
    /// <summary>
    /// Every DestroyAndFree overload calls this native release with the pointer it has just torn
    /// down, and only when bit 0 of its flag is set. SetLastError is on here as well.
    /// </summary>
    [System.Runtime.InteropServices.DllImportAttribute("msvcrt", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static unsafe extern void delete(void* p0);
    
    /// <summary>
    /// The teardown routine avem runs first, because it still reads the block. The block is then
    /// freed only when bit 0 of s is set. For example, s = 1 or s = 3 frees it, while s = 0 or s =
    /// 2 only tears it down and leaves the memory with the caller. The same r is returned in both
    /// cases, so after a freeing call the result is a dangling address: it may be compared but not
    /// dereferenced.
    /// </summary>
    internal static unsafe void* DestroyAndFree(StlPort.NativeBlock18* r, uint s)
    {
        avem(r);
        // Only the low bit of s is tested, so all higher bits are ignored. For example, s =
        // 0xFFFFFFFE tears the block down without freeing it.
        if (0 != (1 & s)) {
            delete(r);
        }
        return r;
    }
    
    /// <summary>
    /// Same order as the NativeBlock18 overload, with avep as the teardown. A caller whose
    /// NativeBlock17 memory is owned elsewhere passes s = 0, so only avep runs and delete is
    /// skipped.
    /// </summary>
    internal static unsafe void* DestroyAndFree(StlPort.NativeBlock17* r, uint s)
    {
        avep(r);
        if (0 != (1 & s)) {
            delete(r);
        }
        return r;
    }
    
    /// <summary>
    /// aves tears down the NativeBlock20 first. With s = 0xFFFFFFFF, bit 0 is set, so the block is
    /// then passed to delete.
    /// </summary>
    internal static unsafe void* DestroyAndFree(StlPort.NativeBlock20* r, uint s)
    {
        aves(r);
        if (0 != (1 & s)) {
            delete(r);
        }
        return r;
    }
    
    /// <summary>
    /// Same steps with avev as the teardown. delete must not be reached twice for one block, so a
    /// block freed here must not be passed to any DestroyAndFree overload again with bit 0 set.
    /// </summary>
    internal static unsafe void* DestroyAndFree(StlPort.NativeBlock22* r, uint s)
    {
        avev(r);
        if (0 != (1 & s)) {
            delete(r);
        }
        return r;
    }
    
    /// <summary>
    /// avey tears down the NativeBlock24. The returned pointer equals r whatever the flag was, so
    /// the return value does not show whether the memory was freed.
    /// </summary>
    internal static unsafe void* DestroyAndFree(StlPort.NativeBlock24* r, uint s)
    {
        avey(r);
        if (0 != (1 & s)) {
            delete(r);
        }
        return r;
    }
    
    /// <summary>
    /// Teardown by avfb, then an optional free. This is the NativeBlock23 variant of the same
    /// two-step order.
    /// </summary>
    internal static unsafe void* DestroyAndFree(StlPort.NativeBlock23* r, uint s)
    {
        avfb(r);
        if (0 != (1 & s)) {
            delete(r);
        }
        return r;
    }
    
    /// <summary>
    /// avfe runs on the NativeBlock78 before any release, so it never sees freed memory.
    /// </summary>
    internal static unsafe void* DestroyAndFree(StlPort.NativeBlock78* r, uint s)
    {
        avfe(r);
        if (0 != (1 & s)) {
            delete(r);
        }
        return r;
    }
    
    /// <summary>
    /// Same teardown-then-optional-free order for NativeBlock79, using avfh.
    /// </summary>
    internal static unsafe void* DestroyAndFree(StlPort.NativeBlock79* r, uint s)
    {
        avfh(r);
        if (0 != (1 & s)) {
            delete(r);
        }
        return r;
    }
    
    /// <summary>
    /// NativeBlock80 variant: avfk runs first, and delete runs only for an odd s.
    /// </summary>
    internal static unsafe void* DestroyAndFree(StlPort.NativeBlock80* r, uint s)
    {
        avfk(r);
        if (0 != (1 & s)) {
            delete(r);
        }
        return r;
    }
    
    /// <summary>
    /// For a PredictionDataPtrHandle, avfn runs as the teardown. The handle's own memory is then
    /// freed only when bit 0 of s is set.
    /// </summary>
    internal static unsafe void* DestroyAndFree(StlPort.PredictionDataPtrHandle* r, uint s)
    {
        avfn(r);
        if (0 != (1 & s)) {
            delete(r);
        }
        return r;
    }
    
    /// <summary>
    /// NativeBlock83 variant, using avfq as the teardown.
    /// </summary>
    internal static unsafe void* DestroyAndFree(StlPort.NativeBlock83* r, uint s)
    {
        avfq(r);
        if (0 != (1 & s)) {
            delete(r);
        }
        return r;
    }
    
    /// <summary>
    /// For a LogicalMediaPtrHandle, avft runs and the block is then released only for an odd s,
    /// such as 1.
    /// </summary>
    internal static unsafe void* DestroyAndFree(StlPort.LogicalMediaPtrHandle* r, uint s)
    {
        avft(r);
        if (0 != (1 & s)) {
            delete(r);
        }
        return r;
    }
    
    /// <summary>
    /// NativeBlock81 variant, using avfw before the optional delete.
    /// </summary>
    internal static unsafe void* DestroyAndFree(StlPort.NativeBlock81* r, uint s)
    {
        avfw(r);
        if (0 != (1 & s)) {
            delete(r);
        }
        return r;
    }
    
    /// <summary>
    /// NativeBlock21 variant, using avfz before the optional delete.
    /// </summary>
    internal static unsafe void* DestroyAndFree(StlPort.NativeBlock21* r, uint s)
    {
        avfz(r);
        if (0 != (1 & s)) {
            delete(r);
        }
        return r;
    }
    
    [System.Runtime.CompilerServices.SpecialNameAttribute()]
    internal static unsafe CVSP_Object* Construct(CVSP_Object* r, CVSP_Object* @in)
    {
        *((long*)(r)) = 0;
        auey(r, @in);
        return r;
    }
    
    /// <summary>
    /// Same order as the StlPort overloads, but the teardown is the imported ReleaseSession. The
    /// session is released before delete runs, so ReleaseSession never works on freed memory. With
    /// s = 0 the session is released but its memory stays allocated.
    /// </summary>
    internal static unsafe void* DestroyAndFree(CVSession* r, uint s)
    {
        ReleaseSession(r);
        if (0 != (1 & s)) {
            delete(r);
        }
        return r;
    }
    
    /// <summary>
    /// NativeBlock19 variant, using avgc as the teardown before the optional delete.
    /// </summary>
    internal static unsafe void* DestroyAndFree(StlPort.NativeBlock19* r, uint s)
    {
        avgc(r);
        if (0 != (1 & s)) {
            delete(r);
        }
        return r;
    }
    
    /// <summary>
    /// Has no body, so calling it leaves every field of the restore object unchanged and frees
    /// nothing.
    /// </summary>
    internal static unsafe void Destroy(RALNEREXRestore* r)
    {
    }
    
    /// <summary>
    /// Neither pointer is checked for null here. Both go straight to the native check.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool RestoreSucceeded(RALNEREXRestore* r, FSRInitDataVer2* idata)
    {
        // r is reinterpreted as FclRestore*, so a RALNEREXRestore must begin with the FclRestore
        // layout. The result depends only on ValidateInitDataV2: false when the init data fail
        // that check, true otherwise. Nothing else about the restore is examined here.
        if (!ValidateInitDataV2(((FclRestore*)(r)), idata)) {
            return false;
        }
        return true;
    }
    
    /// <summary>
    /// Returns r without writing to it, so the buffer keeps whatever bytes the memory already held.
    /// Any field that must start at zero has to be set by the caller.
    /// </summary>
    internal static unsafe StlPort.Item48Buffer* Construct(StlPort.Item48Buffer* r)
    {
        return r;
    }
    
    /// <summary>
    /// Like the Construct above, this has no body. Construction and destruction both leave the
    /// memory untouched, and freeing it is left to the owner.
    /// </summary>
    internal static unsafe void Destroy(StlPort.Item48Buffer* r)
    {
    }
    
    /// <summary>
    /// Has no body, so nothing inside the UIntBuffer is released.
    /// </summary>
    internal static unsafe void Destroy(StlPort.UIntBuffer* r)
    {
    }
    
    /// <summary>
    /// Treats the first 8 bytes at r as a 64-bit address and returns it as int*. Nothing is
    /// dereferenced here, so a zero slot yields a null int*, which the caller must check before
    /// reading through it.
    /// </summary>
    internal static unsafe int* ReadIntPointer(StlPort.lv* r)
    {
        return ((int*)(*((long*)(r))));
    }
    
    /// <summary>
    /// Has no body, so it leaves the IntBuffer unchanged.
    /// </summary>
    internal static unsafe void Destroy(StlPort.IntBuffer* r)
    {
    }
    
    /// <summary>
    /// Same read as ReadIntPointer, but typed as Item48*. For example, a slot holding 0x1000
    /// returns a pointer to address 0x1000, and indexing that pointer steps by sizeof(Item48).
    /// </summary>
    internal static unsafe StlPort.Item48* ReadItem48Pointer(StlPort.kx* r)
    {
        return ((StlPort.Item48*)(*((long*)(r))));
    }
    
    /// <summary>
    /// Returns r unchanged, in the same way as the Item48Buffer Construct.
    /// </summary>
    internal static unsafe StlPort.Item80Buffer* Construct(StlPort.Item80Buffer* r)
    {
        return r;
    }
    
    /// <summary>
    /// Has no body, so it leaves the Item80Buffer unchanged.
    /// </summary>
    internal static unsafe void Destroy(StlPort.Item80Buffer* r)
    {
    }
    
    /// <summary>
    /// Reads the first 8 bytes at r as the address of an Item80. A zero slot gives a null pointer,
    /// and no check is made.
    /// </summary>
    internal static unsafe StlPort.Item80* ReadItem80Pointer(StlPort.kv* r)
    {
        return ((StlPort.Item80*)(*((long*)(r))));
    }
    
    /// <summary>
    /// The buffer Destroy overloads from here through DocOptionBuffer all have no body and release
    /// nothing.
    /// </summary>
    internal static unsafe void Destroy(StlPort.IdIdNameBuffer* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.SybaseDatabaseBuffer* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.MySqlDatabaseBuffer* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.AuxDbMapBuffer* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.VmwDiskOptionsBuffer* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.VmwOptionsBuffer* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.DocSourcePathBuffer* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.DocOptionBuffer* r)
    {
    }
    
    /// <summary>
    /// Returns r unchanged. The IpAddressBuffer keeps its existing bytes.
    /// </summary>
    internal static unsafe StlPort.IpAddressBuffer* Construct(StlPort.IpAddressBuffer* r)
    {
        return r;
    }
    
    /// <summary>
    /// Has no body, matching the Construct above, so no memory is changed or freed.
    /// </summary>
    internal static unsafe void Destroy(StlPort.IpAddressBuffer* r)
    {
    }
    
    /// <summary>
    /// Returns r unchanged. The ProtocolBuffer keeps its existing bytes.
    /// </summary>
    internal static unsafe StlPort.ProtocolBuffer* Construct(StlPort.ProtocolBuffer* r)
    {
        return r;
    }
    
    internal static unsafe void Destroy(StlPort.ProtocolBuffer* r)
    {
    }
    
    /// <summary>
    /// Returns r unchanged. The Construct and Destroy pairs for yc through yh do nothing to the
    /// memory they are given.
    /// </summary>
    internal static unsafe StlPort.yc* Construct(StlPort.yc* r)
    {
        return r;
    }
    
    internal static unsafe void Destroy(StlPort.yc* r)
    {
    }
    
    internal static unsafe StlPort.yd* Construct(StlPort.yd* r)
    {
        return r;
    }
    
    internal static unsafe void Destroy(StlPort.yd* r)
    {
    }
    
    internal static unsafe StlPort.ye* Construct(StlPort.ye* r)
    {
        return r;
    }
    
    internal static unsafe void Destroy(StlPort.ye* r)
    {
    }
    
    internal static unsafe StlPort.yf* Construct(StlPort.yf* r)
    {
        return r;
    }
    
    internal static unsafe void Destroy(StlPort.yf* r)
    {
    }
    
    internal static unsafe StlPort.yg* Construct(StlPort.yg* r)
    {
        return r;
    }
    
    internal static unsafe void Destroy(StlPort.yg* r)
    {
    }
    
    internal static unsafe StlPort.yh* Construct(StlPort.yh* r)
    {
        return r;
    }
    
    internal static unsafe void Destroy(StlPort.yh* r)
    {
    }
    
    /// <summary>
    /// The Destroy overloads for yi through zw have no body. Calling any of them changes no memory.
    /// </summary>
    internal static unsafe void Destroy(StlPort.yi* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.yj* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.yk* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.yl* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.ym* r)
    {
    }
    
    internal static unsafe StlPort.yn* Construct(StlPort.yn* r)
    {
        return r;
    }
    
    internal static unsafe void Destroy(StlPort.yn* r)
    {
    }
    
    internal static unsafe StlPort.yo* Construct(StlPort.yo* r)
    {
        return r;
    }
    
    internal static unsafe void Destroy(StlPort.yo* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.yp* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.yq* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.yr* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.ys* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.yt* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.yu* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.yv* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.yw* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.yx* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.yy* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.yz* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.za* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.zb* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.zc* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.zd* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.ze* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.zf* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.zg* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.zh* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.zi* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.zj* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.zk* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.zl* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.zm* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.zn* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.zo* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.zp* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.zq* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.zr* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.zs* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.zt* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.zu* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.zv* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.zw* r)
    {
    }
    
    /// <summary>
    /// Returns r unchanged. Each Construct and Destroy pair from zx through aaf leaves memory as it
    /// is.
    /// </summary>
    internal static unsafe StlPort.zx* Construct(StlPort.zx* r)
    {
        return r;
    }
    
    internal static unsafe void Destroy(StlPort.zx* r)
    {
    }
    
    internal static unsafe StlPort.zy* Construct(StlPort.zy* r)
    {
        return r;
    }
    
    internal static unsafe void Destroy(StlPort.zy* r)
    {
    }
    
    internal static unsafe StlPort.zz* Construct(StlPort.zz* r)
    {
        return r;
    }
    
    internal static unsafe void Destroy(StlPort.zz* r)
    {
    }
    
    internal static unsafe StlPort.aaa* Construct(StlPort.aaa* r)
    {
        return r;
    }
    
    internal static unsafe void Destroy(StlPort.aaa* r)
    {
    }
    
    internal static unsafe StlPort.aab* Construct(StlPort.aab* r)
    {
        return r;
    }
    
    internal static unsafe void Destroy(StlPort.aab* r)
    {
    }
    
    internal static unsafe StlPort.aac* Construct(StlPort.aac* r)
    {
        return r;
    }
    
    internal static unsafe void Destroy(StlPort.aac* r)
    {
    }
    
    internal static unsafe StlPort.aad* Construct(StlPort.aad* r)
    {
        return r;
    }
    
    internal static unsafe void Destroy(StlPort.aad* r)
    {
    }
    
    internal static unsafe StlPort.aae* Construct(StlPort.aae* r)
    {
        return r;
    }
    
    internal static unsafe void Destroy(StlPort.aae* r)
    {
    }
    
    internal static unsafe StlPort.aaf* Construct(StlPort.aaf* r)
    {
        return r;
    }
    
    internal static unsafe void Destroy(StlPort.aaf* r)
    {
    }
    
    /// <summary>
    /// Returns r unchanged. Like the other allocator pairs below, it keeps no state in the memory
    /// at r.
    /// </summary>
    internal static unsafe StlPort.ReportParameterCellAllocator* Construct(StlPort.ReportParameterCellAllocator* r)
    {
        return r;
    }
    
    internal static unsafe void Destroy(StlPort.ReportParameterCellAllocator* r)
    {
    }
    
    /// <summary>
    /// Has no body. There is no matching Construct for this allocator here.
    /// </summary>
    internal static unsafe void Destroy(StlPort.FilteredBrowseCriteriaAllocator* r)
    {
    }
    
    /// <summary>
    /// Returns r unchanged, so the allocator memory is not initialized.
    /// </summary>
    internal static unsafe StlPort.UInt32BufferAllocator* Construct(StlPort.UInt32BufferAllocator* r)
    {
        return r;
    }
    
    internal static unsafe void Destroy(StlPort.UInt32BufferAllocator* r)
    {
    }
    
    /// <summary>
    /// Returns r unchanged. The matching Destroy below is also empty.
    /// </summary>
    internal static unsafe StlPort.ReportTemplateAllocator* Construct(StlPort.ReportTemplateAllocator* r)
    {
        return r;
    }
    
    internal static unsafe void Destroy(StlPort.ReportTemplateAllocator* r)
    {
    }
    
    /// <summary>
    /// The Destroy overloads for allocators from ReviewSetAllocator through
    /// DataTypePointerAllocator all have no body and free nothing.
    /// </summary>
    internal static unsafe void Destroy(StlPort.ReviewSetAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.WebServerAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.MonitoringPolicyAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.LMCriteriaAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.MediaAgentAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.LibraryAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.LocationAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.ShelfAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.TrackingPolicyAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.SpareMediaGroupAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.MediaAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.SubStoreAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.DriveAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.MountPathAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.AppTypePatchStatusAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.OracleDataFileAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.OracleTableSpaceInfoAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.SnapVendorAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.DataPathsForSubclientAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.VMSubClientAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.LotuesNotesCommonPropAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.EntityItemAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.ExchangeSpecificSubclientInfoAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.SQLFileInfoAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.SQLFileGroupInfoAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.SybaseIQDataspaceInfoAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.AttributeInfoExAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.SubClientContentsAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.DataPathEntityAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.CapabilitiesAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.AttributeInfoAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.SubClientInfoAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.BackupSetInfoAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.ActivityControlOptionsAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.GroupAssociationAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.InstanceInfoAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.OpWindowRuleAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.ComponentInfoAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.IDAInfoAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.FirewallTPPMAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.RestrictionToAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.PortRangeAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.FirewallOutGoingRoutesAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.ThrottleScheduleOptionAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.DataInterfacePairAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.RegistryKeyInfoAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.BackupsetSCPolicyAssociationAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.DAGMemberServerAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.CommonRecordAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.XenServerInfoAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.MemberServerAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.ArrayInterfaceAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.IdNameAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.vServerAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.ComponentEntityAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.LicenseEntityAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.StoragePolicyEntityAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.ContentIndexingClusterEntityAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.AvailableContentIndexingClustersAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.AvailableWebServersAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.EdcGroupsAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.SimApplicationInstanceAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.PackageInformationAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.AddOnComponentsAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.ClientsCompositionAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.DialogAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.ClientInfoAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.AdServerInfoAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.VirtualHardDiskAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.SecurityGroupsAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.VmOpRequestAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.VmSnapOpRequestAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.AdditionalFlagAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.FilteredBrowseFieldAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.SelectItemAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.CriteriaAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.BrowsePathAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.QueryAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.TaskEntityAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.VmBrowsePathNodeAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.DataTypePointerAllocator* r)
    {
    }
    
    /// <summary>
    /// Copy assignment. Both operands are reinterpreted as StlPort.priv.ads and axde does the copy,
    /// so a qy must have the ads layout. Returning r lets assignments chain, as in a = b = c.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialNameAttribute()]
    internal static unsafe StlPort.qy* Assign(StlPort.qy* r, StlPort.qy* __x)
    {
        axde(((StlPort.priv.ads*)(r)), ((StlPort.priv.ads*)(__x)));
        return r;
    }
    
    /// <summary>
    /// Has no body, so nothing in the RepeatPatternAllocator is released.
    /// </summary>
    internal static unsafe void Destroy(StlPort.RepeatPatternAllocator* r)
    {
    }
    
    /// <summary>
    /// Copies only the first 8 bytes of __x into r. Afterwards both hold the same 64-bit value, so
    /// if that value is an address, they refer to the same target and neither owns a separate copy.
    /// Assigning an object to itself writes the same value back and changes nothing.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialNameAttribute()]
    internal static unsafe StlPort.rk* Assign(StlPort.rk* r, StlPort.rk* __x)
    {
        *((long*)(r)) = *((long*)(__x));
        return r;
    }
    
    /// <summary>
    /// Returns r unchanged. The node allocator pairs from ClientNodeAllocator through
    /// MmlscsElementAllocator neither initialize nor release memory.
    /// </summary>
    internal static unsafe StlPort.ClientNodeAllocator* Construct(StlPort.ClientNodeAllocator* r)
    {
        return r;
    }
    
    internal static unsafe void Destroy(StlPort.ClientNodeAllocator* r)
    {
    }
    
    internal static unsafe StlPort.ClientGroupNodeAllocator* Construct(StlPort.ClientGroupNodeAllocator* r)
    {
        return r;
    }
    
    internal static unsafe void Destroy(StlPort.ClientGroupNodeAllocator* r)
    {
    }
    
    internal static unsafe StlPort.LibraryNodeAllocator* Construct(StlPort.LibraryNodeAllocator* r)
    {
        return r;
    }
    
    internal static unsafe void Destroy(StlPort.LibraryNodeAllocator* r)
    {
    }
    
    internal static unsafe StlPort.MediaAgentNodeAllocator* Construct(StlPort.MediaAgentNodeAllocator* r)
    {
        return r;
    }
    
    internal static unsafe void Destroy(StlPort.MediaAgentNodeAllocator* r)
    {
    }
    
    internal static unsafe StlPort.StoragePolicyNodeAllocator* Construct(StlPort.StoragePolicyNodeAllocator* r)
    {
        return r;
    }
    
    internal static unsafe void Destroy(StlPort.StoragePolicyNodeAllocator* r)
    {
    }
    
    internal static unsafe StlPort.TrackingPolicyNodeAllocator* Construct(StlPort.TrackingPolicyNodeAllocator* r)
    {
        return r;
    }
    
    internal static unsafe void Destroy(StlPort.TrackingPolicyNodeAllocator* r)
    {
    }
    
    internal static unsafe StlPort.TrackingScheduleNodeAllocator* Construct(StlPort.TrackingScheduleNodeAllocator* r)
    {
        return r;
    }
    
    internal static unsafe void Destroy(StlPort.TrackingScheduleNodeAllocator* r)
    {
    }
    
    internal static unsafe StlPort.TrackingJobsNodeAllocator* Construct(StlPort.TrackingJobsNodeAllocator* r)
    {
        return r;
    }
    
    internal static unsafe void Destroy(StlPort.TrackingJobsNodeAllocator* r)
    {
    }
    
    internal static unsafe StlPort.LmCriteriaNodeAllocator* Construct(StlPort.LmCriteriaNodeAllocator* r)
    {
        return r;
    }
    
    internal static unsafe void Destroy(StlPort.LmCriteriaNodeAllocator* r)
    {
    }
    
    internal static unsafe StlPort.WorkFlowNodeAllocator* Construct(StlPort.WorkFlowNodeAllocator* r)
    {
        return r;
    }
    
    internal static unsafe void Destroy(StlPort.WorkFlowNodeAllocator* r)
    {
    }
    
    internal static unsafe StlPort.GuiEntityAllocator* Construct(StlPort.GuiEntityAllocator* r)
    {
        return r;
    }
    
    internal static unsafe void Destroy(StlPort.GuiEntityAllocator* r)
    {
    }
    
    internal static unsafe StlPort.MmlscsElementAllocator* Construct(StlPort.MmlscsElementAllocator* r)
    {
        return r;
    }
    
    internal static unsafe void Destroy(StlPort.MmlscsElementAllocator* r)
    {
    }
    
    /// <summary>
    /// The Destroy overloads for ForeignJobsAllocator through ContentContainerAllocator have no
    /// body.
    /// </summary>
    internal static unsafe void Destroy(StlPort.ForeignJobsAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.VmUpdateInfoAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.JobErrorAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.RefCopySourceJobAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.ContentContainerAllocator* r)
    {
    }
    
    /// <summary>
    /// Returns r unchanged. The Cvs allocator pairs that follow work the same way.
    /// </summary>
    internal static unsafe StlPort.CopyFileMsgListAllocator* Construct(StlPort.CopyFileMsgListAllocator* r)
    {
        return r;
    }
    
    internal static unsafe void Destroy(StlPort.CopyFileMsgListAllocator* r)
    {
    }
    
    internal static unsafe StlPort.CvsClientInfoAllocator* Construct(StlPort.CvsClientInfoAllocator* r)
    {
        return r;
    }
    
    internal static unsafe void Destroy(StlPort.CvsClientInfoAllocator* r)
    {
    }
    
    internal static unsafe StlPort.CvsInstanceInfoAllocator* Construct(StlPort.CvsInstanceInfoAllocator* r)
    {
        return r;
    }
    
    internal static unsafe void Destroy(StlPort.CvsInstanceInfoAllocator* r)
    {
    }
    
    internal static unsafe StlPort.CvsRegistryEntryAllocator* Construct(StlPort.CvsRegistryEntryAllocator* r)
    {
        return r;
    }
    
    internal static unsafe void Destroy(StlPort.CvsRegistryEntryAllocator* r)
    {
    }
    
    internal static unsafe StlPort.CvsSpaceCheckTaskReqInfoAllocator* Construct(StlPort.CvsSpaceCheckTaskReqInfoAllocator* r)
    {
        return r;
    }
    
    internal static unsafe void Destroy(StlPort.CvsSpaceCheckTaskReqInfoAllocator* r)
    {
    }
    
    internal static unsafe StlPort.CvsSpaceCheckTaskRespInfoAllocator* Construct(StlPort.CvsSpaceCheckTaskRespInfoAllocator* r)
    {
        return r;
    }
    
    internal static unsafe void Destroy(StlPort.CvsSpaceCheckTaskRespInfoAllocator* r)
    {
    }
    
    /// <summary>
    /// The Destroy overloads from BackupCycleAllocator through the storage types below all have no
    /// body and free nothing.
    /// </summary>
    internal static unsafe void Destroy(StlPort.BackupCycleAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.ArchiveAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.ExternalBrowseRequestAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.FilePathAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.MetaDataAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.IcdFileFolderItemAllocator* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.AggregateResultStorage* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.BrowseDataStorage* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.BrowseErrorStorage* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.PredictionDataStorage* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.BrowseResponseStorage* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.LogicalMediaStorage* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.BrowseInfoStorage* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.FileListStorage* r)
    {
    }
    
    internal static unsafe void Destroy(StlPort.CreateIndexParamsStorage* r)
    {
    }
    
    /// <summary>
    /// Allocates a Normal GCHandle with no target and stores it in the slot at r as a 64-bit value.
    /// This must run before SetServerInterfaceTarget or either getter. Calling it twice on one slot
    /// overwrites the first handle value without freeing that handle, which then stays allocated.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough()]
    [System.Security.SecuritySafeCriticalAttribute()]
    internal static unsafe ServerInterfaceHandle* AllocServerInterfaceHandle(ServerInterfaceHandle* r)
    {
        // GCHandle.Alloc(null) gives a valid handle whose Target is null, so the getters return
        // null until a target is set.
        System.IntPtr handle = (System.IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(null);
        *((long*)(r)) = handle.ToInt64();
        return r;
    }
    
    /// <summary>
    /// Rebuilds the GCHandle from the slot, frees it, and then writes zero to the slot. After that,
    /// a second Free or any Get converts IntPtr.Zero back to a GCHandle, which throws
    /// InvalidOperationException instead of using a released handle.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough()]
    [System.Security.SecurityCriticalAttribute()]
    internal static unsafe void FreeServerInterfaceHandle(ServerInterfaceHandle* r)
    {
        System.IntPtr handle = new System.IntPtr(*((long*)(r)));
        System.Runtime.InteropServices.GCHandle val = ((System.Runtime.InteropServices.GCHandle)(handle));
        val.Free();
        *((long*)(r)) = 0;
    }
    
    /// <summary>
    /// Stores target in the handle. A Normal handle keeps its target reachable for the garbage
    /// collector until Free runs, even when only native memory refers to it. Passing null clears
    /// the target but keeps the handle allocated.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough()]
    [System.Security.SecurityCriticalAttribute()]
    internal static unsafe ServerInterfaceHandle* SetServerInterfaceTarget(ServerInterfaceHandle* r, MileRelInterfaceNamespace.MileRelInterface target)
    {
        System.IntPtr handle = new System.IntPtr(*((long*)(r)));
        System.Runtime.InteropServices.GCHandle val = ((System.Runtime.InteropServices.GCHandle)(handle));
        val.Target = target;
        return r;
    }
    
    /// <summary>
    /// Casts Target to MileRelInterface. The result is null when no target has been set, and the
    /// cast throws InvalidCastException if the stored object is of another type.
    /// </summary>
    [System.Security.SecuritySafeCriticalAttribute()]
    internal static unsafe MileRelInterfaceNamespace.MileRelInterface GetServerInterfaceTarget(ServerInterfaceHandle* r)
    {
        System.IntPtr handle = new System.IntPtr(*((long*)(r)));
        System.Runtime.InteropServices.GCHandle val = ((System.Runtime.InteropServices.GCHandle)(handle));
        return ((MileRelInterfaceNamespace.MileRelInterface)(val.Target));
    }
    
    /// <summary>
    /// Same steps and result as GetServerInterfaceTarget, so the two can be used interchangeably.
    /// </summary>
    [System.Security.SecuritySafeCriticalAttribute()]
    internal static unsafe MileRelInterfaceNamespace.MileRelInterface ReadServerInterface(ServerInterfaceHandle* r)
    {
        System.IntPtr handle = new System.IntPtr(*((long*)(r)));
        System.Runtime.InteropServices.GCHandle val = ((System.Runtime.InteropServices.GCHandle)(handle));
        return ((MileRelInterfaceNamespace.MileRelInterface)(val.Target));
    }
    
    /// <summary>
    /// Same order as the server interface handle: Alloc, then SetRestoreReceiverTarget, then
    /// GetRestoreReceiverTarget as often as needed, and FreeRestoreReceiverHandle once at the end.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough()]
    [System.Security.SecuritySafeCriticalAttribute()]
    internal static unsafe RestoreReceiverHandle* AllocRestoreReceiverHandle(RestoreReceiverHandle* r)
    {
        System.IntPtr handle = (System.IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(null);
        *((long*)(r)) = handle.ToInt64();
        return r;
    }
    
    /// <summary>
    /// Frees the restore receiver handle and zeroes the slot. A second call fails while converting
    /// the zero value instead of freeing a handle twice.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough()]
    [System.Security.SecurityCriticalAttribute()]
    internal static unsafe void FreeRestoreReceiverHandle(RestoreReceiverHandle* r)
    {
        System.IntPtr handle = new System.IntPtr(*((long*)(r)));
        System.Runtime.InteropServices.GCHandle val = ((System.Runtime.InteropServices.GCHandle)(handle));
        val.Free();
        *((long*)(r)) = 0;
    }
    
    /// <summary>
    /// Replaces the stored receiver. The earlier target, if any, is no longer kept alive by this
    /// handle.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough()]
    [System.Security.SecurityCriticalAttribute()]
    internal static unsafe RestoreReceiverHandle* SetRestoreReceiverTarget(RestoreReceiverHandle* r, RALNEREXRestoreEventReceiver target)
    {
        System.IntPtr handle = new System.IntPtr(*((long*)(r)));
        System.Runtime.InteropServices.GCHandle val = ((System.Runtime.InteropServices.GCHandle)(handle));
        val.Target = target;
        return r;
    }
    
    /// <summary>
    /// Returns the stored receiver, or null before any Set. The cast throws InvalidCastException
    /// for any other stored type.
    /// </summary>
    [System.Security.SecuritySafeCriticalAttribute()]
    internal static unsafe RALNEREXRestoreEventReceiver GetRestoreReceiverTarget(RestoreReceiverHandle* r)
    {
        System.IntPtr handle = new System.IntPtr(*((long*)(r)));
        System.Runtime.InteropServices.GCHandle val = ((System.Runtime.InteropServices.GCHandle)(handle));
        return ((RALNEREXRestoreEventReceiver)(val.Target));
    }
    
    /// <summary>
    /// Same order for RALNEREXJobClient. The slot at r must not already hold a live handle, because
    /// its old value is overwritten without Free.
    /// </summary>
    [System.Security.SecuritySafeCriticalAttribute()]
    [System.Diagnostics.DebuggerStepThrough()]
    internal static unsafe JobClientHandle* AllocJobClientHandle(JobClientHandle* r)
    {
        System.IntPtr handle = (System.IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(null);
        *((long*)(r)) = handle.ToInt64();
        return r;
    }
    
    /// <summary>
    /// Releases the job client handle and leaves zero in the slot, so a later read throws instead
    /// of returning a stale object.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough()]
    [System.Security.SecurityCriticalAttribute()]
    internal static unsafe void FreeJobClientHandle(JobClientHandle* r)
    {
        System.IntPtr handle = new System.IntPtr(*((long*)(r)));
        System.Runtime.InteropServices.GCHandle val = ((System.Runtime.InteropServices.GCHandle)(handle));
        val.Free();
        *((long*)(r)) = 0;
    }
    
    /// <summary>
    /// Stores the job client. From here until FreeJobClientHandle, the object stays reachable
    /// through the handle.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough()]
    [System.Security.SecurityCriticalAttribute()]
    internal static unsafe JobClientHandle* SetJobClientTarget(JobClientHandle* r, TelleVia.RALNEREXJobClient target)
    {
        System.IntPtr handle = new System.IntPtr(*((long*)(r)));
        System.Runtime.InteropServices.GCHandle val = ((System.Runtime.InteropServices.GCHandle)(handle));
        val.Target = target;
        return r;
    }
    
    /// <summary>
    /// Returns the stored job client, or null if none was set. It throws if the slot was already
    /// freed and zeroed.
    /// </summary>
    [System.Security.SecuritySafeCriticalAttribute()]
    internal static unsafe TelleVia.RALNEREXJobClient GetJobClientTarget(JobClientHandle* r)
    {
        System.IntPtr handle = new System.IntPtr(*((long*)(r)));
        System.Runtime.InteropServices.GCHandle val = ((System.Runtime.InteropServices.GCHandle)(handle));
        return ((TelleVia.RALNEREXJobClient)(val.Target));
    }
    
    /// <summary>
    /// Same steps and result as GetJobClientTarget.
    /// </summary>
    [System.Security.SecuritySafeCriticalAttribute()]
    internal static unsafe TelleVia.RALNEREXJobClient ReadJobClient(JobClientHandle* r)
    {
        System.IntPtr handle = new System.IntPtr(*((long*)(r)));
        System.Runtime.InteropServices.GCHandle val = ((System.Runtime.InteropServices.GCHandle)(handle));
        return ((TelleVia.RALNEREXJobClient)(val.Target));
    }
    
    /// <summary>
    /// Same order for RALNEREXAppMgr: allocate once, set, read as needed, free once.
    /// </summary>
    [System.Security.SecuritySafeCriticalAttribute()]
    [System.Diagnostics.DebuggerStepThrough()]
    internal static unsafe AppMgrHandle* AllocAppMgrHandle(AppMgrHandle* r)
    {
        System.IntPtr handle = (System.IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(null);
        *((long*)(r)) = handle.ToInt64();
        return r;
    }
    
    /// <summary>
    /// Frees the app manager handle and zeroes the slot, so any later use throws instead of
    /// reaching a released handle.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough()]
    [System.Security.SecurityCriticalAttribute()]
    internal static unsafe void FreeAppMgrHandle(AppMgrHandle* r)
    {
        System.IntPtr handle = new System.IntPtr(*((long*)(r)));
        System.Runtime.InteropServices.GCHandle val = ((System.Runtime.InteropServices.GCHandle)(handle));
        val.Free();
        *((long*)(r)) = 0;
    }
    
    /// <summary>
    /// Replaces the app manager target while keeping the same handle value in the slot.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough()]
    [System.Security.SecurityCriticalAttribute()]
    internal static unsafe AppMgrHandle* SetAppMgrTarget(AppMgrHandle* r, TelleVia.RALNEREXAppMgr target)
    {
        System.IntPtr handle = new System.IntPtr(*((long*)(r)));
        System.Runtime.InteropServices.GCHandle val = ((System.Runtime.InteropServices.GCHandle)(handle));
        val.Target = target;
        return r;
    }
    
    /// <summary>
    /// Casts the stored object back to RALNEREXAppMgr. The result is null before any Set.
    /// </summary>
    [System.Security.SecuritySafeCriticalAttribute()]
    internal static unsafe TelleVia.RALNEREXAppMgr GetAppMgrTarget(AppMgrHandle* r)
    {
        System.IntPtr handle = new System.IntPtr(*((long*)(r)));
        System.Runtime.InteropServices.GCHandle val = ((System.Runtime.InteropServices.GCHandle)(handle));
        return ((TelleVia.RALNEREXAppMgr)(val.Target));
    }
    
    /// <summary>
    /// Same steps and result as GetAppMgrTarget.
    /// </summary>
    [System.Security.SecuritySafeCriticalAttribute()]
    internal static unsafe TelleVia.RALNEREXAppMgr ReadAppMgr(AppMgrHandle* r)
    {
        System.IntPtr handle = new System.IntPtr(*((long*)(r)));
        System.Runtime.InteropServices.GCHandle val = ((System.Runtime.InteropServices.GCHandle)(handle));
        return ((TelleVia.RALNEREXAppMgr)(val.Target));
    }
    
    /// <summary>
    /// Same order for RALNEREXArchive. Alloc must come first, because the other archive helpers
    /// read a handle from the slot.
    /// </summary>
    [System.Security.SecuritySafeCriticalAttribute()]
    [System.Diagnostics.DebuggerStepThrough()]
    internal static unsafe ArchiveHandle* AllocArchiveHandle(ArchiveHandle* r)
    {
        System.IntPtr handle = (System.IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(null);
        *((long*)(r)) = handle.ToInt64();
        return r;
    }
    
    /// <summary>
    /// Frees the archive handle and zeroes the slot, so a repeated Free throws on the zero value
    /// instead of freeing twice.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough()]
    [System.Security.SecurityCriticalAttribute()]
    internal static unsafe void FreeArchiveHandle(ArchiveHandle* r)
    {
        System.IntPtr handle = new System.IntPtr(*((long*)(r)));
        System.Runtime.InteropServices.GCHandle val = ((System.Runtime.InteropServices.GCHandle)(handle));
        val.Free();
        *((long*)(r)) = 0;
    }
    
    /// <summary>
    /// Stores the archive object, which stays alive through the handle until FreeArchiveHandle
    /// runs.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough()]
    [System.Security.SecurityCriticalAttribute()]
    internal static unsafe ArchiveHandle* SetArchiveTarget(ArchiveHandle* r, TelleVia.RALNEREXArchive target)
    {
        System.IntPtr handle = new System.IntPtr(*((long*)(r)));
        System.Runtime.InteropServices.GCHandle val = ((System.Runtime.InteropServices.GCHandle)(handle));
        val.Target = target;
        return r;
    }
    
    /// <summary>
    /// Returns the stored archive, or null if none was set. The cast throws InvalidCastException if
    /// the stored object is of another type.
    /// </summary>
    [System.Security.SecuritySafeCriticalAttribute()]
    internal static unsafe TelleVia.RALNEREXArchive GetArchiveTarget(ArchiveHandle* r)
    {
        System.IntPtr handle = new System.IntPtr(*((long*)(r)));
        System.Runtime.InteropServices.GCHandle val = ((System.Runtime.InteropServices.GCHandle)(handle));
        return ((TelleVia.RALNEREXArchive)(val.Target));
    }
}
