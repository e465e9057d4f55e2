/*
 * Provides inequality predicates over pairs of pointers to StlpStd slot and block structs. Each
 * predicate calls the matching Module1.SameAddress helper for its pointer type and returns the
 * opposite answer, so the only logic here is negation. The predicates are independent, share no
 * state and need no call order. Their one dependency is their SameAddress counterpart elsewhere in
 * Module1. One routine writes a copy of a Capabilities value into storage obtained from
 * Module1.@new, and another accepts a Capabilities pointer and a tag argument and does nothing.
 */
using System.Runtime.InteropServices;

internal partial class Module1
{
	/// <summary>
	/// Returns true exactly when Module1.SameAddressAml reports false for the same two pointers.
	/// The U1 return marshaling makes the bool cross to native callers as a single byte. Neither
	/// pointer is dereferenced here, so whatever values arrive, null included, go unchanged to
	/// SameAddressAml.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualAml(StlpStd.EightByteBlock11* __x, StlpStd.EightByteBlock11* __y)
	{
		// num holds the answer as an integer flag before it becomes a bool: 1 means not equal, 0
		// means equal.
		int num;
		// The branch depends only on the helper's result: when SameAddressAml returns false, the
		// two pointers count as different.
		if (!Module1.SameAddressAml(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		// Converts the flag to bool: num = 1 yields true and num = 0 yields false, so the result
		// is always the inverse of SameAddressAml.
		return num != 0;
	}

	/// <summary>
	/// Same inversion for EightByteBlock12 pointers: true only when SameAddressAmm returns false.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualAmm(StlpStd.EightByteBlock12* __x, StlpStd.EightByteBlock12* __y)
	{
		int num;
		if (!Module1.SameAddressAmm(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// For EightByteBlock13 pointers, returns the negation of SameAddressAmn.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualAmn(StlpStd.EightByteBlock13* __x, StlpStd.EightByteBlock13* __y)
	{
		int num;
		if (!Module1.SameAddressAmn(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// True when SameAddressAmo says the two EightByteBlock14 pointers do not match, false
	/// otherwise.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualAmo(StlpStd.EightByteBlock14* __x, StlpStd.EightByteBlock14* __y)
	{
		int num;
		if (!Module1.SameAddressAmo(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// Inverts SameAddressAmp for EightByteBlock15 pointers, marshaled as a one-byte bool.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualAmp(StlpStd.EightByteBlock15* __x, StlpStd.EightByteBlock15* __y)
	{
		int num;
		if (!Module1.SameAddressAmp(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// For EightByteBlock16, yields true exactly when SameAddressAmq yields false.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualAmq(StlpStd.EightByteBlock16* __x, StlpStd.EightByteBlock16* __y)
	{
		int num;
		if (!Module1.SameAddressAmq(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// Negates SameAddressAmr on two EightByteBlock17 pointers; neither pointer is read here.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualAmr(StlpStd.EightByteBlock17* __x, StlpStd.EightByteBlock17* __y)
	{
		int num;
		if (!Module1.SameAddressAmr(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// EightByteBlock18 variant: the result is the opposite of SameAddressAms.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualAms(StlpStd.EightByteBlock18* __x, StlpStd.EightByteBlock18* __y)
	{
		int num;
		if (!Module1.SameAddressAms(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// Returns the inverse of SameAddressAmt for EightByteBlock19 pointers.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualAmt(StlpStd.EightByteBlock19* __x, StlpStd.EightByteBlock19* __y)
	{
		int num;
		if (!Module1.SameAddressAmt(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// For EightByteBlock20, true only if SameAddressAmu returns false.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualAmu(StlpStd.EightByteBlock20* __x, StlpStd.EightByteBlock20* __y)
	{
		int num;
		if (!Module1.SameAddressAmu(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// Negation of SameAddressAmv applied to two EightByteBlock21 pointers.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualAmv(StlpStd.EightByteBlock21* __x, StlpStd.EightByteBlock21* __y)
	{
		int num;
		if (!Module1.SameAddressAmv(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// EightByteBlock22 pointers: the result is true when SameAddressAmw reports no match.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualAmw(StlpStd.EightByteBlock22* __x, StlpStd.EightByteBlock22* __y)
	{
		int num;
		if (!Module1.SameAddressAmw(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// Returns the opposite of SameAddressAmx for EightByteBlock23 pointers.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualAmx(StlpStd.EightByteBlock23* __x, StlpStd.EightByteBlock23* __y)
	{
		int num;
		if (!Module1.SameAddressAmx(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// For EightByteBlock24, inverts the answer from SameAddressAmy.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualAmy(StlpStd.EightByteBlock24* __x, StlpStd.EightByteBlock24* __y)
	{
		int num;
		if (!Module1.SameAddressAmy(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// True exactly when SameAddressAmz is false for the EightByteBlock25 pair.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualAmz(StlpStd.EightByteBlock25* __x, StlpStd.EightByteBlock25* __y)
	{
		int num;
		if (!Module1.SameAddressAmz(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// EightByteBlock26 variant built on SameAddressAna, returning its negation.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualAna(StlpStd.EightByteBlock26* __x, StlpStd.EightByteBlock26* __y)
	{
		int num;
		if (!Module1.SameAddressAna(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// Negates SameAddressAnb for two EightByteBlock27 pointers.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualAnb(StlpStd.EightByteBlock27* __x, StlpStd.EightByteBlock27* __y)
	{
		int num;
		if (!Module1.SameAddressAnb(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// For EightByteBlock28, returns true when SameAddressAnc returns false.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualAnc(StlpStd.EightByteBlock28* __x, StlpStd.EightByteBlock28* __y)
	{
		int num;
		if (!Module1.SameAddressAnc(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// Inverse of SameAddressAne over EightByteBlock29 pointers.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualAne(StlpStd.EightByteBlock29* __x, StlpStd.EightByteBlock29* __y)
	{
		int num;
		if (!Module1.SameAddressAne(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// EightByteBlock30 pointers: true only when SameAddressAnf reports false.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualAnf(StlpStd.EightByteBlock30* __x, StlpStd.EightByteBlock30* __y)
	{
		int num;
		if (!Module1.SameAddressAnf(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// Returns the negation of SameAddressAng for EightByteBlock31.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualAng(StlpStd.EightByteBlock31* __x, StlpStd.EightByteBlock31* __y)
	{
		int num;
		if (!Module1.SameAddressAng(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// For EightByteBlock32, the opposite of whatever SameAddressAnh returns.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualAnh(StlpStd.EightByteBlock32* __x, StlpStd.EightByteBlock32* __y)
	{
		int num;
		if (!Module1.SameAddressAnh(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// Negates SameAddressAni on a pair of EightByteBlock33 pointers.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualAni(StlpStd.EightByteBlock33* __x, StlpStd.EightByteBlock33* __y)
	{
		int num;
		if (!Module1.SameAddressAni(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// EightByteBlock34 variant: true exactly when SameAddressAnj is false.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualAnj(StlpStd.EightByteBlock34* __x, StlpStd.EightByteBlock34* __y)
	{
		int num;
		if (!Module1.SameAddressAnj(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// Returns the inverse of SameAddressAnk for EightByteBlock35 pointers.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualAnk(StlpStd.EightByteBlock35* __x, StlpStd.EightByteBlock35* __y)
	{
		int num;
		if (!Module1.SameAddressAnk(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// For EightByteBlock36, true only when SameAddressAnl reports no match.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualAnl(StlpStd.EightByteBlock36* __x, StlpStd.EightByteBlock36* __y)
	{
		int num;
		if (!Module1.SameAddressAnl(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// Negation of SameAddressAnm for two EightByteBlock37 pointers.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualAnm(StlpStd.EightByteBlock37* __x, StlpStd.EightByteBlock37* __y)
	{
		int num;
		if (!Module1.SameAddressAnm(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// EightByteBlock38 pointers: returns the opposite of SameAddressAnn.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualAnn(StlpStd.EightByteBlock38* __x, StlpStd.EightByteBlock38* __y)
	{
		int num;
		if (!Module1.SameAddressAnn(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// Inverts SameAddressAno for EightByteBlock39 pointers.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualAno(StlpStd.EightByteBlock39* __x, StlpStd.EightByteBlock39* __y)
	{
		int num;
		if (!Module1.SameAddressAno(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// ContentIndexSlot pointers use the same pattern. The result is true when SameAddressAnp
	/// returns false.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualAnp(StlpStd.ContentIndexSlot* __x, StlpStd.ContentIndexSlot* __y)
	{
		// As in every predicate here, the flag is 1 on mismatch and 0 on match.
		int num;
		if (!Module1.SameAddressAnp(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// For EightByteBlock41, returns the negation of SameAddressAnq.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualAnq(StlpStd.EightByteBlock41* __x, StlpStd.EightByteBlock41* __y)
	{
		int num;
		if (!Module1.SameAddressAnq(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// Inverse of SameAddressAnr over EightByteBlock42 pointers.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualAnr(StlpStd.EightByteBlock42* __x, StlpStd.EightByteBlock42* __y)
	{
		int num;
		if (!Module1.SameAddressAnr(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// EightByteBlock43 variant: true exactly when SameAddressAns is false.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualAns(StlpStd.EightByteBlock43* __x, StlpStd.EightByteBlock43* __y)
	{
		int num;
		if (!Module1.SameAddressAns(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// Negates SameAddressAnt for two EightByteBlock44 pointers.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualAnt(StlpStd.EightByteBlock44* __x, StlpStd.EightByteBlock44* __y)
	{
		int num;
		if (!Module1.SameAddressAnt(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// For ClientEntitySlot pointers, returns true only when SameAddressAnu reports false.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualAnu(StlpStd.ClientEntitySlot* __x, StlpStd.ClientEntitySlot* __y)
	{
		int num;
		if (!Module1.SameAddressAnu(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// Returns the opposite of SameAddressAnv for EightByteBlock46.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualAnv(StlpStd.EightByteBlock46* __x, StlpStd.EightByteBlock46* __y)
	{
		int num;
		if (!Module1.SameAddressAnv(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// For EightByteBlock47, inverts the answer from SameAddressAnw.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualAnw(StlpStd.EightByteBlock47* __x, StlpStd.EightByteBlock47* __y)
	{
		int num;
		if (!Module1.SameAddressAnw(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// True when SameAddressAnx is false for the two EightByteBlock48 pointers.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualAnx(StlpStd.EightByteBlock48* __x, StlpStd.EightByteBlock48* __y)
	{
		int num;
		if (!Module1.SameAddressAnx(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// EightByteBlock49 pointers are checked through SameAddressAnz and the answer is negated.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualAnz(StlpStd.EightByteBlock49* __x, StlpStd.EightByteBlock49* __y)
	{
		int num;
		if (!Module1.SameAddressAnz(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// Negation of SameAddressAoa for EightByteBlock50 pointers.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualAoa(StlpStd.EightByteBlock50* __x, StlpStd.EightByteBlock50* __y)
	{
		int num;
		if (!Module1.SameAddressAoa(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// For EightByteBlock51, true only when SameAddressAob returns false.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualAob(StlpStd.EightByteBlock51* __x, StlpStd.EightByteBlock51* __y)
	{
		int num;
		if (!Module1.SameAddressAob(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// Returns the inverse of SameAddressAoc over EightByteBlock52 pointers.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualAoc(StlpStd.EightByteBlock52* __x, StlpStd.EightByteBlock52* __y)
	{
		int num;
		if (!Module1.SameAddressAoc(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// EightByteBlock53 variant: the opposite of SameAddressAod.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualAod(StlpStd.EightByteBlock53* __x, StlpStd.EightByteBlock53* __y)
	{
		int num;
		if (!Module1.SameAddressAod(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// Negates SameAddressAoe for two EightByteBlock54 pointers.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualAoe(StlpStd.EightByteBlock54* __x, StlpStd.EightByteBlock54* __y)
	{
		int num;
		if (!Module1.SameAddressAoe(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// For EightByteBlock55, returns true exactly when SameAddressAof is false.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualAof(StlpStd.EightByteBlock55* __x, StlpStd.EightByteBlock55* __y)
	{
		int num;
		if (!Module1.SameAddressAof(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// Inverse of SameAddressAog for EightByteBlock56 pointers.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualAog(StlpStd.EightByteBlock56* __x, StlpStd.EightByteBlock56* __y)
	{
		int num;
		if (!Module1.SameAddressAog(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// EightByteBlock58 pointers: the result is true when SameAddressAoi reports no match.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualAoi(StlpStd.EightByteBlock58* __x, StlpStd.EightByteBlock58* __y)
	{
		int num;
		if (!Module1.SameAddressAoi(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// Returns the negation of SameAddressAoj for EightByteBlock59.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualAoj(StlpStd.EightByteBlock59* __x, StlpStd.EightByteBlock59* __y)
	{
		int num;
		if (!Module1.SameAddressAoj(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// For EightByteBlock60, the opposite of SameAddressAok.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualAok(StlpStd.EightByteBlock60* __x, StlpStd.EightByteBlock60* __y)
	{
		int num;
		if (!Module1.SameAddressAok(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// Negates SameAddressAol on a pair of EightByteBlock61 pointers.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualAol(StlpStd.EightByteBlock61* __x, StlpStd.EightByteBlock61* __y)
	{
		int num;
		if (!Module1.SameAddressAol(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// EightByteBlock62 variant: true only when SameAddressAom returns false.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualAom(StlpStd.EightByteBlock62* __x, StlpStd.EightByteBlock62* __y)
	{
		int num;
		if (!Module1.SameAddressAom(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// Inverts SameAddressAon for EightByteBlock63 pointers.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualAon(StlpStd.EightByteBlock63* __x, StlpStd.EightByteBlock63* __y)
	{
		int num;
		if (!Module1.SameAddressAon(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// For EightByteBlock64, returns true exactly when SameAddressAoo is false.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualAoo(StlpStd.EightByteBlock64* __x, StlpStd.EightByteBlock64* __y)
	{
		int num;
		if (!Module1.SameAddressAoo(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// Negation of SameAddressAop over two EightByteBlock65 pointers.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualAop(StlpStd.EightByteBlock65* __x, StlpStd.EightByteBlock65* __y)
	{
		int num;
		if (!Module1.SameAddressAop(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// Returns the inverse of SameAddressAoq for EightByteBlock66.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualAoq(StlpStd.EightByteBlock66* __x, StlpStd.EightByteBlock66* __y)
	{
		int num;
		if (!Module1.SameAddressAoq(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// EightByteBlock67 pointers: true when SameAddressAor reports false.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualAor(StlpStd.EightByteBlock67* __x, StlpStd.EightByteBlock67* __y)
	{
		int num;
		if (!Module1.SameAddressAor(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// For EightByteBlock68, the opposite of SameAddressAos.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualAos(StlpStd.EightByteBlock68* __x, StlpStd.EightByteBlock68* __y)
	{
		int num;
		if (!Module1.SameAddressAos(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// Negates SameAddressAot for EightByteBlock69 pointers.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualAot(StlpStd.EightByteBlock69* __x, StlpStd.EightByteBlock69* __y)
	{
		int num;
		if (!Module1.SameAddressAot(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// Inverse of SameAddressAou on two EightByteBlock70 pointers.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualAou(StlpStd.EightByteBlock70* __x, StlpStd.EightByteBlock70* __y)
	{
		int num;
		if (!Module1.SameAddressAou(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// For DriveEntitySlot pointers, returns true only when SameAddressAov returns false.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualAov(StlpStd.DriveEntitySlot* __x, StlpStd.DriveEntitySlot* __y)
	{
		int num;
		if (!Module1.SameAddressAov(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// EightByteBlock72 variant: negates SameAddressAow.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualAow(StlpStd.EightByteBlock72* __x, StlpStd.EightByteBlock72* __y)
	{
		int num;
		if (!Module1.SameAddressAow(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// For AppTypePatchStatusSlot pointers, the result is the inverse of SameAddressAox.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualAox(StlpStd.AppTypePatchStatusSlot* __x, StlpStd.AppTypePatchStatusSlot* __y)
	{
		int num;
		if (!Module1.SameAddressAox(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// Returns true exactly when SameAddressAoy is false for EightByteBlock74.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualAoy(StlpStd.EightByteBlock74* __x, StlpStd.EightByteBlock74* __y)
	{
		int num;
		if (!Module1.SameAddressAoy(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// Negation of SameAddressAoz for EightByteBlock75 pointers.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualAoz(StlpStd.EightByteBlock75* __x, StlpStd.EightByteBlock75* __y)
	{
		int num;
		if (!Module1.SameAddressAoz(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// For EightByteBlock76, the opposite of SameAddressApa.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualApa(StlpStd.EightByteBlock76* __x, StlpStd.EightByteBlock76* __y)
	{
		int num;
		if (!Module1.SameAddressApa(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// DataPathsForSubclientSlot pointers: true when SameAddressApb reports no match.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualApb(StlpStd.DataPathsForSubclientSlot* __x, StlpStd.DataPathsForSubclientSlot* __y)
	{
		int num;
		if (!Module1.SameAddressApb(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// Inverts SameAddressApc for two EightByteBlock78 pointers.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualApc(StlpStd.EightByteBlock78* __x, StlpStd.EightByteBlock78* __y)
	{
		int num;
		if (!Module1.SameAddressApc(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// For EightByteBlock79, returns the negation of SameAddressApd.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualApd(StlpStd.EightByteBlock79* __x, StlpStd.EightByteBlock79* __y)
	{
		int num;
		if (!Module1.SameAddressApd(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// Inverse of SameAddressApe over EightByteBlock80 pointers.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualApe(StlpStd.EightByteBlock80* __x, StlpStd.EightByteBlock80* __y)
	{
		int num;
		if (!Module1.SameAddressApe(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// EightByteBlock81 variant: true only when SameAddressApf is false.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualApf(StlpStd.EightByteBlock81* __x, StlpStd.EightByteBlock81* __y)
	{
		int num;
		if (!Module1.SameAddressApf(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// Negates SameAddressApg for EightByteBlock82 pointers.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualApg(StlpStd.EightByteBlock82* __x, StlpStd.EightByteBlock82* __y)
	{
		int num;
		if (!Module1.SameAddressApg(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// For EightByteBlock83, the opposite of SameAddressAph.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualAph(StlpStd.EightByteBlock83* __x, StlpStd.EightByteBlock83* __y)
	{
		int num;
		if (!Module1.SameAddressAph(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// Returns the inverse of SameAddressApi for EightByteBlock84.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualApi(StlpStd.EightByteBlock84* __x, StlpStd.EightByteBlock84* __y)
	{
		int num;
		if (!Module1.SameAddressApi(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// For AttributeInfoExSlot pointers, returns true exactly when SameAddressApj returns false.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualApj(StlpStd.AttributeInfoExSlot* __x, StlpStd.AttributeInfoExSlot* __y)
	{
		int num;
		if (!Module1.SameAddressApj(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// Negation of SameAddressApk over two EightByteBlock86 pointers.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualApk(StlpStd.EightByteBlock86* __x, StlpStd.EightByteBlock86* __y)
	{
		int num;
		if (!Module1.SameAddressApk(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// For DataPathEntitySlot pointers, returns true when SameAddressApl reports false.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualApl(StlpStd.DataPathEntitySlot* __x, StlpStd.DataPathEntitySlot* __y)
	{
		int num;
		if (!Module1.SameAddressApl(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// Copies one Capabilities value into the storage at __p. It passes a size of 4 and __p to
	/// Module1.@new, and when that returns a non-null pointer it writes the first four bytes of
	/// __val there as a single int.
	/// </summary>
	internal unsafe static void AssignCapabilityCopy(App.Capabilities* __p, App.Capabilities* __val, StlpStd.__false_type* __unnamed002)
	{
		// The size of 4 matches the one int copied below, so only four bytes of __val are read.
		App.Capabilities* ptr = Module1.@new(4uL, __p);
		// A null result from @new skips the write entirely, so __val is not read in that case.
		if (ptr != null)
		{
			*(int*)ptr = *(int*)__val;
		}
	}

	/// <summary>
	/// For CapabilitiesSlot pointers, the result is the negation of SameAddressApm.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualApm(StlpStd.CapabilitiesSlot* __x, StlpStd.CapabilitiesSlot* __y)
	{
		int num;
		if (!Module1.SameAddressApm(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// The body is empty, so a call leaves the Capabilities value at __pointer exactly as it was.
	/// </summary>
	internal unsafe static void ReleaseCapabilities(App.Capabilities* __pointer, StlpStd.__false_type* __unnamed001)
	{
	}

	/// <summary>
	/// For AttributeInfoSlot pointers, true only when SameAddressApn returns false.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualApn(StlpStd.AttributeInfoSlot* __x, StlpStd.AttributeInfoSlot* __y)
	{
		int num;
		if (!Module1.SameAddressApn(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// Inverts SameAddressApo for EightByteBlock90 pointers.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualApo(StlpStd.EightByteBlock90* __x, StlpStd.EightByteBlock90* __y)
	{
		int num;
		if (!Module1.SameAddressApo(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// For BackupSetInfoSlot pointers, returns true exactly when SameAddressApp is false.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualApp(StlpStd.BackupSetInfoSlot* __x, StlpStd.BackupSetInfoSlot* __y)
	{
		int num;
		if (!Module1.SameAddressApp(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// For ActivityControlOptionsSlot pointers, the opposite of SameAddressApq.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualApq(StlpStd.ActivityControlOptionsSlot* __x, StlpStd.ActivityControlOptionsSlot* __y)
	{
		int num;
		if (!Module1.SameAddressApq(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// Negates SameAddressApr for two EightByteBlock93 pointers.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualApr(StlpStd.EightByteBlock93* __x, StlpStd.EightByteBlock93* __y)
	{
		int num;
		if (!Module1.SameAddressApr(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// For EightByteBlock94, returns the inverse of SameAddressAps.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualAps(StlpStd.EightByteBlock94* __x, StlpStd.EightByteBlock94* __y)
	{
		int num;
		if (!Module1.SameAddressAps(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// EightByteBlock95 variant: true only when SameAddressApt reports no match.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualApt(StlpStd.EightByteBlock95* __x, StlpStd.EightByteBlock95* __y)
	{
		int num;
		if (!Module1.SameAddressApt(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	/// <summary>
	/// For EightByteBlock96, returns true exactly when SameAddressApu returns false.
	/// </summary>
	[return: 
	MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsNotEqualApu(StlpStd.EightByteBlock96* __x, StlpStd.EightByteBlock96* __y)
	{
		int num;
		if (!Module1.SameAddressApu(__x, __y))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		// Converting the flag gives true for 1 and false for 0, the same final step used by every
		// predicate in this class.
		return num != 0;
	}
}
