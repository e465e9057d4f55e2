/*
 * Helpers that connect unmanaged backup structures to managed code. They cover four jobs: managed
 * objects held through GCHandles, iterator and node-pointer copies, string equality and ordering
 * tests, and teardown-then-delete routines. A handle slot is a 64-bit field holding a GCHandle as
 * an integer. AllocHandle or CopyHandle fills the slot, AssignHandle or SetHandleTarget changes
 * its target, GetHandleTarget reads the target back, and FreeHandle releases the handle and zeroes
 * the slot. The single-instance and end-of-file routines share the static pArchive and
 * pClbackupfile and send an empty message through SendMsgData before their main call.
 */
using Microsoft.VisualC;
using SPDirectDipInterfaces;
using SPDocFactory;
using SPDocInterface;
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

internal partial class Module1
{
	internal static unsafe void delete(void* e, void* r)
	{
	}

	internal static unsafe void eip(stlp_std.dp* e)
	{
	}

	/// <summary>
	/// Copies the tree-node pointer stored in the first field of __it into e and returns e, so both
	/// iterators refer to the same node; the node itself is not duplicated.
	/// </summary>
	internal static unsafe stlp_std.priv.cg* eiq(stlp_std.priv.cg* e, stlp_std.priv.cg* __it)
	{
		stlp_std.priv._Rb_tree_node_base* node = *(stlp_std.priv._Rb_tree_node_base**)__it;
		*(stlp_std.priv._Rb_tree_node_base**)e = node;
		return e;
	}

	internal static unsafe void eit(stlp_std.priv.ge* e)
	{
	}

	internal static unsafe void eiu(stlp_std.priv.gf* e)
	{
	}

	internal static unsafe void eiw(stlp_std.gg* e)
	{
	}

	internal static unsafe void eiz(stlp_std.gh* e)
	{
	}

	/// <summary>
	/// Initializes e by passing it to eic as a CSPField*, so this depends on the CSPField part
	/// sitting at the start of CSPFieldBit; returning e allows the call to be chained.
	/// </summary>
	internal static unsafe CSPFieldBit* ejy(CSPFieldBit* e, CSPField* baseField)
	{
		eic((CSPField*)e, baseField);
		return e;
	}

	internal static unsafe char* elh(CSPView* e)
	{
		return null;
	}

	internal static unsafe void enw(stlp_std.ce* e)
	{
	}

	internal static unsafe void enz(stlp_std.cj* e)
	{
	}

	internal static unsafe void eoe(stlp_std.cp* e)
	{
	}

	internal static unsafe void eoi(stlp_std.cr* e)
	{
	}

	internal static unsafe void eom(stlp_std.ct* e)
	{
	}

	internal static unsafe void eop(stlp_std.cv* e)
	{
	}

	internal static unsafe void eor(stlp_std.cx* e)
	{
	}

	internal static unsafe void eot(stlp_std.cz* e)
	{
	}

	/// <summary>
	/// Replaces the 64-bit value at the start of e with hjc of that value and returns e; foo and
	/// ezb apply the same step to their own iterator types.
	/// </summary>
	internal static unsafe stlp_std.priv.hz* epj(stlp_std.priv.hz* e)
	{
		*(long*)e = hjc(*(long*)e);
		return e;
	}

	internal static unsafe void epk(stlp_std.priv.fh* e)
	{
	}

	internal static unsafe void epl(stlp_std.priv.fi* e)
	{
	}

	internal static unsafe void epm(stlp_std.priv.fj* e)
	{
	}

	internal static unsafe void epn(stlp_std.priv.fk* e)
	{
	}

	internal static unsafe void epo(stlp_std.priv.fl* e)
	{
	}

	internal static unsafe void epp(stlp_std.priv.fm* e)
	{
	}

	internal static unsafe void epq(stlp_std.priv.fn* e)
	{
	}

	internal static unsafe void epr(stlp_std.priv.fo* e)
	{
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool eqe(stlp_std.bd* __x, stlp_std.bd* __y)
	{
		bool result;
		// The hhh check runs first, so hgv is reached only when both operands report the same hhh
		// value; that value is then the count hgv uses, and a result of 0 means equal.
		if (hhh(__x) == hhh(__y) && hgv(hil(__x), hil(__y), hhh(__x)) == 0)
		{
			result = true;
		}
		else
		{
			result = false;
		}
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool eqe(stlp_std.bd* __x, char* __s)
	{
		bool result;
		// hgw(__s) is computed once and used twice: to compare against hhh(__x) and as the count
		// passed to hgv.
		ulong num = hgw(__s);
		if (hhh(__x) == num && hgv(hil(__x), __s, num) == 0)
		{
			result = true;
		}
		else
		{
			result = false;
		}
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool ess(CSPListItem* e, int nTemplateId)
	{
		bool result;
		// The result depends only on nTemplateId and is true for exactly six ids: 111, 113, 114,
		// 116, 121 and 123. For example 116 gives true and 112 gives false, matching
		// IsStandardTemplateGallery.
		switch (nTemplateId)
		{
		case 111:
			result = true;
			break;
		case 114:
			result = true;
			break;
		case 116:
			result = true;
			break;
		case 113:
			result = true;
			break;
		case 121:
			result = true;
			break;
		default:
			if (nTemplateId != 123)
			{
				result = false;
			}
			else
			{
				result = true;
			}
			break;
		}
		return result;
	}

	internal static unsafe void etu(stlp_std.db* e)
	{
	}

	internal static unsafe void etw(stlp_std.dd* e)
	{
	}

	internal static unsafe void ety(stlp_std.df* e)
	{
	}

	internal static unsafe void euc(stlp_std.priv.fp* e)
	{
	}

	internal static unsafe void eud(stlp_std.priv.fq* e)
	{
	}

	internal static unsafe void eue(stlp_std.priv.fr* e)
	{
	}

	internal static unsafe void eul(stlp_std.je* e)
	{
		// Runs hfm on e reinterpreted as stlp_std.bd*, which relies on the two types sharing a
		// layout.
		hfm((stlp_std.bd*)e);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool eup(stlp_std.bd* __x, stlp_std.bd* __y)
	{
		bool result;
		// Passes hjn and hjo of each operand to hjp and returns true only for a negative result,
		// so equal operands give false; this makes it a strict less-than test.
		if (hjp(hjn(__x), hjo(__x), hjn(__y), hjo(__y)) < 0)
		{
			result = true;
		}
		else
		{
			result = false;
		}
		return result;
	}

	internal static unsafe void eur(stlp_std.priv.jg* e)
	{
	}

	/// <summary>
	/// The first field of e holds a CRaw_ScopeRole_t pointer that this routine tears down. When the
	/// pointer is set, it calls ewp, then delete, then clears the field, so a second call finds
	/// null and does nothing.
	/// </summary>
	internal static unsafe void ewo(CSPScopeRole* e)
	{
		CRaw_ScopeRole_t** slot = (CRaw_ScopeRole_t**)e;
		if (*slot != null)
		{
			CRaw_ScopeRole_t* ptr = *slot;
			ewp(ptr);
			delete((void*)ptr);
			*slot = null;
		}
	}

	[DebuggerStepThrough]
	internal static unsafe void FreeHandle(DirectDipBackupHandle* e)
	{
		// Turns the stored integer back into a GCHandle, frees it, and zeroes the slot. If the
		// slot is already zero, the conversion throws InvalidOperationException rather than
		// freeing twice.
		IntPtr intPtr = new IntPtr(*(long*)e);
		GCHandle gchandle = (GCHandle)intPtr;
		gchandle.Free();
		*(long*)e = 0L;
	}

	/// <summary>
	/// Unlike CopyHandle, no handle is allocated here. Both e and r must already hold live handles; e's
	/// handle is retargeted to r's object, and r stays valid.
	/// </summary>
	internal static unsafe DirectDipBackupHandle* AssignHandle(DirectDipBackupHandle* e, DirectDipBackupHandle* r)
	{
		SPDirectDipInterfaces.ISPDirectDipBackup ispdirectDipBackup = null;
		IntPtr intPtr = new IntPtr(*(long*)r);
		GCHandle gchandle = (GCHandle)intPtr;
		// The cast throws InvalidCastException if r's target is not an ISPDirectDipBackup; a null
		// target passes through as null. When e and r hold the same handle, the assignment leaves
		// it unchanged.
		ispdirectDipBackup = (SPDirectDipInterfaces.ISPDirectDipBackup)gchandle.Target;
		IntPtr intPtr2 = new IntPtr(*(long*)e);
		GCHandle gchandle2 = (GCHandle)intPtr2;
		gchandle2.Target = ispdirectDipBackup;
		return e;
	}

	[DebuggerStepThrough]
	internal static unsafe void FreeHandle(OfflineBackupHelperHandle* e)
	{
		// Same release-and-zero sequence as FreeHandle(DirectDipBackupHandle*), applied to the offline helper handle.
		IntPtr intPtr = new IntPtr(*(long*)e);
		GCHandle gchandle = (GCHandle)intPtr;
		gchandle.Free();
		*(long*)e = 0L;
	}

	/// <summary>
	/// Same as AssignHandle(DirectDipBackupHandle*, DirectDipBackupHandle*) for the offline helper: e's existing handle is retargeted, and no handle is
	/// allocated or freed.
	/// </summary>
	internal static unsafe OfflineBackupHelperHandle* AssignHandle(OfflineBackupHelperHandle* e, OfflineBackupHelperHandle* r)
	{
		SPDirectDipInterfaces.ISPOfflineBackupHelper ispofflineBackupHelper = null;
		IntPtr intPtr = new IntPtr(*(long*)r);
		GCHandle gchandle = (GCHandle)intPtr;
		// The cast requires r's target to be an ISPOfflineBackupHelper or null. The target is read
		// before e's handle is changed.
		ispofflineBackupHelper = (SPDirectDipInterfaces.ISPOfflineBackupHelper)gchandle.Target;
		IntPtr intPtr2 = new IntPtr(*(long*)e);
		GCHandle gchandle2 = (GCHandle)intPtr2;
		gchandle2.Target = ispofflineBackupHelper;
		return e;
	}

	internal static unsafe void eyj(stlp_std.dh* e)
	{
	}

	internal static unsafe void eyl(stlp_std.dj* e)
	{
	}

	internal static unsafe void eym(stlp_std.du* e)
	{
	}

	internal static unsafe void eyn(stlp_std.priv.kf* e)
	{
	}

	internal static unsafe void eyo(stlp_std.priv.eh* e)
	{
	}

	internal static unsafe void eyp(stlp_std.priv.ji* e)
	{
	}

	internal static unsafe void eyq(stlp_std.priv.ek* e)
	{
	}

	internal static unsafe void eyt(stlp_std.kg* e)
	{
	}

	internal static unsafe void eyu(stlp_std.jk* e)
	{
	}

	internal static unsafe void eyy(stlp_std.ff* e)
	{
	}

	/// <summary>
	/// Copies one tree-node pointer from __it into e and returns e; eza does the same for
	/// stlp_std.priv.ke.
	/// </summary>
	internal static unsafe stlp_std.priv.ii* eyz(stlp_std.priv.ii* e, stlp_std.priv.ii* __it)
	{
		stlp_std.priv._Rb_tree_node_base* node = *(stlp_std.priv._Rb_tree_node_base**)__it;
		*(stlp_std.priv._Rb_tree_node_base**)e = node;
		return e;
	}

	internal static unsafe stlp_std.priv.ke* eza(stlp_std.priv.ke* e, stlp_std.priv.ke* __it)
	{
		stlp_std.priv._Rb_tree_node_base* node = *(stlp_std.priv._Rb_tree_node_base**)__it;
		*(stlp_std.priv._Rb_tree_node_base**)e = node;
		return e;
	}

	internal static unsafe stlp_std.priv.ke* ezb(stlp_std.priv.ke* e)
	{
		*(long*)e = hjc(*(long*)e);
		return e;
	}

	internal static unsafe void ezc(stlp_std.priv.fs* e)
	{
	}

	internal static unsafe void ezd(stlp_std.priv.fu* e)
	{
	}

	internal static unsafe void ezo(stlp_std.priv.kh* e)
	{
	}

	/// <summary>
	/// Stores only the pointer to the store in e's first field. The store is not copied, so it has
	/// to stay valid for as long as e uses it.
	/// </summary>
	internal static unsafe CFailedItemsWriter* faa(CFailedItemsWriter* e, CFailedItemsStore* pcFailedItemsWriteOnlyStore)
	{
		*(CFailedItemsStore**)e = pcFailedItemsWriteOnlyStore;
		return e;
	}

	internal static unsafe void fab(CFailedItemsWriter* e)
	{
	}

	internal static unsafe stlp_std.fv* fae(stlp_std.fv* __os)
	{
		// hko receives the value 10 before hkh is called; the stream pointer is returned so calls
		// can be chained.
		hko(__os, 10);
		hkh(__os);
		return __os;
	}

	internal static unsafe sbyte* strrchr(sbyte* _Str, int _Ch)
	{
		// Forwards both arguments to jap and returns its result unchanged.
		return jap(_Str, _Ch);
	}

	internal static unsafe void fan(SpBackupFile* e)
	{
		// Runs hls on e reinterpreted as CFileBackup*, which relies on that layout sitting at the
		// start of SpBackupFile.
		hls((CFileBackup*)e);
	}

	internal static unsafe void fap()
	{
		// Registers faq with _atexit_m so that it runs at exit; registration does not call faq
		// immediately.
		_atexit_m((delegate*<void>)(&faq));
	}

	internal static unsafe void StartSingleInstanceData()
	{
		// Does nothing when pArchive is null. Otherwise it sends an empty message (null data,
		// length 0, last argument 1) before calling hnv. The return value of SendMsgData is not
		// checked here.
		if (pArchive != null)
		{
			SendMsgData(null, 0u, null, 1);
			hnv(pArchive);
		}
	}

	internal static unsafe void EndSingleInstanceData()
	{
		// Mirrors StartSingleInstanceData with the same empty message first, but then calls hnw on
		// the shared pArchive.
		if (pArchive != null)
		{
			SendMsgData(null, 0u, null, 1);
			hnw(pArchive);
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool SendEndOfFileMessage(int eof, sbyte* fname)
	{
		bool result;
		// SendMsgData runs only when eof is nonzero, because of the && short circuit. If it
		// returns nonzero, fru is still called with eof 0, but this method returns false whatever
		// fru reports. For example, eof 1 with SendMsgData returning 0 gives fru(pClbackupfile, 1,
		// fname); eof 0 skips the message and returns fru with 0.
		if (eof != 0 && SendMsgData(null, 0u, null, 1) != 0)
		{
			fru(pClbackupfile, 0, fname);
			result = false;
		}
		else
		{
			result = fru(pClbackupfile, eof, fname);
		}
		return result;
	}

	internal static unsafe void fcg(CreateArgs_t* e)
	{
		// Runs hfl on e reinterpreted as stlp_std.bc*; fli does the same for stlp_std.re.
		hfl((stlp_std.bc*)e);
	}

	internal static unsafe void fck(stlp_std.mx* e)
	{
	}

	internal static unsafe void fcl(stlp_std.my* e)
	{
	}

	internal static unsafe void fcm(stlp_std.mz* e)
	{
	}

	internal static unsafe void fcp(stlp_std.nd* e)
	{
		// Reads an EarlyStubDataReader pointer from e's first field. When it is not null, it calls
		// hoi, then delete. The field keeps its old value afterwards, so e must not be used again
		// once this returns.
		EarlyStubDataReader* ptr = *(EarlyStubDataReader**)e;
		if (ptr != null)
		{
			hoi(ptr);
			delete((void*)ptr);
		}
	}

	internal static unsafe void fcs(stlp_std.ne* e)
	{
	}

	internal static unsafe void fcv(stlp_std.nf* e)
	{
	}

	internal static unsafe void fcx(stlp_std.ng* e)
	{
	}

	internal static unsafe void fcy(stlp_std.ni* e)
	{
	}

	internal static unsafe void fdj(stlp_std.priv.nt* e)
	{
	}

	internal static unsafe void fdk(stlp_std.priv.nu* e)
	{
	}

	internal static unsafe void fdl(stlp_std.priv.nw* e)
	{
	}

	internal static unsafe void fdm(stlp_std.priv.nx* e)
	{
	}

	internal static unsafe void fdn(stlp_std.priv.ny* e)
	{
	}

	internal static unsafe void fdr(stlp_std.oa* e)
	{
	}

	internal static unsafe int ffq(SharePointDocBackup* e)
	{
		// Passes e reinterpreted as CBackupBase* to hon and returns hon's result unchanged.
		return hon((CBackupBase*)e);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool fhn(SP2K3DMBackupObject* e, _iobuf* dirfilp, sbyte* buf)
	{
		bool result;
		// fgets reads at most 1023 characters plus a terminator, so buf must hold at least 1024
		// bytes. A null return, at end of file or on a read error, makes this method return false.
		if (fgets(buf, 1024, dirfilp) == null)
		{
			result = false;
		}
		else
		{
			// Cuts the line at its first line feed (character code 10); for example "abc\n"
			// becomes "abc". A line longer than 1023 characters arrives in pieces, and only the
			// last piece contains the line feed.
			sbyte* ptr = strchr(buf, 10);
			if (ptr != null)
			{
				*ptr = 0;
			}
			result = true;
		}
		return result;
	}

	internal static unsafe void fhp(stlp_std.cc* e)
	{
	}

	internal static unsafe SPDocInterface.ISPBackup GetHandleTarget(SPBackupHandle* e)
	{
		// The handle must be live. The cast throws if the target is not an ISPBackup; a null
		// target comes back as null.
		IntPtr intPtr = new IntPtr(*(long*)e);
		GCHandle gchandle = (GCHandle)intPtr;
		return (SPDocInterface.ISPBackup)gchandle.Target;
	}

	[DebuggerStepThrough]
	internal static unsafe StringHandle* SetHandleTarget(StringHandle* e, string t)
	{
		// Retargets the handle that AllocHandle already created, so no new handle is allocated and
		// only one FreeHandle is needed.
		IntPtr intPtr = new IntPtr(*(long*)e);
		GCHandle gchandle = (GCHandle)intPtr;
		gchandle.Target = t;
		return e;
	}

	internal static unsafe string GetHandleTarget(StringHandle* e)
	{
		// Returns null until SetHandleTarget has stored a string.
		IntPtr intPtr = new IntPtr(*(long*)e);
		GCHandle gchandle = (GCHandle)intPtr;
		return (string)gchandle.Target;
	}

	internal static unsafe void fhu(stlp_std.priv.qh* e)
	{
	}

	internal static unsafe void fhv(stlp_std.priv.qi* e)
	{
	}

	internal static unsafe void fia(stlp_std.qj* e)
	{
	}

	internal static unsafe void fib(stlp_std.qk* e)
	{
	}

	internal static unsafe void fic(stlp_std.priv.fg* e)
	{
	}

	internal static unsafe void fih(stlp_std.priv.qm* e)
	{
	}

	internal static unsafe stlp_std.priv.ql* fij(stlp_std.priv.ql* e, stlp_std.priv.ql* __x)
	{
		// Copies the list-node pointer from __x into e and returns e; both iterators then share
		// the node.
		stlp_std.priv._List_node_base* node = *(stlp_std.priv._List_node_base**)__x;
		*(stlp_std.priv._List_node_base**)e = node;
		return e;
	}

	internal static unsafe void fka(_bstr_t* e)
	{
		// A nonzero value is handed to fkd and the field is then zeroed, so a repeated call sees 0
		// and does nothing.
		if (*(long*)e != 0L)
		{
			fkd(*(long*)e);
			*(long*)e = 0L;
		}
	}

	internal static unsafe int fkq(SP2K3DocBackupObject* e, stlp_std.bc* strFldListFile)
	{
		return 0;
	}

	internal static unsafe void fli(stlp_std.re* e)
	{
		hfl((stlp_std.bc*)e);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsStandardTemplateGallery(int nTemplateId)
	{
		bool result;
		// True for exactly six ids (111, 113, 114, 116, 121, 123) and false for every other value,
		// including 0 and negatives.
		switch (nTemplateId)
		{
		case 111:
			result = true;
			break;
		case 114:
			result = true;
			break;
		case 116:
			result = true;
			break;
		case 113:
			result = true;
			break;
		case 121:
			result = true;
			break;
		default:
			if (nTemplateId != 123)
			{
				result = false;
			}
			else
			{
				result = true;
			}
			break;
		}
		return result;
	}

	internal static unsafe int fmr(SP2K3DocBackupObject* e, int nBackupResult)
	{
		int result;
		// Returns fms(e, nBackupResult) unchanged.
		int num = fms(e, nBackupResult);
		result = num;
		return result;
	}

	internal static unsafe void fnq(SP2K3DocBackupObject* e, byte[] achByteArray, ref nint rIntPtr, int* nBytesAlloced)
	{
		// Marshal.SizeOf of a byte is 1, so the size equals the array length; for example, a
		// 5-byte array allocates 5 bytes and stores 5 in nBytesAlloced. An empty array throws
		// IndexOutOfRangeException before anything is allocated.
		int num = Marshal.SizeOf(achByteArray[0]) * achByteArray.Length;
		nint hglobal = Marshal.AllocHGlobal(num);
		// The caller owns the unmanaged block stored in rIntPtr and releases it with fnr.
		rIntPtr = hglobal;
		Marshal.Copy(achByteArray, 0, rIntPtr, achByteArray.Length);
		*nBytesAlloced = num;
	}

	internal static unsafe void fnr(SP2K3DocBackupObject* e, ref nint rIntPtr)
	{
		// Frees the block from fnq; rIntPtr keeps its old value, so the caller must not use it or
		// free it again.
		Marshal.FreeHGlobal(rIntPtr);
	}

	internal static unsafe DirectDipBackupHandle* CopyHandle(DirectDipBackupHandle* e, DirectDipBackupHandle* r)
	{
		IntPtr sourcePtr = new IntPtr(*(long*)r);
		GCHandle source = (GCHandle)sourcePtr;
		// Allocates a second, independent normal handle to the same target. Whatever value e held
		// before is overwritten without being freed, and both e and r must later be released with
		// their own FreeHandle calls.
		IntPtr copyPtr = GCHandle.ToIntPtr(GCHandle.Alloc(source.Target));
		*(long*)e = copyPtr.ToInt64();
		return e;
	}

	/// <summary>
	/// Same rule as CopyHandle(DirectDipBackupHandle*, DirectDipBackupHandle*): e receives its own new handle to r's target, and that handle must be freed
	/// separately from r's.
	/// </summary>
	internal static unsafe OfflineBackupHelperHandle* CopyHandle(OfflineBackupHelperHandle* e, OfflineBackupHelperHandle* r)
	{
		IntPtr sourcePtr = new IntPtr(*(long*)r);
		GCHandle source = (GCHandle)sourcePtr;
		IntPtr copyPtr = GCHandle.ToIntPtr(GCHandle.Alloc(source.Target));
		*(long*)e = copyPtr.ToInt64();
		return e;
	}

	[DebuggerStepThrough]
	internal static unsafe void FreeHandle(SPBackupHandle* e)
	{
		IntPtr intPtr = new IntPtr(*(long*)e);
		GCHandle gchandle = (GCHandle)intPtr;
		gchandle.Free();
		*(long*)e = 0L;
	}

	[DebuggerStepThrough]
	internal static unsafe StringHandle* AllocHandle(StringHandle* e)
	{
		// The handle is allocated with a null target. SetHandleTarget later sets the string, and GetHandleTarget returns
		// null until it does. Every AllocHandle must be paired with a FreeHandle.
		IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
		*(long*)e = intPtr.ToInt64();
		return e;
	}

	[DebuggerStepThrough]
	internal static unsafe void FreeHandle(StringHandle* e)
	{
		// Frees the string handle that AllocHandle created and zeroes the slot.
		IntPtr intPtr = new IntPtr(*(long*)e);
		GCHandle gchandle = (GCHandle)intPtr;
		gchandle.Free();
		*(long*)e = 0L;
	}

	internal static unsafe void fog(stlp_std.rk* e)
	{
	}

	internal static unsafe void foj(stlp_std.rn* e)
	{
	}

	internal static unsafe void fok(stlp_std.priv.ro* e)
	{
	}

	internal static unsafe void fol(stlp_std.priv.rq* e)
	{
	}

	internal static unsafe void fom(stlp_std.priv.rs* e)
	{
	}

	internal static unsafe void fon(stlp_std.priv.rt* e)
	{
	}

	/// <summary>
	/// Applies hjc to the first 64-bit field of e in place and returns e for chaining.
	/// </summary>
	internal static unsafe stlp_std.priv.cg* foo(stlp_std.priv.cg* e)
	{
		*(long*)e = hjc(*(long*)e);
		return e;
	}

	internal static unsafe void foq(stlp_std.ru* e)
	{
	}

	internal static unsafe void fos(stlp_std.rv* e)
	{
	}

	internal static unsafe void fox(stlp_std.rx* e)
	{
	}

	internal static unsafe void foy(stlp_std.ry* e)
	{
	}

	/// <summary>
	/// Copies one list-node pointer into e and returns e; fpc repeats this for stlp_std.priv.rr.
	/// </summary>
	internal static unsafe stlp_std.priv.rl* fpa(stlp_std.priv.rl* e, stlp_std.priv.rl* __x)
	{
		stlp_std.priv._List_node_base* node = *(stlp_std.priv._List_node_base**)__x;
		*(stlp_std.priv._List_node_base**)e = node;
		return e;
	}

	internal static unsafe stlp_std.priv.rr* fpc(stlp_std.priv.rr* e, stlp_std.priv.rr* __x)
	{
		stlp_std.priv._List_node_base* node = *(stlp_std.priv._List_node_base**)__x;
		*(stlp_std.priv._List_node_base**)e = node;
		return e;
	}

	internal static unsafe void fpd(stlp_std.priv.sb* e)
	{
	}

	internal static unsafe void fpe(stlp_std.priv.sc* e)
	{
	}

	internal static unsafe void fph(stlp_std.sd* e)
	{
	}

	internal static unsafe void fpj(stlp_std.se* e)
	{
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool fpm(stlp_std.bc* __x, stlp_std.bc* __y)
	{
		bool result;
		// The hku values are compared first, so hqm runs only when they match; it then reads
		// hku(__x) elements from hrh of each operand, and 0 means equal.
		if (hku(__x) == hku(__y) && hqm(hrh(__x), hrh(__y), hku(__x)) == 0)
		{
			result = true;
		}
		else
		{
			result = false;
		}
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool fpn(stlp_std.bc* __x, stlp_std.bc* __y)
	{
		bool result;
		// Returns true only when hrj, given hqu and hqv of each operand, reports a negative value;
		// equal strings give false.
		if (hrj(hqu(__x), hqv(__x), hqu(__y), hqv(__y)) < 0)
		{
			result = true;
		}
		else
		{
			result = false;
		}
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool fpm(stlp_std.bc* __x, sbyte* __s)
	{
		bool result;
		// hoo(__s) serves both as the value compared against hku(__x) and as the count passed to
		// hqm.
		ulong num = hoo(__s);
		if (hku(__x) == num && hqm(hrh(__x), __s, num) == 0)
		{
			result = true;
		}
		else
		{
			result = false;
		}
		return result;
	}

	internal static unsafe void fpz(stlp_std.priv.sh* e)
	{
	}

	internal static unsafe stlp_std.priv.sl* fqf(stlp_std.priv.sl* e, stlp_std.priv.sl* __it)
	{
		// Copies the tree-node pointer of __it into e and returns e.
		stlp_std.priv._Rb_tree_node_base* node = *(stlp_std.priv._Rb_tree_node_base**)__it;
		*(stlp_std.priv._Rb_tree_node_base**)e = node;
		return e;
	}

	internal static unsafe void fqm(stlp_std.priv.oh* e)
	{
	}

	internal static unsafe void fqn(stlp_std.priv.sq* e)
	{
	}

	internal static unsafe int fsf(CSpDocDBQueries* e, stlp_std.pj* newFolders, CVDBMem* mem, stlp_std.mw* foldersCompleted)
	{
		return 0;
	}

	internal static unsafe int fsg(CSpDocDBQueries* e, [MarshalAs(UnmanagedType.U1)] bool bRetrieveAllVersions, CVDBMem* mem1, CVDBMem* mem2, stlp_std.pk* listItems, stlp_std.mw* emptyFolderItems)
	{
		return 0;
	}

	internal static unsafe int fsh(CSpDocDBQueries* e, CVDBMem* mem, stlp_std.pl* attachments)
	{
		return 0;
	}

	internal static unsafe int fsi(CSpDocDBQueries* e, CVDBMem* mem1, CVDBMem* mem2, stlp_std.pm* templates)
	{
		return 0;
	}

	/// <summary>
	/// This method and each one through fuu copy the list-node pointer from __x into e and return
	/// e; they differ only in iterator type.
	/// </summary>
	internal static unsafe stlp_std.priv.uf* fuh(stlp_std.priv.uf* e, stlp_std.priv.uf* __x)
	{
		stlp_std.priv._List_node_base* intPtr = *(stlp_std.priv._List_node_base**)__x;
		*(stlp_std.priv._List_node_base**)e = intPtr;
		return e;
	}

	internal static unsafe stlp_std.priv.ug* fui(stlp_std.priv.ug* e, stlp_std.priv.ug* __x)
	{
		stlp_std.priv._List_node_base* intPtr = *(stlp_std.priv._List_node_base**)__x;
		*(stlp_std.priv._List_node_base**)e = intPtr;
		return e;
	}

	internal static unsafe stlp_std.priv.uh* fuj(stlp_std.priv.uh* e, stlp_std.priv.uh* __x)
	{
		stlp_std.priv._List_node_base* intPtr = *(stlp_std.priv._List_node_base**)__x;
		*(stlp_std.priv._List_node_base**)e = intPtr;
		return e;
	}

	internal static unsafe stlp_std.priv.ui* fuk(stlp_std.priv.ui* e, stlp_std.priv.ui* __x)
	{
		stlp_std.priv._List_node_base* intPtr = *(stlp_std.priv._List_node_base**)__x;
		*(stlp_std.priv._List_node_base**)e = intPtr;
		return e;
	}

	internal static unsafe stlp_std.priv.uj* ful(stlp_std.priv.uj* e, stlp_std.priv.uj* __x)
	{
		stlp_std.priv._List_node_base* intPtr = *(stlp_std.priv._List_node_base**)__x;
		*(stlp_std.priv._List_node_base**)e = intPtr;
		return e;
	}

	internal static unsafe stlp_std.priv.uk* fum(stlp_std.priv.uk* e, stlp_std.priv.uk* __x)
	{
		stlp_std.priv._List_node_base* intPtr = *(stlp_std.priv._List_node_base**)__x;
		*(stlp_std.priv._List_node_base**)e = intPtr;
		return e;
	}

	internal static unsafe stlp_std.priv.ul* fun(stlp_std.priv.ul* e, stlp_std.priv.ul* __x)
	{
		stlp_std.priv._List_node_base* intPtr = *(stlp_std.priv._List_node_base**)__x;
		*(stlp_std.priv._List_node_base**)e = intPtr;
		return e;
	}

	internal static unsafe stlp_std.priv.um* fuo(stlp_std.priv.um* e, stlp_std.priv.um* __x)
	{
		stlp_std.priv._List_node_base* intPtr = *(stlp_std.priv._List_node_base**)__x;
		*(stlp_std.priv._List_node_base**)e = intPtr;
		return e;
	}

	internal static unsafe stlp_std.priv.un* fup(stlp_std.priv.un* e, stlp_std.priv.un* __x)
	{
		stlp_std.priv._List_node_base* intPtr = *(stlp_std.priv._List_node_base**)__x;
		*(stlp_std.priv._List_node_base**)e = intPtr;
		return e;
	}

	internal static unsafe stlp_std.priv.up* fuq(stlp_std.priv.up* e, stlp_std.priv.up* __x)
	{
		stlp_std.priv._List_node_base* intPtr = *(stlp_std.priv._List_node_base**)__x;
		*(stlp_std.priv._List_node_base**)e = intPtr;
		return e;
	}

	internal static unsafe stlp_std.priv.uq* fur(stlp_std.priv.uq* e, stlp_std.priv.uq* __x)
	{
		stlp_std.priv._List_node_base* intPtr = *(stlp_std.priv._List_node_base**)__x;
		*(stlp_std.priv._List_node_base**)e = intPtr;
		return e;
	}

	internal static unsafe stlp_std.priv.ur* fus(stlp_std.priv.ur* e, stlp_std.priv.ur* __x)
	{
		stlp_std.priv._List_node_base* intPtr = *(stlp_std.priv._List_node_base**)__x;
		*(stlp_std.priv._List_node_base**)e = intPtr;
		return e;
	}

	internal static unsafe stlp_std.priv.us* fut(stlp_std.priv.us* e, stlp_std.priv.us* __x)
	{
		stlp_std.priv._List_node_base* intPtr = *(stlp_std.priv._List_node_base**)__x;
		*(stlp_std.priv._List_node_base**)e = intPtr;
		return e;
	}

	internal static unsafe stlp_std.priv.ut* fuu(stlp_std.priv.ut* e, stlp_std.priv.ut* __x)
	{
		stlp_std.priv._List_node_base* intPtr = *(stlp_std.priv._List_node_base**)__x;
		*(stlp_std.priv._List_node_base**)e = intPtr;
		return e;
	}

	internal static unsafe void* gbl(CSPFormsFolderItem* e, uint r)
	{
		fxx(e);
		// fxx tears e down first. The memory is released only when bit 0 of r is set: r 1 tears
		// down and deletes, r 0 tears down only. The pointer is returned either way, and it must
		// not be dereferenced after a delete.
		if ((r & 1u) != 0u)
		{
			delete((void*)e);
		}
		return (void*)e;
	}

	internal static unsafe void gcr(stlp_std.aaq* e)
	{
	}

	internal static unsafe void gcv(stlp_std.abf* e)
	{
	}

	internal static unsafe stlp_std.priv.uj* gcx(stlp_std.mw* e, stlp_std.priv.uj* r)
	{
		// The direction is the reverse of the other copies: the node pointer is read from the
		// container e and written into r, and r is returned. gec follows the same pattern.
		stlp_std.priv._List_node_base* node = *(stlp_std.priv._List_node_base**)e;
		*(stlp_std.priv._List_node_base**)r = node;
		return r;
	}

	/// <summary>
	/// Copies the list-node pointer from __x into e and returns e.
	/// </summary>
	internal static unsafe stlp_std.priv.aaa* gcz(stlp_std.priv.aaa* e, stlp_std.priv.aaa* __x)
	{
		stlp_std.priv._List_node_base* node = *(stlp_std.priv._List_node_base**)__x;
		*(stlp_std.priv._List_node_base**)e = node;
		return e;
	}

	internal static unsafe void gde(stlp_std.abh* e)
	{
	}

	internal static unsafe void gdi(stlp_std.abj* e)
	{
	}

	internal static unsafe void gdm(stlp_std.abl* e)
	{
	}

	internal static unsafe void gdq(stlp_std.abo* e)
	{
	}

	internal static unsafe void gdu(stlp_std.abr* e)
	{
	}

	internal static unsafe void gdw(stlp_std.abu* e)
	{
	}

	internal static unsafe void gdy(stlp_std.acb* e)
	{
	}

	internal static unsafe void gea(stlp_std.acc* e)
	{
	}

	internal static unsafe stlp_std.priv.uo* gec(stlp_std.pp* e, stlp_std.priv.uo* r)
	{
		stlp_std.priv._List_node_base* node = *(stlp_std.priv._List_node_base**)e;
		*(stlp_std.priv._List_node_base**)r = node;
		return r;
	}

	internal static unsafe void ged(stlp_std.acd* e)
	{
	}

	internal static unsafe void gef(stlp_std.ace* e)
	{
	}

	internal static unsafe void geh(stlp_std.acf* e)
	{
	}

	internal static unsafe void gej(stlp_std.acg* e)
	{
	}

	internal static unsafe void gel(stlp_std.ach* e)
	{
	}

	internal static unsafe void gen(stlp_std.acj* e)
	{
	}

	internal static unsafe void gep(stlp_std.ack* e)
	{
	}

	internal static unsafe void ger(stlp_std.acm* e)
	{
	}

	internal static unsafe void geu(stlp_std.acn* e)
	{
	}

	internal static unsafe void gew(stlp_std.acp* e)
	{
	}

	internal static unsafe void gey(stlp_std.acq* e)
	{
	}

	internal static unsafe void gfa(stlp_std.acs* e)
	{
	}

	internal static unsafe void gfc(stlp_std.acu* e)
	{
	}

	internal static unsafe void gfe(stlp_std.acv* e)
	{
	}

	internal static unsafe void gfg(stlp_std.acx* e)
	{
	}

	internal static unsafe void gfi(stlp_std.acy* e)
	{
	}

	internal static unsafe void gfk(stlp_std.acz* e)
	{
	}

	internal static unsafe void gfm(stlp_std.adb* e)
	{
	}

	internal static unsafe void gfo(stlp_std.adc* e)
	{
	}

	internal static unsafe void gfq(stlp_std.adf* e)
	{
	}

	internal static unsafe stlp_std.adg* gft(stlp_std.adg* e)
	{
		// Returns e without changing it; gfx does the same for stlp_std.adi.
		return e;
	}

	internal static unsafe void gfu(stlp_std.adg* e)
	{
	}

	internal static unsafe stlp_std.adi* gfx(stlp_std.adi* e)
	{
		return e;
	}

	internal static unsafe void gfy(stlp_std.adi* e)
	{
	}

	internal static unsafe void gga(stlp_std.adl* e)
	{
	}

	internal static unsafe void ggc(stlp_std.ado* e)
	{
	}

	internal static unsafe stlp_std.priv.zp* ggg(stlp_std.priv.zp* e, stlp_std.priv.uo* __x)
	{
		// Reads the node pointer from a stlp_std.priv.uo and stores it in a stlp_std.priv.zp, so
		// both types must keep the list-node pointer as their first field.
		stlp_std.priv._List_node_base* intPtr = *(stlp_std.priv._List_node_base**)__x;
		*(stlp_std.priv._List_node_base**)e = intPtr;
		return e;
	}

	internal static unsafe stlp_std.priv.zq* ggj(stlp_std.priv.zq* e, stlp_std.priv.adq* __it)
	{
		// Copies the tree-node pointer from a stlp_std.priv.adq iterator into a stlp_std.priv.zq
		// and returns e, relying on both keeping that pointer first.
		stlp_std.priv._Rb_tree_node_base* intPtr = *(stlp_std.priv._Rb_tree_node_base**)__it;
		*(stlp_std.priv._Rb_tree_node_base**)e = intPtr;
		return e;
	}

	internal static unsafe void ggk(stlp_std.ds* e)
	{
	}

	internal static unsafe void ggl(stlp_std.priv.dt* e)
	{
	}

	internal static unsafe void ggm(stlp_std.priv.dv* e)
	{
	}

	internal static unsafe void ggn(stlp_std.adt* e)
	{
	}

	internal static unsafe void ggo(stlp_std.priv.adu* e)
	{
	}

	internal static unsafe void ggp(stlp_std.priv.adv* e)
	{
	}

	internal static unsafe void ggq(stlp_std.priv.adw* e)
	{
	}

	internal static unsafe void ggr(stlp_std.priv.adx* e)
	{
	}

	internal static unsafe void ggs(stlp_std.ady* e)
	{
	}

	internal static unsafe void ggt(stlp_std.priv.adz* e)
	{
	}

	internal static unsafe void ggu(stlp_std.priv.aea* e)
	{
	}

	internal static unsafe void ggv(stlp_std.priv.aeb* e)
	{
	}

	internal static unsafe void ggw(stlp_std.aec* e)
	{
	}

	internal static unsafe void ggx(stlp_std.priv.aed* e)
	{
	}
}
