/*
 * Allocates unmanaged memory for a SoldeRa through imported C runtime operator new/delete,
 * constructs it and returns it as a RemoteBrowseObject pointer. CreateServerInstance gets a server
 * from a SolbeTec factory, sets its scan properties, initializes it and logs each outcome. Browse
 * only logs a debug message, and DeInitialize has an empty body.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using stlp_std;

internal partial class Module1
{
	[DllImport("msvcr100.dll", EntryPoint = "??2@YAPAXIABUnothrow_t@std@@@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
	public unsafe static extern void* @new(ulong p0);

	[DllImport("msvcr100.dll", EntryPoint = "??3@YAXPAXABUnothrow_t@std@@@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
	public unsafe static extern void delete(void* p0);

	internal unsafe static RemoteBrowseObject* GetBrowseInstance()
	{
		// Raw unmanaged block sized for one SoldeRa; if allocation fails the pointer is null,
		// construction is skipped and null is returned.
		SoldeRa* memory = (SoldeRa*)@new(664uL);
		// Set only after the try body finishes, so if dek throws, the finally block frees the raw
		// block. A null allocation also sets it, so delete is skipped.
		bool constructed = false;
		SoldeRa* instance = null;
		try
		{
			if (memory != null)
			{
				// The pointer dek returns, not the raw block, is what gets returned.
				instance = dek(memory);
			}
			constructed = true;
		}
		finally
		{
			if (!constructed)
			{
				delete((void*)memory);
			}
		}
		// A SoldeRa pointer is handed out as a RemoteBrowseObject, so callers only ever see the
		// browse interface.
		return (RemoteBrowseObject*)instance;
	}

	internal unsafe static void Browse(SoldeRa* browse, EVGuiMsg.BrowseReq* input, uc* output, int* errorCode, ct* localizedErrorMessage)
	{
		object[] args = new object[0];
		CVSPUtilsNamespace.CVSPLogger.Debug("SoldeRa::browse", "Not Implemented", args);
	}

	internal unsafe static MileRelInterfaceNamespace.MileRelInterface CreateServerInstance(SoldeRa* browse, MileRelInterfaceNamespace.MileRelInstanceType instanceType, MileRelInterfaceNamespace.CVSPBrowseLevel browseLevel)
	{
		FenriMex.SolbeTec factory = new FenriMex.SolbeTec();
		MileRelInterfaceNamespace.MileRelInterface server = factory.CreateInstance(instanceType);
		// Failure at either step is logged and returns null, so callers must treat null as "no
		// server".
		if ((object)server == null)
		{
			object[] createArgs = new object[0];
			CVSPUtilsNamespace.CVSPLogger.Error("SoldeRa::CreateServerInstance", "Failed to create SPServerInferface", createArgs);
			return null;
		}
		// Scan properties are applied before Initialize runs.
		server.SetScanProperties(browseLevel, true);
		if (!server.Initialize())
		{
			object[] initArgs = new object[0];
			CVSPUtilsNamespace.CVSPLogger.Error("SoldeRa::CreateServerInstance", "Failed to initialize SPServerInferface", initArgs);
			return null;
		}
		object[] readyArgs = new object[0];
		CVSPUtilsNamespace.CVSPLogger.Debug("SoldeRa::CreateServerInstance", "SPServerInterface is ready", readyArgs);
		return server;
	}

	/// <summary>
	/// The output response is never written here.
	/// </summary>
	internal unsafe static void DeInitialize(SoldeRa* browse, EVGuiMsg.RemoteBrowseDeInitReq* input, EVGuiMsg.RemoteBrowseDeInitResp* output)
	{
	}
}
