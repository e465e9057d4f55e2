/*
 * Provides static helpers that act as methods for restore objects, restore factories, an
 * FclRestore driver, and container and string types, each taking its target as a raw pointer. Many
 * return a fixed value and never read their arguments. Others pass their work to helpers defined
 * elsewhere, often after casting a derived pointer to its base type, which relies on the base data
 * sitting at the start of the derived layout. A few read shared static fields instead of the
 * passed object. The string, buffer and shared-count helpers read the first word of a structure
 * directly.
 */
using System;
using TelleVia;

internal static unsafe partial class Module1
{
	/// <summary>
	/// Reads the static field bsx and ignores p, so every FclRestore pointer gets the same value.
	/// </summary>
	internal static bool FclRestoreFlag(FclRestore* p)
	{
		return bsx;
	}

	/// <summary>
	/// Returns 1 whatever p points to, as do the data, security, attribute, stream-header,
	/// alternate and extended write methods and ObjectEnd below.
	/// </summary>
	internal static int ObjectBegin(FsRestoreObject* p)
	{
		return 1;
	}

	internal static int ObjectWriteData(FsRestoreObject* p, void* data, int len)
	{
		return 1;
	}

	internal static int ObjectSkipData(FsRestoreObject* p, int len)
	{
		return 1;
	}

	internal static int ObjectWriteSecurity(FsRestoreObject* p, void* data, int len)
	{
		return 1;
	}

	internal static int ObjectWriteAttributes(FsRestoreObject* p, void* data, int len)
	{
		return 1;
	}

	internal static int ObjectWriteStreamHeader(FsRestoreObject* p, void* data, int len)
	{
		return 1;
	}

	internal static int ObjectWriteAlternateData(FsRestoreObject* p, void* data, int len)
	{
		return 1;
	}

	internal static int ObjectWriteExtendedData(FsRestoreObject* p, void* data, int len)
	{
		return 1;
	}

	internal static int ObjectEnd(FsRestoreObject* p)
	{
		return 1;
	}

	/// <summary>
	/// The three name and path getters return null, so any caller that dereferences the result
	/// needs a null check.
	/// </summary>
	internal static sbyte* ObjectGetPath(FsRestoreObject* p)
	{
		return null;
	}

	internal static sbyte* ObjectGetShortName(FsRestoreObject* p)
	{
		return null;
	}

	internal static sbyte* ObjectGetLongName(FsRestoreObject* p)
	{
		return null;
	}

	/// <summary>
	/// Returns 0, unlike the Object write methods above, which return 1.
	/// </summary>
	internal static int ObjectSetTimes(FsRestoreObject* p, ulong mtime, ulong ctime)
	{
		return 0;
	}

	internal static void ObjectSetAppType(FsRestoreObject* p, uint archFileAppType)
	{
	}

	internal static void ObjectSetDocRestore(FsRestoreObject* p, bool docRestore)
	{
	}

	internal static bool ObjectIsValid(FsRestoreObject* p)
	{
		return true;
	}

	internal static void ObjectRename(FsRestoreObject* p, stlp_std.NarrowString* newPath, CXFileHeader* savedHeader, int version)
	{
	}

	internal static void ObjectReset(FsRestoreObject* p)
	{
	}

	internal static void ObjectCleanup(FsRestoreObject* p)
	{
	}

	internal static void ObjectSetCreationDisposition(FsRestoreObject* p, uint dwCreationDisposition)
	{
	}

	/// <summary>
	/// Returns p without reading other, so the target keeps its current contents.
	/// </summary>
	internal static FsRestoreObject* Assign(FsRestoreObject* p, FsRestoreObject* other)
	{
		return p;
	}

	internal static bool FactoryIsSpecialFile(FsRestoreObjectsFactory* p, CXFileHeader* fileHdr)
	{
		return false;
	}

	internal static bool FactoryIsSystemFile(FsRestoreObjectsFactory* p, CXFileHeader* fileHdr)
	{
		return false;
	}

	/// <summary>
	/// Returns false whatever DoNotFail is, and creates nothing.
	/// </summary>
	internal static bool FactoryCreateObject(FsRestoreObjectsFactory* p, sbyte* toPath, sbyte* fromPath, CXFileHeader* fileHdr, ushort fileMode, bool DoNotFail)
	{
		return false;
	}

	internal static bool FactoryIsExcluded(FsRestoreObjectsFactory* p, sbyte* filePath)
	{
		return false;
	}

	internal static bool FactoryIsSystemPath(FsRestoreObjectsFactory* p, sbyte* filePath)
	{
		return false;
	}

	internal static bool FactoryIsProtectedPath(FsRestoreObjectsFactory* p, sbyte* filePath)
	{
		return false;
	}

	internal static bool FactoryIsSkippedName(FsRestoreObjectsFactory* p, sbyte* filenameA)
	{
		return false;
	}

	internal static int FactoryGetOsType(FsRestoreObjectsFactory* p)
	{
		return 0;
	}

	internal static bool FactorySetStubFile(FsRestoreObjectsFactory* p, bool isStubFile)
	{
		return false;
	}

	internal static bool FactoryMapPath(FsRestoreObjectsFactory* p, sbyte* pSrcPath, sbyte* pMappedPath)
	{
		return false;
	}

	internal static bool FactoryIsMappingEnabled(FsRestoreObjectsFactory* p)
	{
		return false;
	}

	internal static int FactoryConvertFileName(FsRestoreObjectsFactory* p, stlp_std.NarrowString* strFileName, stlp_std.WideString* wstrFileName)
	{
		return 0;
	}

	internal static bool FactoryCreateDirectory(FsRestoreObjectsFactory* p, sbyte* toPath, sbyte* fromPath, CXFileHeader* fileHdr, bool DoNotFail)
	{
		return false;
	}

	internal static bool FactoryFindMapping(FsRestoreObjectsFactory* p)
	{
		return false;
	}

	internal static bool FactoryFindMapping(FsRestoreObjectsFactory* p, stlp_std.NarrowString* sSrcPath, stlp_std.NarrowString* sDestPath)
	{
		return false;
	}

	internal static int FactorySetJobId(FsRestoreObjectsFactory* p, long jobId)
	{
		return 1;
	}

	internal static void FactoryToUnixPath(FsRestoreObjectsFactory* p, sbyte* ntPath, stlp_std.NarrowString* unixPath)
	{
	}

	internal static bool FactoryIsSamePath(FsRestoreObjectsFactory* p, stlp_std.NarrowString* toPath, stlp_std.NarrowString* fromPath)
	{
		return false;
	}

	internal static int PerformanceFactoryGetOsType(FsRestorePerformanceObjectsFactory* p)
	{
		return 0;
	}

	/// <summary>
	/// Casts to the base factory type and hands it to eqo; this works only while the base data is
	/// at offset zero of the derived factory.
	/// </summary>
	internal static void Destroy(FsRestorePerformanceObjectsFactory* p)
	{
		eqo((FsRestoreObjectsFactory*)p);
	}

	/// <summary>
	/// Both pointers are cast to the base type before dnz runs, and p is returned so that
	/// assignments can be chained.
	/// </summary>
	internal static FsRestorePerformanceObjectsFactory* Assign(FsRestorePerformanceObjectsFactory* p, FsRestorePerformanceObjectsFactory* other)
	{
		dnz((FsRestoreObjectsFactory*)p, (FsRestoreObjectsFactory*)other);
		return p;
	}

	/// <summary>
	/// Reads the first four bytes of the statistics structure as the count, so the count must stay
	/// the first field.
	/// </summary>
	internal static uint StatisticsGetCount(FsRestoreStatistics* p)
	{
		return *(uint*)p;
	}

	/// <summary>
	/// These Destroy overloads take no action on p; the same holds for every empty Destroy in this
	/// class.
	/// </summary>
	internal static void Destroy(stlp_std.eg* p)
	{
	}

	internal static void Destroy(stlp_std.eh* p)
	{
	}

	internal static void Destroy(stlp_std.en* p)
	{
	}

	internal static void Destroy(stlp_std.priv.eo* p)
	{
	}

	internal static void Destroy(stlp_std.priv.eq* p)
	{
	}

	internal static void Destroy(stlp_std.ev* p)
	{
	}

	internal static void Destroy(stlp_std.ew* p)
	{
	}

	internal static void Destroy(stlp_std.priv.ey* p)
	{
	}

	internal static void Destroy(stlp_std.priv.ez* p)
	{
	}

	/// <summary>
	/// The placement form of delete frees nothing, because the object was built in memory that the
	/// caller still owns.
	/// </summary>
	internal static void delete(void* p, void* place)
	{
	}

	internal static SeekDecisionFactoryObj* Assign(SeekDecisionFactoryObj* p, SeekDecisionFactoryObj* other)
	{
		return p;
	}

	internal static void FclSetClientId(FclRestorePrivate* p, uint ulClientId)
	{
	}

	/// <summary>
	/// dwa always records the same value the method returns: a zero from dvv records and returns 0,
	/// and any other result records and returns 1.
	/// </summary>
	internal static int FclInitialize(FclRestore* p, CVSession* firSession, sbyte* dorneNia, sbyte* jmToken)
	{
		if (dvv(p, firSession, dorneNia, jmToken) == 0)
		{
			dwa(p, 0);
			return 0;
		}
		dwa(p, 1);
		return 1;
	}

	internal static void FclCleanup(FclRestore* p)
	{
		// All cleanup of p is done by dvt.
		dvt(p);
	}

	/// <summary>
	/// appType must not be null. Only the four listed values give true; 35, for example, gives
	/// false.
	/// </summary>
	internal static bool IsDocumentAppType(uint* appType)
	{
		uint type = *appType;
		return type == 33u || type == 34u || type == 42u || type == 43u;
	}

	internal static void Destroy(stlp_std.jk* p)
	{
		// Treats the start of p as a narrow string and releases it through ffk.
		ffk((stlp_std.NarrowString*)p);
	}

	internal static void ReportError(FclRestore* p, uint dwErr, sbyte* FileName, ulong FRN, ulong nNumberOfBytesToWrite)
	{
		// Passes the arguments to dwn with a fixed false as the last argument.
		dwn(p, dwErr, FileName, FRN, nNumberOfBytesToWrite, false);
	}

	internal static bool FclOnArchiveId(FclRestore* p, FSRArchiveId* id)
	{
		return true;
	}

	/// <summary>
	/// The thread start argument must be an FclRestore pointer, because lp is cast without any
	/// check and dxl's result becomes the thread's exit value.
	/// </summary>
	internal static uint FclThreadProc(void* lp)
	{
		return dxl((FclRestore*)lp);
	}

	internal static bool FclOnVirtualServerRestoreInfo(FclRestore* p, FSRVirtualServerRestoreInfo* msg)
	{
		// Passes a fixed code to dxh and returns true whatever dxh does.
		dxh(p, 402653190u);
		return true;
	}

	internal static bool FclOnVirtualServerRestoreEnd(FclRestore* p, FSRVirtualServerRestoreEnd* msg)
	{
		return true;
	}

	internal static void FclOnAclData(FclRestore* p, void* data, int len)
	{
	}

	internal static void FclOnStreamData(FclRestore* p, void* data, int len)
	{
	}

	internal static void FclOnExtendedData(FclRestore* p, void* data, int len)
	{
	}

	internal static void FclOnReparseData(FclRestore* p, void* data, int len)
	{
	}

	internal static void FclOnEncryptedData(FclRestore* p, void* data, int len)
	{
	}

	internal static bool FclIsReady(FclRestore* p)
	{
		return true;
	}

	internal static void Destroy(RestoreItemMetaData_t* p)
	{
		// Treats the start of the metadata item as a wide string and releases it through ffg.
		ffg((stlp_std.WideString*)p);
	}

	internal static void FclOnFileHeader(FclRestore* p, FSRPreHeader* preHdr, CXFileHeader* fileHdr)
	{
	}

	internal static bool FclOnEndOfArchive(FclRestore* p)
	{
		return true;
	}

	internal static bool FclOnNasSeekArchives(FclRestore* p, FSRNasSeekArchiveArray* seekArray)
	{
		return true;
	}

	/// <summary>
	/// Returns 1 without reading the source, the destination or the size.
	/// </summary>
	internal static int FclRestoreStream(FclRestore* p, sbyte* SrcFileName, sbyte* DestFileName, ushort CompUnit, ulong StreamSize)
	{
		return 1;
	}

	internal static bool FclSetMetadataFolder(FclRestore* p, stlp_std.NarrowString* sMetadataFolder)
	{
		return true;
	}

	internal static bool FclIsPerformanceMode(FclRestore* p)
	{
		return false;
	}

	internal static void FclOnMetadata(FclRestore* p, void* data, int len)
	{
	}

	internal static void FclOnIndexData(FclRestore* p, void* data, int len)
	{
	}

	internal static void Destroy(stlp_std.fr* p)
	{
	}

	internal static void Destroy(stlp_std.jz* p)
	{
	}

	internal static void Destroy(stlp_std.kb* p)
	{
	}

	internal static void Destroy(stlp_std.kd* p)
	{
	}

	internal static void Destroy(stlp_std.kg* p)
	{
	}

	internal static void Destroy(stlp_std.kl* p)
	{
	}

	internal static void Destroy(stlp_std.ko* p)
	{
	}

	internal static void Destroy(stlp_std.kr* p)
	{
	}

	internal static void Destroy(stlp_std.kv* p)
	{
	}

	internal static void Destroy(stlp_std.ky* p)
	{
	}

	internal static void Destroy(stlp_std.lh* p)
	{
	}

	internal static void Destroy(stlp_std.lk* p)
	{
	}

	internal static void Destroy(stlp_std.lo* p)
	{
	}

	internal static void Destroy(stlp_std.ff* p)
	{
	}

	internal static void Destroy(stlp_std.priv.lr* p)
	{
	}

	internal static void Destroy(stlp_std.ep* p)
	{
	}

	internal static void Destroy(stlp_std.ls* p)
	{
	}

	internal static void Destroy(stlp_std.priv.lt* p)
	{
	}

	internal static void Destroy(stlp_std.priv.ly* p)
	{
	}

	internal static void Destroy(stlp_std.priv.ma* p)
	{
	}

	internal static void Destroy(stlp_std.priv.mc* p)
	{
	}

	internal static void Destroy(stlp_std.priv.mg* p)
	{
	}

	internal static void Destroy(stlp_std.priv.mh* p)
	{
	}

	internal static void Destroy(stlp_std.priv.mk* p)
	{
	}

	internal static void Destroy(stlp_std.priv.ml* p)
	{
	}

	internal static void Destroy(stlp_std.priv.mm* p)
	{
	}

	internal static void Destroy(stlp_std.priv.mn* p)
	{
	}

	internal static void Destroy(stlp_std.priv.mo* p)
	{
	}

	internal static void Destroy(stlp_std.priv.mp* p)
	{
	}

	internal static void Destroy(stlp_std.mq* p)
	{
	}

	internal static void Destroy(stlp_std.mr* p)
	{
	}

	internal static void Destroy(stlp_std.ms* p)
	{
	}

	internal static void Destroy(stlp_std.mt* p)
	{
	}

	internal static void Destroy(stlp_std.mw* p)
	{
	}

	internal static void Destroy(stlp_std.mx* p)
	{
	}

	internal static void Destroy(stlp_std.na* p)
	{
	}

	internal static void Destroy(stlp_std.nb* p)
	{
	}

	internal static void Destroy(stlp_std.ne* p)
	{
	}

	internal static void Destroy(stlp_std.nf* p)
	{
	}

	internal static void Destroy(stlp_std.ng* p)
	{
	}

	internal static void Destroy(stlp_std.nh* p)
	{
	}

	internal static void Destroy(stlp_std.ni* p)
	{
	}

	/// <summary>
	/// Copies the list's first pointer-sized word into result and returns result, so the call can
	/// be used inside an expression.
	/// </summary>
	internal static stlp_std.priv.nl* ListBegin(stlp_std.lj* p, stlp_std.priv.nl* result)
	{
		*(IntPtr*)result = *(IntPtr*)p;
		return result;
	}

	internal static stlp_std.priv.jr* Assign(stlp_std.priv.jr* p, stlp_std.priv.jr* other)
	{
		*(IntPtr*)p = *(IntPtr*)other;
		return p;
	}

	internal static stlp_std.priv.lq* Assign(stlp_std.priv.lq* p, stlp_std.priv.lq* other)
	{
		*(IntPtr*)p = *(IntPtr*)other;
		return p;
	}

	internal static void Destroy(stlp_std.priv.fa* p)
	{
	}

	internal static void Destroy(stlp_std.priv.np* p)
	{
	}

	internal static void Destroy(stlp_std.priv.nq* p)
	{
	}

	internal static void Destroy(stlp_std.priv.nr* p)
	{
	}

	internal static void Destroy(stlp_std.priv.ns* p)
	{
	}

	internal static void Destroy(stlp_std.priv.nt* p)
	{
	}

	internal static void Destroy(stlp_std.priv.nu* p)
	{
	}

	internal static void Destroy(stlp_std.priv.nv* p)
	{
	}

	internal static void Destroy(stlp_std.priv.nw* p)
	{
	}

	internal static void Destroy(stlp_std.priv.nx* p)
	{
	}

	internal static void Destroy(stlp_std.priv.ny* p)
	{
	}

	internal static void Destroy(stlp_std.priv.nz* p)
	{
	}

	internal static void Destroy(stlp_std.priv.oa* p)
	{
	}

	internal static void Destroy(stlp_std.priv.ob* p)
	{
	}

	internal static void Destroy(stlp_std.priv.oc* p)
	{
	}

	internal static void Destroy(stlp_std.priv.od* p)
	{
	}

	internal static void Destroy(stlp_std.fd* p)
	{
	}

	internal static void Destroy(stlp_std.oe* p)
	{
	}

	internal static void Destroy(stlp_std.og* p)
	{
	}

	internal static void Destroy(stlp_std.oh* p)
	{
	}

	internal static void Destroy(stlp_std.oi* p)
	{
	}

	internal static void Destroy(stlp_std.oj* p)
	{
	}

	internal static void Destroy(stlp_std.ok* p)
	{
	}

	internal static void Destroy(stlp_std.ol* p)
	{
	}

	internal static void Destroy(stlp_std.oq* p)
	{
	}

	internal static void Destroy(stlp_std.os* p)
	{
	}

	internal static void Destroy(stlp_std.ot* p)
	{
	}

	internal static void Destroy(stlp_std.ou* p)
	{
	}

	internal static void Destroy(stlp_std.priv.ov* p)
	{
	}

	internal static void Destroy(stlp_std.priv.ow* p)
	{
	}

	internal static void Destroy(stlp_std.pd* p)
	{
	}

	internal static bool StringEquals(stlp_std.NarrowString* left, stlp_std.NarrowString* right)
	{
		// Lengths are compared first, so fik only runs over a length both strings have. For "abc"
		// and "abd" the lengths are both 3 and fik is nonzero, so the result is false.
		return fgu(left) == fgu(right) && fik(fhx(left), fhx(right), fgu(left)) == 0;
	}

	internal static bool StringLess(stlp_std.NarrowString* left, stlp_std.NarrowString* right)
	{
		// Compares the full ranges of both strings with fhn; only a negative result means left
		// orders before right.
		return fhn(fgr(left), fgs(left), fgr(right), fgs(right)) < 0;
	}

	internal static bool StringEquals(stlp_std.NarrowString* left, sbyte* text)
	{
		// fio measures the C string. For left "ab" and text "abc" the lengths 2 and 3 differ, so
		// the result is false and fik never runs.
		ulong length = fio(text);
		return fgu(left) == length && fik(fhx(left), text, length) == 0;
	}

	internal static bool StringEquals(stlp_std.WideString* left, char* text)
	{
		// Works like the narrow overload, using fim for the length, fhy for the contents and fii
		// for the compare.
		ulong length = fim(text);
		return fhg(left) == length && fii(fhy(left), text, length) == 0;
	}

	internal static void Destroy(stlp_std.priv.pf* p)
	{
	}

	internal static void Destroy(stlp_std.priv.pg* p)
	{
	}

	internal static void Destroy(stlp_std.priv.ph* p)
	{
	}

	internal static void Destroy(stlp_std.priv.qe* p)
	{
	}

	internal static void Destroy(stlp_std.priv.fo* p)
	{
	}

	internal static void Destroy(stlp_std.priv.qf* p)
	{
	}

	internal static void Destroy(stlp_std.priv.qg* p)
	{
	}

	/// <summary>
	/// Returns null for every requested type.
	/// </summary>
	internal static void* GetDeleter(boost.detail.qh* p, type_info* type)
	{
		return null;
	}

	internal static void* GetDeleter(boost.detail.qi* p, type_info* type)
	{
		return null;
	}

	internal static void DeletePlatformInfo(CVPlatformInfo* info)
	{
		// A null info is ignored. Otherwise ffd runs before delete releases the memory, so info
		// must not be used after this call.
		if (info != null)
		{
			ffd(info);
			delete(info);
		}
	}

	internal static void DeleteFileSystemAgent(CVPI_FileSystemAgent* agent)
	{
		// Follows the same pattern: a null agent is skipped, and fmj runs before the agent is
		// deleted.
		if (agent != null)
		{
			fmj(agent);
			delete(agent);
		}
	}

	internal static FSRImgAfileOffsets** Rotate(FSRImgAfileOffsets** first, FSRImgAfileOffsets** middle, FSRImgAfileOffsets** last)
	{
		// Forwards the range to epm with both extra arguments set to null.
		return epm(first, middle, last, null, null);
	}

	internal static sbyte* strrchr(sbyte* _Str, int _Ch)
	{
		// Passes straight to gkl.
		return gkl(_Str, _Ch);
	}

	internal static int StringCchCopyW(char* pszDest, ulong cchDest, char* pszSrc)
	{
		int hr = 0;
		// cchDest must be from 1 to 2147483647. A value of 0 or above that range sets hr to a
		// negative code, the hr >= 0 check then skips the copy, and pszDest is never touched.
		if (cchDest == 0ul || cchDest > 2147483647ul)
		{
			hr = -2147024809;
		}
		if (hr >= 0)
		{
			// The copy runs with a fixed limit of 2147483646, and epo's result becomes the return
			// value.
			hr = epo(pszDest, cchDest, null, pszSrc, 2147483646ul);
		}
		return hr;
	}

	internal static int StringValidateDestA(sbyte* pszDest, ulong cchDest, ulong cchMax)
	{
		// This is the same range check with a caller-supplied maximum. For example, cchDest 10
		// with cchMax 5 returns the negative code, and any value from 1 to cchMax returns 0.
		if (cchDest == 0ul || cchDest > cchMax)
		{
			return -2147024809;
		}
		return 0;
	}

	internal static void ReleaseSharedCount(boost.detail.shared_count* p)
	{
		// The first word of the shared count is the counter pointer; an empty count holds null and
		// is skipped. The field is not cleared after epv runs.
		void* counter = *(void**)p;
		if (counter != null)
		{
			epv(counter);
		}
	}

	internal static bool CharLessIgnoreCase(sbyte c1, sbyte c2)
	{
		// Both characters are upper-cased before the strict comparison, so 'a' against 'B' gives
		// true, while 'a' against 'A' gives false in either order.
		return toupper(c1) < toupper(c2);
	}

	/// <summary>
	/// The offset and length getters return 0, and their setters keep nothing.
	/// </summary>
	internal static ulong NtObjectGetStartOffset(FsRestoreNTObject* p)
	{
		return 0ul;
	}

	internal static ulong NtObjectGetLength(FsRestoreNTObject* p)
	{
		return 0ul;
	}

	internal static void NtObjectSetStartOffset(FsRestoreNTObject* p, ulong startOffsetArg)
	{
	}

	internal static void NtObjectSetLength(FsRestoreNTObject* p, ulong lengthArg)
	{
	}

	internal static bool FactoryInitialize(FsRestoreObjectsFactory* p)
	{
		return true;
	}

	internal static void FactoryShutdown(FsRestoreObjectsFactory* p)
	{
	}

	internal static bool NtFactoryGetFlag(FsRestoreNTObjectsFactory* p)
	{
		// Reads the static field cok, not p, so every NT factory shares this value.
		return cok;
	}

	internal static bool NtFactoryFindMapping(FsRestoreNTObjectsFactory* p, stlp_std.NarrowString* sSrcPath, stlp_std.NarrowString* sDestPath)
	{
		// Forwards to erh with both trailing arguments set to zero.
		return erh(p, sSrcPath, sDestPath, 0ul, 0ul);
	}

	internal static void Destroy(restoreMapFileEntry* p)
	{
		ffk((stlp_std.NarrowString*)p);
	}

	internal static bool NtFactoryCheckPaths(FsRestoreNTObjectsFactory* p, sbyte* toPath, sbyte* fromPath)
	{
		// Forwards to erl with both trailing arguments set to null, as NtFactoryMapPath does with
		// ery.
		return erl(p, toPath, fromPath, null, null);
	}

	internal static bool NtFactoryMapPath(FsRestoreNTObjectsFactory* p, sbyte* pSrcPath, sbyte* pMappedPath)
	{
		return ery(p, pSrcPath, pMappedPath, null, null);
	}

	internal static int NtFactoryIsForeignClient(FsRestoreNTObjectsFactory* p, int h_clientOSId, ulong h_platform_flags)
	{
		// The || short-circuits, so esk runs only when NtFactoryIsNonWindowsOs returns 0. Either
		// nonzero result makes the method return 1.
		if (NtFactoryIsNonWindowsOs(p, h_clientOSId) != 0 || esk(p, h_clientOSId, h_platform_flags) != 0)
		{
			return 1;
		}
		return 0;
	}

	internal static int NtFactoryIsNonWindowsOs(FsRestoreNTObjectsFactory* p, int clientOSId)
	{
		// Only the listed IDs return 0; any other value, negative ones included, returns 1. For
		// example, 2 gives 0 and 4 gives 1.
		switch (clientOSId)
		{
			case 2:
			case 3:
			case 8:
			case 9:
			case 10:
			case 11:
			case 12:
			case 13:
			case 21:
			case 24:
			case 27:
			case 31:
			case 32:
			case 34:
			case 35:
			case 37:
			case 39:
			case 41:
			case 46:
			case 48:
			case 62:
			case 63:
			case 64:
			case 65:
			case 66:
			case 67:
			case 93:
			case 94:
			case 99:
			case 200:
			case 208:
			case 209:
			case 210:
			case 211:
			case 212:
			case 213:
				return 0;
			default:
				return 1;
		}
	}

	internal static bool NtFactoryIsPortable(FsRestoreNTObjectsFactory* p, uint h_portable_flags)
	{
		// Tests bit 0 only; with flags 9 both this check and the Unicode check below return true.
		return (h_portable_flags & 1u) != 0u;
	}

	internal static bool NtFactoryIsPortableUnicode(FsRestoreNTObjectsFactory* p, uint h_portable_flags)
	{
		// Tests the bit with value 8, independent of bit 0.
		return (h_portable_flags & 8u) != 0u;
	}

	internal static int NtObjectBegin(FsRestoreNTObject* p)
	{
		return 1;
	}

	internal static void NtObjectFreeBuffer(FsRestoreNTObject* p)
	{
		// Uses the static fields cog, cof and coh instead of p. cog is set to null after ffo, so a
		// second call frees nothing, and both counters are zeroed even when the buffer was already
		// null.
		if (cog != null)
		{
			ffo(cog);
			cog = null;
		}
		cof = 0u;
		coh = 0u;
	}

	internal static int NtObjectWriteSecurity(FsRestoreNTObject* p, void* data, int len)
	{
		return 0;
	}

	internal static int NtObjectWriteStream(FsRestoreNTObject* p, void* data, int len)
	{
		return 0;
	}

	internal static void NtObjectReset(FsRestoreNTObject* p)
	{
	}

	internal static void Destroy(FsRestoreFile* p)
	{
		// Each file, directory and registry Destroy below casts to FsRestoreNTObject and calls
		// ess, relying on that base sitting at the start of each type.
		ess((FsRestoreNTObject*)p);
	}

	internal static void Destroy(FsRestoreNonNTFile* p)
	{
		ess((FsRestoreNTObject*)p);
	}

	internal static int FileBegin(FsRestoreNonNTFile* p)
	{
		// The non-NT and NetWare Begin and End methods reuse the FsRestoreFile versions, eud and
		// eue, through a pointer cast.
		return eud((FsRestoreFile*)p);
	}

	internal static int FileEnd(FsRestoreNonNTFile* p)
	{
		return eue((FsRestoreFile*)p);
	}

	internal static void Destroy(FsRestoreNetWareFile* p)
	{
		ess((FsRestoreNTObject*)p);
	}

	internal static int FileBegin(FsRestoreNetWareFile* p)
	{
		return eud((FsRestoreFile*)p);
	}

	internal static int FileEnd(FsRestoreNetWareFile* p)
	{
		return eue((FsRestoreFile*)p);
	}

	internal static int NetWareFileWriteData(FsRestoreNetWareFile* p, void* data, int len)
	{
		// Returns 1 and writes nothing.
		return 1;
	}

	internal static void Destroy(FsRestoreDirectory* p)
	{
		ess((FsRestoreNTObject*)p);
	}

	internal static void Destroy(FsRestoreNTDirectory* p)
	{
		ess((FsRestoreNTObject*)p);
	}

	internal static int DirectoryEnd(FsRestoreNTDirectory* p)
	{
		// The result of euy is not used, and the method returns 1 whatever it was.
		euy((FsRestoreDirectory*)p);
		return 1;
	}

	internal static void Destroy(FsRestoreRegistry* p)
	{
		ess((FsRestoreNTObject*)p);
	}

	internal static void Destroy(stlp_std.sd* p)
	{
	}

	internal static void Destroy(stlp_std.priv.si* p)
	{
	}

	internal static void Destroy(stlp_std.priv.sj* p)
	{
	}

	internal static void Destroy(stlp_std.priv.sk* p)
	{
	}

	internal static void Destroy(stlp_std.priv.sl* p)
	{
	}

	internal static void Destroy(stlp_std.sm* p)
	{
	}

	internal static void Destroy(stlp_std.sn* p)
	{
	}

	internal static void Destroy(stlp_std.so* p)
	{
	}

	internal static void ResetBuffer(stlp_std.sh* p, byte* newBuffer)
	{
		// The buffer pointer is the first field of p.
		byte* current = *(byte**)p;
		// The old buffer is freed only when it differs from the new one, so passing the current
		// pointer again keeps that memory alive. Passing null frees the old buffer and leaves the
		// field null.
		if (newBuffer != current)
		{
			free(current);
		}
		*(byte**)p = newBuffer;
	}

	internal static void Destroy(stlp_std.priv.sp* p)
	{
	}
}
