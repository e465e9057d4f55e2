/*
 * Gives Module1 raw pointer helpers that read or change the first machine word of blocks the
 * caller supplies. RewindPointer01 through RewindPointer80 each subtract a fixed constant, chosen
 * per block type, from the 64-bit value stored at the start of the block, and each returns the
 * block's own address. AssignBlockValue copies that leading 64-bit value from one block to
 * another. The Assign methods copy a whole struct into a target only when the target is non-null.
 * The LoadPointerTo methods read a slot's leading word as a typed pointer. No static state is
 * shared, and every method acts only through the pointers it is given, so calls need no set order.
 */
using System.Net.Sockets;
using System.Net;
using System.Xml.Xsl;

internal partial class Module1 {
	/// <summary>
	/// Reads the first eight bytes at position as a long and lowers that value in place by 0x90
	/// (144). With a stored 0x1000, the block afterwards holds 0x0F70. The block's declared layout
	/// is never consulted, only its leading word, so the caller must point at memory whose first
	/// eight bytes hold that 64-bit value.
	/// </summary>
	internal static unsafe StlPort.CopyableSlot092* RewindPointer01(StlPort.CopyableSlot092* position) {
		*(long*)position -= 0x90;
		// Returns the address that was passed in, not the lowered value, so a caller that wants
		// the new value has to read it back through the pointer. Returning the address lets calls
		// be nested inside one expression.
		return position;
	}
	/// <summary>
	/// Same in-place pattern with a step of 0x98 (152): a stored 0x2000 becomes 0x1F68. Nothing
	/// checks that the stored value is at least the step, so the result is plain 64-bit subtraction
	/// of whatever is there.
	/// </summary>
	internal static unsafe StlPort.CopyableSlot093* RewindPointer02(StlPort.CopyableSlot093* position) {
		*(long*)position -= 0x98;
		return position;
	}
	/// <summary>
	/// Step of 0x80 (128), the same step RewindPointer12, RewindPointer25 and RewindPointer50 use:
	/// a stored 0x0400 becomes 0x0380.
	/// </summary>
	internal static unsafe StlPort.CopyableSlot094* RewindPointer03(StlPort.CopyableSlot094* position) {
		*(long*)position -= 0x80;
		return position;
	}
	/// <summary>
	/// Step of 0xB8 (184): a stored 0x1000 becomes 0x0F48. The step is tied to the parameter type
	/// alone, so any block reinterpreted as CopyableSlot095 still has 0xB8 subtracted from its
	/// leading word.
	/// </summary>
	internal static unsafe StlPort.CopyableSlot095* RewindPointer04(StlPort.CopyableSlot095* position) {
		*(long*)position -= 0xB8;
		return position;
	}
	/// <summary>
	/// Step of 0xA0 (160). Calling it twice on a stored 0x1000 leaves 0x0EC0, because each call
	/// subtracts again from the value the previous call wrote.
	/// </summary>
	internal static unsafe StlPort.CopyableSlot096* RewindPointer05(StlPort.CopyableSlot096* position) {
		*(long*)position -= 0xA0;
		return position;
	}
	internal static unsafe StlPort.CopyableSlot097* RewindPointer06(StlPort.CopyableSlot097* position) {
		*(long*)position -= 0x90;
		return position;
	}
	/// <summary>
	/// Step of 0x148 (328), one of the larger steps here: a stored 0x2000 becomes 0x1EB8.
	/// </summary>
	internal static unsafe StlPort.CopyableSlot098* RewindPointer07(StlPort.CopyableSlot098* position) {
		*(long*)position -= 0x148;
		return position;
	}
	/// <summary>
	/// This parameter is not a CopyableSlot type, but the operation is the same: the leading long
	/// drops by 0x90, so a stored 0x0900 becomes 0x0870.
	/// </summary>
	internal static unsafe StlPort.BackupsetSCPolicyAssocHandle* RewindPointer08(StlPort.BackupsetSCPolicyAssocHandle* position) {
		*(long*)position -= 0x90;
		return position;
	}
	internal static unsafe StlPort.CopyableSlot100* RewindPointer09(StlPort.CopyableSlot100* position) {
		*(long*)position -= 0xB0;
		return position;
	}
	/// <summary>
	/// Step of 0x110 (272), shared with RewindPointer15: a stored 0x1000 becomes 0x0EF0.
	/// </summary>
	internal static unsafe StlPort.CopyableSlot101* RewindPointer10(StlPort.CopyableSlot101* position) {
		*(long*)position -= 0x110;
		return position;
	}
	internal static unsafe StlPort.CopyableSlot102* RewindPointer11(StlPort.CopyableSlot102* position) {
		*(long*)position -= 0xB0;
		return position;
	}
	internal static unsafe StlPort.CopyableSlot103* RewindPointer12(StlPort.CopyableSlot103* position) {
		*(long*)position -= 0x80;
		return position;
	}
	/// <summary>
	/// Step of 0xB0 (176), which several other methods in this group also use: a stored 0x0B00
	/// becomes 0x0A50.
	/// </summary>
	internal static unsafe StlPort.ArrayInterfaceHandle* RewindPointer13(StlPort.ArrayInterfaceHandle* position) {
		*(long*)position -= 0xB0;
		return position;
	}
	internal static unsafe StlPort.CopyableSlot105* RewindPointer14(StlPort.CopyableSlot105* position) {
		*(long*)position -= 0xD0;
		return position;
	}
	internal static unsafe StlPort.CopyableSlot106* RewindPointer15(StlPort.CopyableSlot106* position) {
		*(long*)position -= 0x110;
		return position;
	}
	/// <summary>
	/// Step of 0x160 (352), shared with RewindPointer73: a stored 0x1000 becomes 0x0EA0.
	/// </summary>
	internal static unsafe StlPort.ComponentEntityHandle* RewindPointer16(StlPort.ComponentEntityHandle* position) {
		*(long*)position -= 0x160;
		return position;
	}
	/// <summary>
	/// Step of 0x120 (288), as in RewindPointer19, RewindPointer40 and RewindPointer47: a stored
	/// 0x1000 becomes 0x0EE0.
	/// </summary>
	internal static unsafe StlPort.CopyableSlot108* RewindPointer17(StlPort.CopyableSlot108* position) {
		*(long*)position -= 0x120;
		return position;
	}
	/// <summary>
	/// Step of 0x140 (320): a stored 0x1000 becomes 0x0EC0.
	/// </summary>
	internal static unsafe StlPort.CopyableSlot109* RewindPointer18(StlPort.CopyableSlot109* position) {
		*(long*)position -= 0x140;
		return position;
	}
	internal static unsafe StlPort.ContentIndexingClusterEntityHandle* RewindPointer19(StlPort.ContentIndexingClusterEntityHandle* position) {
		*(long*)position -= 0x120;
		return position;
	}
	internal static unsafe StlPort.AvailableContentIndexingClustersHandle* RewindPointer20(StlPort.AvailableContentIndexingClustersHandle* position) {
		*(long*)position -= 0xB8;
		return position;
	}
	/// <summary>
	/// Step of 0x88 (136): a stored 0x0900 becomes 0x0878.
	/// </summary>
	internal static unsafe StlPort.AvailableWebServersHandle* RewindPointer21(StlPort.AvailableWebServersHandle* position) {
		*(long*)position -= 0x88;
		return position;
	}
	internal static unsafe StlPort.CopyableSlot113* RewindPointer22(StlPort.CopyableSlot113* position) {
		*(long*)position -= 0xB0;
		return position;
	}
	/// <summary>
	/// Step of 0x108 (264), shared with RewindPointer78: a stored 0x1000 becomes 0x0EF8.
	/// </summary>
	internal static unsafe StlPort.CopyableSlot114* RewindPointer23(StlPort.CopyableSlot114* position) {
		*(long*)position -= 0x108;
		return position;
	}
	/// <summary>
	/// Step of 0x200 (512): a stored 0x1000 becomes 0x0E00. Nothing clamps at zero, so a stored
	/// 0x100 gives -0x100.
	/// </summary>
	internal static unsafe StlPort.CopyableSlot115* RewindPointer24(StlPort.CopyableSlot115* position) {
		*(long*)position -= 0x200;
		return position;
	}
	internal static unsafe StlPort.AddOnComponentsHandle* RewindPointer25(StlPort.AddOnComponentsHandle* position) {
		*(long*)position -= 0x80;
		return position;
	}
	/// <summary>
	/// Step of 0x168 (360), the same as RewindPointer66: a stored 0x2000 becomes 0x1E98.
	/// </summary>
	internal static unsafe StlPort.ClientsCompositionHandle* RewindPointer26(StlPort.ClientsCompositionHandle* position) {
		*(long*)position -= 0x168;
		return position;
	}
	internal static unsafe StlPort.CopyableSlot118* RewindPointer27(StlPort.CopyableSlot118* position) {
		*(long*)position -= 0xB0;
		return position;
	}
	internal static unsafe StlPort.ClientInfoSlot* RewindPointer28(StlPort.ClientInfoSlot* position) {
		*(long*)position -= 0x88;
		return position;
	}
	/// <summary>
	/// Step of 0xE8 (232), shared with RewindPointer39: a stored 0x1000 becomes 0x0F18.
	/// </summary>
	internal static unsafe StlPort.ADServerInfoHandle* RewindPointer29(StlPort.ADServerInfoHandle* position) {
		*(long*)position -= 0xE8;
		return position;
	}
	internal static unsafe StlPort.CopyableSlot121* RewindPointer30(StlPort.CopyableSlot121* position) {
		*(long*)position -= 0xB8;
		return position;
	}
	/// <summary>
	/// Step of 0xA8 (168), as in RewindPointer38 and RewindPointer69: a stored 0x1000 becomes
	/// 0x0F58.
	/// </summary>
	internal static unsafe StlPort.CopyableSlot122* RewindPointer31(StlPort.CopyableSlot122* position) {
		*(long*)position -= 0xA8;
		return position;
	}
	/// <summary>
	/// Step of 0xD8 (216), shared with RewindPointer53 and RewindPointer61: a stored 0x1000 becomes
	/// 0x0F28.
	/// </summary>
	internal static unsafe StlPort.CopyableSlot123* RewindPointer32(StlPort.CopyableSlot123* position) {
		*(long*)position -= 0xD8;
		return position;
	}
	internal static unsafe StlPort.CopyableSlot124* RewindPointer33(StlPort.CopyableSlot124* position) {
		*(long*)position -= 0x88;
		return position;
	}
	/// <summary>
	/// Step of 0xE0 (224), as in RewindPointer76: a stored 0x1000 becomes 0x0F20.
	/// </summary>
	internal static unsafe StlPort.AdditionalFlagHandle* RewindPointer34(StlPort.AdditionalFlagHandle* position) {
		*(long*)position -= 0xE0;
		return position;
	}
	/// <summary>
	/// Step of only 4, far smaller than every other step in this group, which all use at least
	/// 0x80: a stored 0x1000 becomes 0x0FFC.
	/// </summary>
	internal static unsafe StlPort.CopyableSlot126* RewindPointer35(StlPort.CopyableSlot126* position) {
		*(long*)position -= 4;
		return position;
	}
	/// <summary>
	/// Step of 0xC8 (200), shared with RewindPointer55 and RewindPointer62: a stored 0x1000 becomes
	/// 0x0F38.
	/// </summary>
	internal static unsafe StlPort.CopyableSlot127* RewindPointer36(StlPort.CopyableSlot127* position) {
		*(long*)position -= 0xC8;
		return position;
	}
	internal static unsafe StlPort.BrowseCriteriaSlot* RewindPointer37(StlPort.BrowseCriteriaSlot* position) {
		*(long*)position -= 0x88;
		return position;
	}
	internal static unsafe StlPort.BrowsePathHandle* RewindPointer38(StlPort.BrowsePathHandle* position) {
		*(long*)position -= 0xA8;
		return position;
	}
	internal static unsafe StlPort.BrowseQuerySlot* RewindPointer39(StlPort.BrowseQuerySlot* position) {
		*(long*)position -= 0xE8;
		return position;
	}
	internal static unsafe StlPort.CopyableSlot131* RewindPointer40(StlPort.CopyableSlot131* position) {
		*(long*)position -= 0x120;
		return position;
	}
	/// <summary>
	/// Step of 0x230 (560), shared with RewindPointer43: a stored 0x1000 becomes 0x0DD0.
	/// </summary>
	internal static unsafe StlPort.CopyableSlot132* RewindPointer41(StlPort.CopyableSlot132* position) {
		*(long*)position -= 0x230;
		return position;
	}
	internal static unsafe StlPort.CopyableSlot136* RewindPointer42(StlPort.CopyableSlot136* position) {
		*(long*)position -= 0x90;
		return position;
	}
	internal static unsafe StlPort.ClientNodeHandle* RewindPointer43(StlPort.ClientNodeHandle* position) {
		*(long*)position -= 0x230;
		return position;
	}
	internal static unsafe StlPort.ClientGroupNodeHandle* RewindPointer44(StlPort.ClientGroupNodeHandle* position) {
		*(long*)position -= 0xD0;
		return position;
	}
	internal static unsafe StlPort.LibraryNodeSlot* RewindPointer45(StlPort.LibraryNodeSlot* position) {
		*(long*)position -= 0xD0;
		return position;
	}
	internal static unsafe StlPort.MediaAgentNodeSlot* RewindPointer46(StlPort.MediaAgentNodeSlot* position) {
		*(long*)position -= 0xD0;
		return position;
	}
	internal static unsafe StlPort.PointerBlock47* RewindPointer47(StlPort.PointerBlock47* position) {
		*(long*)position -= 0x120;
		return position;
	}
	internal static unsafe StlPort.PointerBlock48* RewindPointer48(StlPort.PointerBlock48* position) {
		*(long*)position -= 0xD0;
		return position;
	}
	internal static unsafe StlPort.PointerBlock49* RewindPointer49(StlPort.PointerBlock49* position) {
		*(long*)position -= 0x88;
		return position;
	}
	internal static unsafe StlPort.PointerBlock50* RewindPointer50(StlPort.PointerBlock50* position) {
		*(long*)position -= 0x80;
		return position;
	}
	internal static unsafe StlPort.LmCriteriaNodeSlot* RewindPointer51(StlPort.LmCriteriaNodeSlot* position) {
		*(long*)position -= 0xD0;
		return position;
	}
	internal static unsafe StlPort.PointerBlock52* RewindPointer52(StlPort.PointerBlock52* position) {
		*(long*)position -= 0xD0;
		return position;
	}
	internal static unsafe StlPort.GuiEntitySlot* RewindPointer53(StlPort.GuiEntitySlot* position) {
		*(long*)position -= 0xD8;
		return position;
	}
	/// <summary>
	/// Step of 0x198 (408): a stored 0x1000 becomes 0x0E68.
	/// </summary>
	internal static unsafe StlPort.MmlscsElementSlot* RewindPointer54(StlPort.MmlscsElementSlot* position) {
		*(long*)position -= 0x198;
		return position;
	}
	internal static unsafe StlPort.ForeignJobsSlot* RewindPointer55(StlPort.ForeignJobsSlot* position) {
		*(long*)position -= 0xC8;
		return position;
	}
	/// <summary>
	/// Step of 0x2A0 (672), the largest in this group: a stored 0x1000 becomes 0x0D60.
	/// </summary>
	internal static unsafe StlPort.PointerBlock56* RewindPointer56(StlPort.PointerBlock56* position) {
		*(long*)position -= 0x2A0;
		return position;
	}
	internal static unsafe StlPort.JobErrorSlot* RewindPointer57(StlPort.JobErrorSlot* position) {
		*(long*)position -= 0xD0;
		return position;
	}
	internal static unsafe StlPort.PointerBlock58* RewindPointer58(StlPort.PointerBlock58* position) {
		*(long*)position -= 0xB0;
		return position;
	}
	/// <summary>
	/// Step of 0x218 (536): a stored 0x1000 becomes 0x0DE8.
	/// </summary>
	internal static unsafe StlPort.ContentContainerSlot* RewindPointer59(StlPort.ContentContainerSlot* position) {
		*(long*)position -= 0x218;
		return position;
	}
	internal static unsafe StlPort.CopyFileMsgListSlot* RewindPointer60(StlPort.CopyFileMsgListSlot* position) {
		*(long*)position -= 0xB0;
		return position;
	}
	internal static unsafe StlPort.CvsClientInfoSlot* RewindPointer61(StlPort.CvsClientInfoSlot* position) {
		*(long*)position -= 0xD8;
		return position;
	}
	internal static unsafe StlPort.CvsInstanceInfoSlot* RewindPointer62(StlPort.CvsInstanceInfoSlot* position) {
		*(long*)position -= 0xC8;
		return position;
	}
	/// <summary>
	/// Step of 0x118 (280): a stored 0x1000 becomes 0x0EE8.
	/// </summary>
	internal static unsafe StlPort.CvsRegistryEntrySlot* RewindPointer63(StlPort.CvsRegistryEntrySlot* position) {
		*(long*)position -= 0x118;
		return position;
	}
	internal static unsafe StlPort.CvsSpaceCheckTaskReqInfoSlot* RewindPointer64(StlPort.CvsSpaceCheckTaskReqInfoSlot* position) {
		*(long*)position -= 0x98;
		return position;
	}
	internal static unsafe StlPort.CvsSpaceCheckTaskRespInfoSlot* RewindPointer65(StlPort.CvsSpaceCheckTaskRespInfoSlot* position) {
		*(long*)position -= 0xB8;
		return position;
	}
	internal static unsafe StlPort.BackupCycleSlot* RewindPointer66(StlPort.BackupCycleSlot* position) {
		*(long*)position -= 0x168;
		return position;
	}
	internal static unsafe StlPort.ArchiveSlot* RewindPointer67(StlPort.ArchiveSlot* position) {
		*(long*)position -= 0xD0;
		return position;
	}
	internal static unsafe StlPort.ExternalBrowseRequestSlot* RewindPointer68(StlPort.ExternalBrowseRequestSlot* position) {
		*(long*)position -= 0x88;
		return position;
	}
	internal static unsafe StlPort.FilePathSlot* RewindPointer69(StlPort.FilePathSlot* position) {
		*(long*)position -= 0xA8;
		return position;
	}
	internal static unsafe StlPort.MetaDataSlot* RewindPointer70(StlPort.MetaDataSlot* position) {
		*(long*)position -= 0xB0;
		return position;
	}
	internal static unsafe StlPort.IcdFileFolderItemSlot* RewindPointer71(StlPort.IcdFileFolderItemSlot* position) {
		*(long*)position -= 0xB8;
		return position;
	}
	internal static unsafe StlPort.AggregateResultSlot* RewindPointer72(StlPort.AggregateResultSlot* position) {
		*(long*)position -= 0xB0;
		return position;
	}
	internal static unsafe StlPort.BrowseDataSlot* RewindPointer73(StlPort.BrowseDataSlot* position) {
		*(long*)position -= 0x160;
		return position;
	}
	internal static unsafe StlPort.BrowseErrorSlot* RewindPointer74(StlPort.BrowseErrorSlot* position) {
		*(long*)position -= 0xB0;
		return position;
	}
	internal static unsafe StlPort.PointerBlock75* RewindPointer75(StlPort.PointerBlock75* position) {
		*(long*)position -= 0x88;
		return position;
	}
	internal static unsafe StlPort.BrowseResponseSlot* RewindPointer76(StlPort.BrowseResponseSlot* position) {
		*(long*)position -= 0xE0;
		return position;
	}
	internal static unsafe StlPort.LogicalMediaSlot* RewindPointer77(StlPort.LogicalMediaSlot* position) {
		*(long*)position -= 0xD0;
		return position;
	}
	internal static unsafe StlPort.BrowseInfoSlot* RewindPointer78(StlPort.BrowseInfoSlot* position) {
		*(long*)position -= 0x108;
		return position;
	}
	internal static unsafe StlPort.FileListSlot* RewindPointer79(StlPort.FileListSlot* position) {
		*(long*)position -= 0xB0;
		return position;
	}
	/// <summary>
	/// Last of the step helpers. Its step of 0xB8 (184) matches RewindPointer04, RewindPointer20,
	/// RewindPointer30, RewindPointer65 and RewindPointer71: a stored 0x0B80 becomes 0x0AC8.
	/// </summary>
	internal static unsafe StlPort.CreateIndexMapElementSlot* RewindPointer80(StlPort.CreateIndexMapElementSlot* position) {
		*(long*)position -= 0xB8;
		return position;
	}
	/// <summary>
	/// Copies only the leading 64-bit value of source into target and returns target. Because of
	/// that return, AssignBlockValue(a, AssignBlockValue(b, c)) leaves c's value in b and then in
	/// a. Whatever lies past the first eight bytes of either block is left untouched.
	/// </summary>
	[System.Runtime.CompilerServices.SpecialName()]
	internal static unsafe StlPort.PointerBlock81* AssignBlockValue(StlPort.PointerBlock81* target, StlPort.PointerBlock81* source) {
		*(long*)target = *(long*)source;
		return target;
	}
	internal static unsafe void CopyUintRangeAscending(uint* first, uint* last, uint* result, StlPort.__true_type* tag) {
	}
	internal static unsafe void CopyUintRangeDescending(uint* first, uint* last, uint* result, StlPort.__true_type* tag) {
	}
	/// <summary>
	/// Copies the whole Capabilities struct from value into pointer by plain struct assignment. The
	/// tag argument is never read; its type only sets this signature apart from others.
	/// </summary>
	internal static unsafe void AssignCapabilities(App.Capabilities* pointer, App.Capabilities* value, StlPort.__false_type* tag) {
		// A null target makes the call do nothing. Value is read only after this check passes, so
		// it is not dereferenced when pointer is null.
		if (pointer != null) {
			*pointer = *value;
		}
	}
	internal static unsafe void DestroyCapabilities(App.Capabilities* pointer, StlPort.__false_type* tag) {
	}
	/// <summary>
	/// Same conditional struct copy as AssignCapabilities, for a FilteredBrowseField. The full
	/// struct at value overwrites the one at pointer when pointer is non-null, and the tag argument
	/// is not read.
	/// </summary>
	internal static unsafe void AssignFilteredBrowseField(databrowse.FilteredBrowseField* pointer, databrowse.FilteredBrowseField* value, StlPort.__false_type* tag) {
		if (pointer != null) {
			*pointer = *value;
		}
	}
	internal static unsafe void DestroyFilteredBrowseField(databrowse.FilteredBrowseField* pointer, StlPort.__false_type* tag) {
	}
	/// <summary>
	/// Reads the slot's leading word as an Item48 pointer and returns it without dereferencing it.
	/// A slot holding zero yields a null pointer, and any validity check is left to the caller.
	/// </summary>
	internal static unsafe StlPort.Item48* LoadPointerToPointerBlock83(StlPort.AssignSourceAih* slot) {
		return *(StlPort.Item48**)slot;
	}
	/// <summary>
	/// Same reinterpreting read as the method above, yielding an Item80 pointer. The slot itself is
	/// not changed.
	/// </summary>
	internal static unsafe StlPort.Item80* LoadPointerToPointerBlock85(StlPort.AssignSourceAik* slot) {
		return *(StlPort.Item80**)slot;
	}
	/// <summary>
	/// Like each LoadPointerTo method that follows, this reads pointer-sized bytes at the slot
	/// address and treats them as the address of the named type. The width follows the process's
	/// pointer size, whereas the RewindPointer methods always touch eight bytes.
	/// </summary>
	internal static unsafe TMMsg.IdIdName* LoadPointerToIdIdName(StlPort.AssignSourceAil* slot) {
		return *(TMMsg.IdIdName**)slot;
	}
	internal static unsafe TMMsg.SybaseDatabase* LoadPointerToSybaseDatabase(StlPort.AssignSourceAim* slot) {
		return *(TMMsg.SybaseDatabase**)slot;
	}
	internal static unsafe TMMsg.MySqlDatabase* LoadPointerToMySqlDatabase(StlPort.AssignSourceAin* slot) {
		return *(TMMsg.MySqlDatabase**)slot;
	}
	internal static unsafe TMMsg.AuxillayDBMapForPGTableRestore* LoadPointerToAuxillayDBMapForPGTableRestore(StlPort.AssignSourceAio* slot) {
		return *(TMMsg.AuxillayDBMapForPGTableRestore**)slot;
	}
	internal static unsafe TMMsg.VMWAdvancedRestoreOptionsDisk* LoadPointerToVMWAdvancedRestoreOptionsDisk(StlPort.AssignSourceAip* slot) {
		return *(TMMsg.VMWAdvancedRestoreOptionsDisk**)slot;
	}
	internal static unsafe TMMsg.VMWAdvancedRestoreOptions* LoadPointerToVMWAdvancedRestoreOptions(StlPort.AssignSourceAiq* slot) {
		return *(TMMsg.VMWAdvancedRestoreOptions**)slot;
	}
	internal static unsafe TMMsg.DocumentumSourcePath* LoadPointerToDocumentumSourcePath(StlPort.AssignSourceAir* slot) {
		return *(TMMsg.DocumentumSourcePath**)slot;
	}
	internal static unsafe TMMsg.DocumentumOption* LoadPointerToDocumentumOption(StlPort.AssignSourceAis* slot) {
		return *(TMMsg.DocumentumOption**)slot;
	}
	/// <summary>
	/// Returns the IPAddress pointer held at the slot's start; the full Common qualification keeps
	/// it apart from the System.Net IPAddress brought in by the using directives. The struct behind
	/// the pointer is neither read nor copied here, so writes through the result land in the memory
	/// the slot refers to.
	/// </summary>
	internal static unsafe Common.IPAddress* LoadPointerToIPAddress(StlPort.AssignSourceAit* slot) {
		return *(Common.IPAddress**)slot;
	}
	internal static unsafe ResponseFile.Protocol* LoadPointerToProtocol(StlPort.AssignSourceAiu* slot) {
		return *(ResponseFile.Protocol**)slot;
	}
	internal static unsafe ResponseFile.Interface* LoadPointerToInterface(StlPort.AssignSourceAiv* slot) {
		return *(ResponseFile.Interface**)slot;
	}
	internal static unsafe ResponseFile.Host* LoadPointerToHost(StlPort.AssignSourceAiw* slot) {
		return *(ResponseFile.Host**)slot;
	}
	internal static unsafe ResponseFile.MountPointSizeDiskNameMap* LoadPointerToMountPointSizeDiskNameMap(StlPort.AssignSourceAix* slot) {
		return *(ResponseFile.MountPointSizeDiskNameMap**)slot;
	}
	internal static unsafe ResponseFile.CpuInfo* LoadPointerToCpuInfo(StlPort.AssignSourceAiy* slot) {
		return *(ResponseFile.CpuInfo**)slot;
	}
	internal static unsafe ResponseFile.DiskInfo* LoadPointerToDiskInfo(StlPort.AssignSourceAiz* slot) {
		return *(ResponseFile.DiskInfo**)slot;
	}
	internal static unsafe ResponseFile.MountPoint* LoadPointerToMountPoint(StlPort.AssignSourceAja* slot) {
		return *(ResponseFile.MountPoint**)slot;
	}
	/// <summary>
	/// The cast alone decides what the slot's leading word is taken to be; nothing here links the
	/// slot type to vmChildDisk beyond that reinterpretation.
	/// </summary>
	internal static unsafe VirtualServer.vmChildDisk* LoadPointerToVmChildDisk(StlPort.AssignSourceAjb* slot) {
		return *(VirtualServer.vmChildDisk**)slot;
	}
	internal static unsafe VirtualServer.vmDisk* LoadPointerToVmDisk(StlPort.AssignSourceAjc* slot) {
		return *(VirtualServer.vmDisk**)slot;
	}
	internal static unsafe VirtualServer.VMInfo* LoadPointerToVMInfo(StlPort.AssignSourceAjd* slot) {
		return *(VirtualServer.VMInfo**)slot;
	}
	/// <summary>
	/// From here the parameters switch to CopyableSlot and Handle types, but the read is unchanged:
	/// the slot's first word comes back as an ExtentsInfo pointer.
	/// </summary>
	internal static unsafe VirtualServer.ExtentsInfo* LoadPointerToExtentsInfo(StlPort.CopyableSlot001* slot) {
		return *(VirtualServer.ExtentsInfo**)slot;
	}
	internal static unsafe VirtualServer.VMDatastoreInfo* LoadPointerToVMDatastoreInfo(StlPort.CopyableSlot002* slot) {
		return *(VirtualServer.VMDatastoreInfo**)slot;
	}
	internal static unsafe ResponseFile.Firewall* LoadPointerToFirewall(StlPort.CopyableSlot003* slot) {
		return *(ResponseFile.Firewall**)slot;
	}
	/// <summary>
	/// Returns the ClientInfo pointer stored first in the handle. A zeroed handle gives null, which
	/// the caller must test before dereferencing.
	/// </summary>
	internal static unsafe ResponseFile.ClientInfo* LoadPointerToClientInfo(StlPort.ClientInfoHandle* slot) {
		return *(ResponseFile.ClientInfo**)slot;
	}
	internal static unsafe ResponseFile.ResponseFileBean* LoadPointerToResponseFileBean(StlPort.CopyableSlot005* slot) {
		return *(ResponseFile.ResponseFileBean**)slot;
	}
	internal static unsafe DM2ContentIndexing.GAppType* LoadPointerToGAppType(StlPort.CopyableSlot006* slot) {
		return *(DM2ContentIndexing.GAppType**)slot;
	}
	internal static unsafe DM2ContentIndexing.GSearchClient* LoadPointerToGSearchClient(StlPort.CopyableSlot007* slot) {
		return *(DM2ContentIndexing.GSearchClient**)slot;
	}
	internal static unsafe DM2ContentIndexing.GDomainCredential* LoadPointerToGDomainCredential(StlPort.CopyableSlot008* slot) {
		return *(DM2ContentIndexing.GDomainCredential**)slot;
	}
	internal static unsafe DM2ContentIndexing.Modifier* LoadPointerToModifier(StlPort.CopyableSlot009* slot) {
		return *(DM2ContentIndexing.Modifier**)slot;
	}
	internal static unsafe DM2ContentIndexing.SearchParameters* LoadPointerToSearchParameters(StlPort.CopyableSlot010* slot) {
		return *(DM2ContentIndexing.SearchParameters**)slot;
	}
	internal static unsafe DM2ContentIndexing.ValueDetail* LoadPointerToValueDetail(StlPort.CopyableSlot011* slot) {
		return *(DM2ContentIndexing.ValueDetail**)slot;
	}
	internal static unsafe DM2ContentIndexing.CommonDataItem* LoadPointerToCommonDataItem(StlPort.CommonDataItemHandle* slot) {
		return *(DM2ContentIndexing.CommonDataItem**)slot;
	}
	internal static unsafe DM2ContentIndexing.FieldValue* LoadPointerToFieldValue(StlPort.CopyableSlot013* slot) {
		return *(DM2ContentIndexing.FieldValue**)slot;
	}
	/// <summary>
	/// Gives back a CVSearchFilter pointer that aliases whatever the handle points to, so changes
	/// made through it are seen by every other holder of that handle.
	/// </summary>
	internal static unsafe DM2ContentIndexing.CVSearchFilter* LoadPointerToCVSearchFilter(StlPort.CVSearchFilterHandle* slot) {
		return *(DM2ContentIndexing.CVSearchFilter**)slot;
	}
	internal static unsafe DM2ContentIndexing.CVGalaxySecurityClient* LoadPointerToCVGalaxySecurityClient(StlPort.CVGalaxySecurityClientHandle* slot) {
		return *(DM2ContentIndexing.CVGalaxySecurityClient**)slot;
	}
	internal static unsafe DM2ContentIndexing.CVSearchGroup* LoadPointerToCVSearchGroup(StlPort.CVSearchGroupHandle* slot) {
		return *(DM2ContentIndexing.CVSearchGroup**)slot;
	}
	internal static unsafe DM2ContentIndexing.CVDiscoveryFilter* LoadPointerToCVDiscoveryFilter(StlPort.CVDiscoveryFilterHandle* slot) {
		return *(DM2ContentIndexing.CVDiscoveryFilter**)slot;
	}
	internal static unsafe DM2ContentIndexing.CVGalaxySecurityGroup* LoadPointerToCVGalaxySecurityGroup(StlPort.CVGalaxySecurityGroupHandle* slot) {
		return *(DM2ContentIndexing.CVGalaxySecurityGroup**)slot;
	}
	internal static unsafe DM2ContentIndexing.DomainInfo* LoadPointerToDomainInfo(StlPort.CopyableSlot019* slot) {
		return *(DM2ContentIndexing.DomainInfo**)slot;
	}
	internal static unsafe CvEntities.ClientGroupEntity* LoadPointerToClientGroupEntity(StlPort.ClientGroupEntityHandle* slot) {
		return *(CvEntities.ClientGroupEntity**)slot;
	}
	internal static unsafe DM2ContentIndexing.CVFacetBin* LoadPointerToCVFacetBin(StlPort.CVFacetBinHandle* slot) {
		return *(DM2ContentIndexing.CVFacetBin**)slot;
	}
	internal static unsafe DM2ContentIndexing.CVQueryFacet* LoadPointerToCVQueryFacet(StlPort.CVQueryFacetHandle* slot) {
		return *(DM2ContentIndexing.CVQueryFacet**)slot;
	}
	internal static unsafe databrowse.StringParameter* LoadPointerToStringParameter(StlPort.CopyableSlot023* slot) {
		return *(databrowse.StringParameter**)slot;
	}
	internal static unsafe databrowse.RangeParameter* LoadPointerToRangeParameter(StlPort.CopyableSlot024* slot) {
		return *(databrowse.RangeParameter**)slot;
	}
	internal static unsafe databrowse.DateParameter* LoadPointerToDateParameter(StlPort.CopyableSlot025* slot) {
		return *(databrowse.DateParameter**)slot;
	}
	internal static unsafe databrowse.GroupItem* LoadPointerToGroupItem(StlPort.CopyableSlot026* slot) {
		return *(databrowse.GroupItem**)slot;
	}
	internal static unsafe databrowse.StatsGroup* LoadPointerToStatsGroup(StlPort.CopyableSlot027* slot) {
		return *(databrowse.StatsGroup**)slot;
	}
	internal static unsafe databrowse.StatsRangeParameter* LoadPointerToStatsRangeParameter(StlPort.CopyableSlot028* slot) {
		return *(databrowse.StatsRangeParameter**)slot;
	}
	internal static unsafe databrowse.StatsStringParameter* LoadPointerToStatsStringParameter(StlPort.CopyableSlot029* slot) {
		return *(databrowse.StatsStringParameter**)slot;
	}
	internal static unsafe databrowse.StatsDateParameter* LoadPointerToStatsDateParameter(StlPort.CopyableSlot030* slot) {
		return *(databrowse.StatsDateParameter**)slot;
	}
	internal static unsafe databrowse.FacetInfo* LoadPointerToFacetInfo(StlPort.CopyableSlot031* slot) {
		return *(databrowse.FacetInfo**)slot;
	}
	internal static unsafe databrowse.StatsInfo* LoadPointerToStatsInfo(StlPort.CopyableSlot032* slot) {
		return *(databrowse.StatsInfo**)slot;
	}
	/// <summary>
	/// Reads the CIServer pointer out of the handle's first word. Nothing in the handle is
	/// modified, so the caller gets a second alias to the same CIServer rather than a copy.
	/// </summary>
	internal static unsafe DM2ContentIndexing.CIServer* LoadPointerToCIServer(StlPort.CIServerHandle* slot) {
		return *(DM2ContentIndexing.CIServer**)slot;
	}
	internal static unsafe TMMsg.MapFilePath* LoadPointerToMapFilePath(StlPort.CopyableSlot034* slot) {
		return *(TMMsg.MapFilePath**)slot;
	}
	internal static unsafe TMMsg.SharePointMetaData* LoadPointerToSharePointMetaData(StlPort.CopyableSlot035* slot) {
		return *(TMMsg.SharePointMetaData**)slot;
	}
	internal static unsafe CvEntities.UserEntity* LoadPointerToUserEntity(StlPort.CopyableSlot037* slot) {
		return *(CvEntities.UserEntity**)slot;
	}
	internal static unsafe CvEntities.UserGroupEntity* LoadPointerToUserGroupEntity(StlPort.CopyableSlot038* slot) {
		return *(CvEntities.UserGroupEntity**)slot;
	}
	internal static unsafe CvEntities.ClientEntity* LoadPointerToClientEntity(StlPort.ClientEntityHandle* slot) {
		return *(CvEntities.ClientEntity**)slot;
	}
	internal static unsafe SRMReports.IdTypeName* LoadPointerToIdTypeName(StlPort.CopyableSlot040* slot) {
		return *(SRMReports.IdTypeName**)slot;
	}
	internal static unsafe SRMReports.ReportSCCellNode* LoadPointerToReportSCCellNode(StlPort.CopyableSlot041* slot) {
		return *(SRMReports.ReportSCCellNode**)slot;
	}
	internal static unsafe SRMReports.ReportACCellNode* LoadPointerToReportACCellNode(StlPort.CopyableSlot042* slot) {
		return *(SRMReports.ReportACCellNode**)slot;
	}
	internal static unsafe SRMReports.ReportOBCellNode* LoadPointerToReportOBCellNode(StlPort.CopyableSlot043* slot) {
		return *(SRMReports.ReportOBCellNode**)slot;
	}
	internal static unsafe SRMReports.ReportFilterItemsNode* LoadPointerToReportFilterItemsNode(StlPort.CopyableSlot044* slot) {
		return *(SRMReports.ReportFilterItemsNode**)slot;
	}
	internal static unsafe CvEntities.StoragePolicyCopyEntity* LoadPointerToStoragePolicyCopyEntity(StlPort.CopyableSlot045* slot) {
		return *(CvEntities.StoragePolicyCopyEntity**)slot;
	}
	internal static unsafe CvEntities.IDAEntity* LoadPointerToIDAEntity(StlPort.CopyableSlot046* slot) {
		return *(CvEntities.IDAEntity**)slot;
	}
	internal static unsafe CvEntities.GenericEntity* LoadPointerToGenericEntity(StlPort.CopyableSlot047* slot) {
		return *(CvEntities.GenericEntity**)slot;
	}
	internal static unsafe SRMReports.ReportWhereClauseLineNode* LoadPointerToReportWhereClauseLineNode(StlPort.CopyableSlot048* slot) {
		return *(SRMReports.ReportWhereClauseLineNode**)slot;
	}
	internal static unsafe SRMReports.ReportParameterCellNode* LoadPointerToReportParameterCellNode(StlPort.CopyableSlot049* slot) {
		return *(SRMReports.ReportParameterCellNode**)slot;
	}
	/// <summary>
	/// The databrowse and SRMReports loaders in this stretch differ only in the pointee type; each
	/// returns the slot's first word cast to that type.
	/// </summary>
	internal static unsafe databrowse.FilteredBrowseCriteriaValue* LoadPointerToFilteredBrowseCriteriaValue(StlPort.CopyableSlot050* slot) {
		return *(databrowse.FilteredBrowseCriteriaValue**)slot;
	}
	internal static unsafe SRMReports.ReportTemplateNode* LoadPointerToReportTemplateNode(StlPort.CopyableSlot052* slot) {
		return *(SRMReports.ReportTemplateNode**)slot;
	}
	internal static unsafe CvEntities.ReviewSetEntity* LoadPointerToReviewSetEntity(StlPort.CopyableSlot053* slot) {
		return *(CvEntities.ReviewSetEntity**)slot;
	}
	internal static unsafe CvEntities.WebServerEntity* LoadPointerToWebServerEntity(StlPort.CopyableSlot054* slot) {
		return *(CvEntities.WebServerEntity**)slot;
	}
	internal static unsafe CvEntities.MonitoringPolicyEntity* LoadPointerToMonitoringPolicyEntity(StlPort.CopyableSlot055* slot) {
		return *(CvEntities.MonitoringPolicyEntity**)slot;
	}
	internal static unsafe CvEntities.LMCriteriaEntity* LoadPointerToLMCriteriaEntity(StlPort.CopyableSlot056* slot) {
		return *(CvEntities.LMCriteriaEntity**)slot;
	}
	internal static unsafe CvEntities.MediaAgentEntity* LoadPointerToMediaAgentEntity(StlPort.CopyableSlot057* slot) {
		return *(CvEntities.MediaAgentEntity**)slot;
	}
	internal static unsafe CvEntities.LibraryEntity* LoadPointerToLibraryEntity(StlPort.CopyableSlot058* slot) {
		return *(CvEntities.LibraryEntity**)slot;
	}
	internal static unsafe CvEntities.LocationEntity* LoadPointerToLocationEntity(StlPort.CopyableSlot059* slot) {
		return *(CvEntities.LocationEntity**)slot;
	}
	internal static unsafe CvEntities.ShelfEntity* LoadPointerToShelfEntity(StlPort.CopyableSlot060* slot) {
		return *(CvEntities.ShelfEntity**)slot;
	}
	internal static unsafe CvEntities.TrackingPolicyEntity* LoadPointerToTrackingPolicyEntity(StlPort.CopyableSlot061* slot) {
		return *(CvEntities.TrackingPolicyEntity**)slot;
	}
	internal static unsafe CvEntities.SpareMediaGroupEntity* LoadPointerToSpareMediaGroupEntity(StlPort.CopyableSlot062* slot) {
		return *(CvEntities.SpareMediaGroupEntity**)slot;
	}
	internal static unsafe CvEntities.MediaEntity* LoadPointerToMediaEntity(StlPort.CopyableSlot063* slot) {
		return *(CvEntities.MediaEntity**)slot;
	}
	/// <summary>
	/// Reads a SubStore pointer from the slot; the returned address is as valid as the slot's
	/// contents, since no check is made here.
	/// </summary>
	internal static unsafe TMMsg.SubStore* LoadPointerToSubStore(StlPort.CopyableSlot064* slot) {
		return *(TMMsg.SubStore**)slot;
	}
	internal static unsafe CvEntities.DriveEntity* LoadPointerToDriveEntity(StlPort.CopyableSlot065* slot) {
		return *(CvEntities.DriveEntity**)slot;
	}
	internal static unsafe CvEntities.MountPathEntity* LoadPointerToMountPathEntity(StlPort.CopyableSlot066* slot) {
		return *(CvEntities.MountPathEntity**)slot;
	}
	/// <summary>
	/// Last loader: returns the AppTypePatchStatus pointer held at the start of the handle, an
	/// alias rather than a copy of the struct it addresses.
	/// </summary>
	internal static unsafe App.AppTypePatchStatus* LoadPointerToAppTypePatchStatus(StlPort.AppTypePatchStatusHandle* slot) {
		return *(App.AppTypePatchStatus**)slot;
	}
}
