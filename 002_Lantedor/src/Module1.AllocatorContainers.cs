/*
 * Unsafe helpers sit behind several node-based and array containers of frame-allocator data. The
 * typed allocation routines check an element count against a bound, multiply it by a fixed element
 * size, and send blocks of 4096 bytes or more to gij and smaller non-empty blocks to @new. The
 * release routines hand nodes back to delete with the same fixed sizes (48, 64 or 96 bytes).
 * Iterator-like wrappers keep one pointer in their first 8 bytes, their equality tests compare
 * only that word, and the element data is read 16 bytes past that pointer. Max-size queries return
 * the same bounds the allocators check. The file also maps four-character codes to DXGI formats
 * and masks a type word.
 */
using std;
using ProtectedLibrary;
using System.Runtime.InteropServices;

internal partial class Module1 {

	internal static unsafe AVCSeqParamSetExtension** gzy(std.abi* a, ulong _Count) {
		if (_Count > 2305843009213693951uL) {
			gcn();
		}
		ulong		_Bytes = _Count * 8;
		void*		h;
		// The split is at exactly 4096 bytes. A request of 4096 goes to gij and one of 4095 goes
		// to @new, so release code has to be able to handle blocks from either source.
		if (_Bytes >= 4096) {
			h = gij(_Bytes);
		} else if (_Bytes != 0) {
			h = @new(_Bytes);
		} else {
			// A zero count allocates nothing and returns null, so callers must accept a null array
			// for an empty request.
			h = null;
		}
		return (AVCSeqParamSetExtension**)h;
	}

	/// <summary>
	/// This returns the same count bound that gzy and hae check, whatever the argument points to.
	/// </summary>
	internal static unsafe ulong had(std.od* a) {
		return 2305843009213693951uL;
	}

	/// <summary>
	/// This follows the same scheme as gzy, with 8-byte elements and the same bound, for arrays of
	/// AVCSeqParamSet pointers.
	/// </summary>
	internal static unsafe AVCSeqParamSet** hae(std.abj* a, ulong _Count) {
		if (_Count > 2305843009213693951uL) {
			gcn();
		}
		ulong		_Bytes = _Count * 8;
		void*		h;
		if (_Bytes >= 4096) {
			h = gij(_Bytes);
		} else if (_Bytes != 0) {
			h = @new(_Bytes);
		} else {
			h = null;
		}
		return (AVCSeqParamSet**)h;
	}

	/// <summary>
	/// The pointer is reinterpreted without any offset, so both types are treated as starting at
	/// the same address. The conversions down to lma follow this pattern.
	/// </summary>
	internal static unsafe std.abc* llp(std.aav* a) {
		return (std.abc*)a;
	}

	/// <summary>
	/// This bound is 2^60-1, the same limit hbi uses for 16-byte elements.
	/// </summary>
	internal static unsafe ulong hai(std.abc* A_0) {
		return 1152921504606846975uL;
	}

	internal static unsafe std.abg* llt(std.oa* a) {
		return (std.abg*)a;
	}

	/// <summary>
	/// hal, hao, har and hau each return the 8-byte-element bound used by gzy and hae.
	/// </summary>
	internal static unsafe ulong hal(std.abg* A_0) {
		return 2305843009213693951uL;
	}

	internal static unsafe std.abh* llu(std.ob* a) {
		return (std.abh*)a;
	}

	internal static unsafe ulong hao(std.abh* A_0) {
		return 2305843009213693951uL;
	}

	internal static unsafe std.abi* llv(std.oc* a) {
		return (std.abi*)a;
	}

	internal static unsafe ulong har(std.abi* A_0) {
		return 2305843009213693951uL;
	}

	internal static unsafe std.abj* llw(std.od* A_0) {
		return (std.abj*)A_0;
	}

	internal static unsafe ulong hau(std.abj* A_0) {
		return 2305843009213693951uL;
	}

	internal static unsafe std.abc* llr(std.abe* a) {
		return (std.abc*)a;
	}

	internal static unsafe std.abg* llx(std.abk* a) {
		return (std.abg*)a;
	}

	internal static unsafe std.abh* lly(std.abl* a) {
		return (std.abh*)a;
	}

	internal static unsafe std.abi* llz(std.abm* a) {
		return (std.abi*)a;
	}

	internal static unsafe std.abj* lma(std.abn* a) {
		return (std.abj*)a;
	}

	/// <summary>
	/// The first argument is ignored, and _Ptr and a are passed straight on to grk.
	/// </summary>
	internal static unsafe void haw(std.abd* __unnamed000, AVCSlice* _Ptr, AVCSlice* a) {
		grk(_Ptr, a);
	}

	/// <summary>
	/// This and the following single-argument helpers return their argument unchanged. No copy or
	/// conversion happens.
	/// </summary>
	internal static unsafe byte* hax(byte* _Ptr) {
		return _Ptr;
	}

	internal static unsafe std.aaz** hay(std.aaz** _Arg) {
		return _Arg;
	}

	internal static unsafe AVCSEIPayLoad** hba(AVCSEIPayLoad** _Ptr) {
		return _Ptr;
	}

	internal static unsafe AVCPicParamSet** hbc(AVCPicParamSet** _Ptr) {
		return _Ptr;
	}

	internal static unsafe AVCSeqParamSetExtension** hbe(AVCSeqParamSetExtension** _Ptr) {
		return _Ptr;
	}

	internal static unsafe AVCSeqParamSet** hbg(AVCSeqParamSet** _Ptr) {
		return _Ptr;
	}

	/// <summary>
	/// This converts an element count to a byte count at 16 bytes each; a count of 3 gives 48. The
	/// bound lets the largest count produce 2^64-16 without wrapping.
	/// </summary>
	internal static ulong hbi(ulong _Count) {
		if (_Count > 1152921504606846975uL) {
			gcn();	// result too large
		}
		return (_Count * 16);
	}

	/// <summary>
	/// Elements here are 8 bytes, so a count of 5 gives 40 bytes.
	/// </summary>
	internal static ulong hbj(ulong _Count) {
		if (_Count > 2305843009213693951uL) {
			gcn();	// result too large
		}
		return (_Count * 8);
	}

	/// <summary>
	/// This reads the pointer held in the slot _It points to, so _It itself must be a valid
	/// address.
	/// </summary>
	internal static unsafe SliceSplitterInfo* hbl(SliceSplitterInfo** _It) {
		return *_It;
	}

	internal static unsafe AVCSEIPayLoad** hbn(AVCSEIPayLoad*** _It) {
		return *_It;
	}

	internal static unsafe AVCPicParamSet** hbp(AVCPicParamSet*** _It) {
		return *_It;
	}

	internal static unsafe AVCSeqParamSetExtension** hbr(AVCSeqParamSetExtension*** _It) {
		return *_It;
	}

	internal static unsafe AVCSeqParamSet** hbt(AVCSeqParamSet*** _It) {
		return *_It;
	}

	internal static unsafe SliceSplitterInfo* hbu(SliceSplitterInfo* _Ptr) {
		return _Ptr;
	}

	/// <summary>
	/// Size and tag are ignored, and the caller's storage at _Where is returned as is; no memory is
	/// allocated here.
	/// </summary>
	internal static unsafe void* @new(ulong __unnamed000, void* _Where, g.__clr_placement_new_t __unnamed002) {
		// construct array with placement at _Where
		return _Where;
	}

	/// <summary>
	/// The argument is never read and the result is null in every case.
	/// </summary>
	internal static unsafe _Container_base0* hcb(_Iterator_base0* a) {
		return null;
	}

	/// <summary>
	/// Only when the top four bits (mask 0xF000) equal 0x2000, 0x4000 or 0x6000 do the two lowest
	/// bits survive. For 0x2F07 the top is 0x2000, so the result is 0x2F07 &amp; 0x6F03 = 0x2F03.
	/// For 0x7F07 the top is 0x7000, so the result is 0x7F07 &amp; 0x6F00 = 0x6F00.
	/// </summary>
	internal static ushort hce(ushort type) {
		switch (type & 61440) {
			case 8192: case 16384: 
			case 24576:
				return (ushort)(type & 28419);
		}
		return (ushort)(type & 28416);
	}
	/// <summary>
	/// Zeroing the first 8 bytes leaves the wrapper holding a null pointer. hcw, hcx, hcy, hdj and
	/// hdp start their wrappers the same way.
	/// </summary>
	internal static unsafe acj* hcv(acj* a) {
		*(long*)a = 0L;
		return a;
	}
	internal static unsafe ack* hcw(ack* a) {
		*(long*)a = 0L;
		return a;
	}
	internal static unsafe acl* hcx(acl* a) {
		*(long*)a = 0L;
		return a;
	}
	internal static unsafe acm* hcy(acm* a) {
		*(long*)a = 0L;
		return a;
	}
	/// <summary>
	/// The element is located 16 bytes after the stored node address; a node at 0x1000 yields data
	/// at 0x1010. The stored pointer must be non-null before this is called.
	/// </summary>
	internal static unsafe mfxFrameAllocResponse* hdh(acl* a) {
		// return pointer to mutable data
		return (mfxFrameAllocResponse*)(*(long*)a + 16L);
	}

	/// <summary>
	/// Only the stored pointer words are compared, so two wrappers that refer to the same node are
	/// equal whatever else they hold.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool hdi(acm* a, acm* _Right) {
		// test for inequality with _Right
		return !(*(long*)a == *(long*)_Right);
	}

	internal static unsafe aco* hdj(aco* a) {
		*(long*)a = 0L;
		return a;
	}

	internal static unsafe BaseFrameAllocator.UniqueResponse* hdm(acj* a) {
		// return pointer to mutable data
		return (BaseFrameAllocator.UniqueResponse*)(*(long*)a + 16L);
	}

	internal static unsafe BaseFrameAllocator.UniqueResponse* hdn(acj* a) {
		// return pointer to mutable data
		return (BaseFrameAllocator.UniqueResponse*)(*(long*)a + 16L);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool hdo(ack* a, ack* _Right) {
		// test for inequality with _Right
		return !(*(long*)a == *(long*)_Right);
	}

	internal static unsafe acn* hdp(acn* a) {
		*(long*)a = 0L;
		return a;
	}

	/// <summary>
	/// The container's first word is copied into b as its current position, and b is returned so
	/// the call can be nested.
	/// </summary>
	internal static unsafe acj* hdt(acv* a, acj* b) {
		// get current iterator
		*(long*)b = *(long*)a;
		return b;
	}

	/// <summary>
	/// This forwards to hew, which releases the node stored in the container's first word.
	/// </summary>
	internal static unsafe void hdv(acv* a) {
		hew(a);
	}

	/// <summary>
	/// The container's first word is the position passed to hfw, along with the value.
	/// </summary>
	internal static unsafe void hdw(acv* a, BaseFrameAllocator.UniqueResponse* _Val) {
		hfw(a, *(long*)a, _Val);
	}

	internal static unsafe acl* heb(acw* a, acl* b) {
		// get current iterator
		*(long*)b = *(long*)a;
		return b;
	}

	internal static unsafe void hed(acw* a) {
		hfb(a);
	}

	internal static unsafe void hee(acw* a, mfxFrameAllocResponse* _Val) {
		hgb(a, *(long*)a, _Val);
	}

	/// <summary>
	/// This reads the held pointer without clearing it, so ownership stays with the slot.
	/// </summary>
	internal static unsafe MSDKMutex* heh(acx* a) {
		// get current _Ptr
		return (MSDKMutex*)(*(long*)a);
	}

	/// <summary>
	/// When the slot holds null, jgh and delete are both skipped. Otherwise jgh runs on the object
	/// before its 40 bytes are given to delete.
	/// </summary>
	internal static unsafe void hei(acx* a) {
		// destroy an existing _Ptr
		MSDKMutex*		_Old = (MSDKMutex*)(*(long*)a);
		if (_Old != null) {
			jgh(_Old);
			delete((void*)_Old, 40);
		}
	}

	/// <summary>
	/// The slot is overwritten without releasing the old value, so any earlier pointer is not freed
	/// here.
	/// </summary>
	internal static unsafe acx* hej(acx* a, MSDKMutex* _Ptr) {
		// store new _Ptr
		*(long*) a = (long)_Ptr;
		return a;
	}

	/// <summary>
	/// Only the node pointer A_0 is stored; the list argument A_1 is not kept. The other
	/// three-argument overloads below behave the same way.
	/// </summary>
	internal static unsafe acj* hcv(acj* a, acy* A_0, acz* A_1) {
		*(long*)a = (long)A_0;
		return a;
	}

	internal static unsafe acl* hcx(acl* a, ada* A_0, adb* A_1) {
		*(long*)a = (long)A_0;
		return a;
	}

	/// <summary>
	/// Bit 0 of A_0 decides whether memory is released. With A_0 = 1, jgh runs and then 40 bytes
	/// are deleted; with A_0 = 0, only jgh runs. The same address is returned in both cases.
	/// </summary>
	internal static unsafe void* hek(MSDKMutex* a, uint A_0) {
		// destroy a MSDKMutex object
		jgh((MSDKMutex*)a);
		if ((A_0 & 1) != 0) {
			delete((void*)a, 40);
		}
		return a;
	}

	internal static unsafe ack* hcw(ack* a, acy* A_0, acz* A_1) {
		*(long*)a = (long)A_0;
		return a;
	}

	internal static unsafe acm* hcy(acm* a, ada* A_0, adb* A_1) {
		*(long*)a = (long)A_0;
		return a;
	}

	internal static unsafe BaseFrameAllocator.UniqueResponse* hel(BaseFrameAllocator.UniqueResponse* _Val) {
		return _Val;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool hem(acm* a, acm* _Right) {
		// test for equal _Right
		return *(long*)a == *(long*)_Right;
	}

	internal static unsafe mfxFrameAllocResponse* heo(acm* a) {
		// return pointer to mutable data
		return (mfxFrameAllocResponse*)(*(long*)a + 16L);
	}

	internal static unsafe aco* hdj(aco* a, ada* _Pnode, adb* _Plist) {
		*(long*)a = (long)_Pnode;
		return a;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool hep(ack* a, ack* _Right) {
		// test for equal _Right
		return *(long*)a == *(long*)_Right;
	}

	internal static unsafe BaseFrameAllocator.UniqueResponse* her(ack* a) {
		// return pointer to mutable data
		return (BaseFrameAllocator.UniqueResponse*)(*(long*)a + 16L);
	}

	internal static unsafe acn* hdp(acn* a, acy* _Pnode, acz* _Plist) {
		*(long*)a = (long)_Pnode;
		return a;
	}

	/// <summary>
	/// The body is empty, so this call has no effect.
	/// </summary>
	internal static unsafe void het(acz* a) {
	}

	internal static unsafe ade* heu(acv* a) {
		return (ade*)a;
	}

	/// <summary>
	/// hfs receives the node before delete releases it as a 64-byte block, so this order must be
	/// kept.
	/// </summary>
	internal static unsafe void hew(acv* a) {
		hfs((ade*)a, *(long*)(a));
		delete((void*)(*(long*)(a)), 64);
	}

	/// <summary>
	/// The container a is not read; the iterator simply records _Where.
	/// </summary>
	internal static unsafe acj* hex(acv* a, acj* b, acy* _Where) {
		*(long*)b = (long)_Where;
		return b;
	}

	internal static unsafe adf* hez(acw* a) {
		return (adf*)a;
	}

	/// <summary>
	/// This mirrors hew, using hgi and a 48-byte block.
	/// </summary>
	internal static unsafe void hfb(acw* a) {
		hgi((adf*)a, *(long*)(a));
		delete((void*)(*(long*)(a)), 48);
	}

	internal static unsafe acl* hfd(acw* a, acl* b, ada* _Where) {
		*(long*)b = (long)_Where;
		return b;
	}

	internal static unsafe MSDKMutex* hfe(acx* a) {
		return (MSDKMutex*)(*(long*)a);
	}

	internal static unsafe ade* hff(adg* a) {
		return (ade*)a;
	}

	internal static unsafe void hfg(acz* a, acy* _Ptr) {
	}

	internal static unsafe acy* hfh(ade* a, ulong _Count) {
		if (_Count > 1152921504606846975uL / 4) {
			gcn();
		}
		ulong		_Bytes = _Count * 64;
		void*		h;
		if (_Bytes >= 4096) {
			h = gij(_Bytes);
		} else if (_Bytes != 0) {
			h = @new(_Bytes);
		} else {
			h = null;
		}
		return (acy*)h;
	}

	internal static unsafe adf* hfi(adh* a) {
		return (adf*)a;
	}

	internal static unsafe void hfj(adb* a, ada* _Ptr) {
	}

	internal static unsafe ada* hfk(adf* a, ulong _Count) {
		if (_Count > 1152921504606846975uL / 3) {
			gcn();
		}
		ulong		_Bytes = _Count * 48;
		void*		h;
		if (_Bytes >= 4096) {
			h = gij(_Bytes);
		} else if (_Bytes != 0) {
			h = @new(_Bytes);
		} else {
			h = null;
		}
		return (ada*)h;
	}

	/// <summary>
	/// hfn and hfo have identical bodies: each copies the iterator's node word into a.
	/// </summary>
	internal static unsafe adi* hfn(adi* a, acj* _It) {
		*(long*)a = *(long*)_It;
		return a;
	}

	internal static unsafe adi* hfo(adi* a, acj* _It) {
		*(long*)a = *(long*)_It;
		return a;
	}

	internal static unsafe adj* hfq(adj* a, acl* _It) {
		*(long*)a = *(long*)_It;
		return a;
	}

	internal static unsafe adj* hfr(adj* a, acl* _It) {
		*(long*)a = *(long*)_It;
		return a;
	}

	/// <summary>
	/// The size of 64 matches the element size used by hfh. The allocator argument is unused.
	/// </summary>
	internal static unsafe void hft(ade* _Al, acy* _Ptr) {
		delete(_Ptr, 64);
	}

	internal static unsafe acz* hfu(acz* _Val) {
		return _Val;
	}

	internal static unsafe BaseFrameAllocator.UniqueResponse* hfv(BaseFrameAllocator.UniqueResponse* _Arg) {
		return _Arg;
	}

	/// <summary>
	/// The size of 48 matches hfk.
	/// </summary>
	internal static unsafe void hfy(adf* _Al, ada* _Ptr) {
		delete(_Ptr, 48);
	}

	internal static unsafe adb* hfz(adb* _Val) {
		return _Val;
	}

	internal static unsafe mfxFrameAllocResponse* hga(mfxFrameAllocResponse* _Arg) {
		return _Arg;
	}

	internal static unsafe BaseFrameAllocator.UniqueResponse* hgd(BaseFrameAllocator.UniqueResponse* _Val) {
		return _Val;
	}

	/// <summary>
	/// This copies the pointer value, not the node it points to.
	/// </summary>
	internal static unsafe void hge(acy** _Obj, acy** a) {
		*_Obj = *a;
	}

	internal static unsafe void hgf(ade* _Al, acy* _Ptr) {
		delete(_Ptr, 64);
	}

	internal static unsafe acz* hgg(acz* _Val) {
		return _Val;
	}

	internal static unsafe void hgh(ada** _Obj, ada** a) {
		*_Obj = *a;
	}

	internal static unsafe void hgj(adf* _Al, ada* _Ptr) {
		delete(_Ptr, 48);
	}

	internal static unsafe adb* hgk(adb* _Val) {
		return _Val;
	}

	/// <summary>
	/// A count of 2 gives 128 bytes, and the bound matches the one in hfh.
	/// </summary>
	internal static ulong hgl(ulong _Count) {
		if (_Count > 1152921504606846975uL / 4) {
			gcn();	// result too large
		}
		return (_Count * 64);
	}

	/// <summary>
	/// A count of 2 gives 96 bytes, and the bound matches the one in hfk.
	/// </summary>
	internal static ulong hgm(ulong _Count) {
		if (_Count > 1152921504606846975uL / 3) {
			gcn();	// result too large
		}
		return (_Count * 48);
	}

	/// <summary>
	/// The pointer is reinterpreted as ado* with no offset before it is passed to hhl.
	/// </summary>
	internal static unsafe void hgo(adk* a) {
		// destroy the object
		hhl((ado*)a);
	}

	internal static unsafe void hgq(adl* a) {
		// destroy the object
		hhm((adp*)a);
	}

	internal static unsafe mfxFrameAllocResponse* hgs(adj* a) {
		// return pointer to mutable data
		return (mfxFrameAllocResponse*)(*(long*)a + 16L);
	}

	internal static unsafe BaseFrameAllocator.UniqueResponse* hgu(adi* a) {
		// return pointer to mutable data
		return (BaseFrameAllocator.UniqueResponse*)(*(long*)a + 16L);
	}

	/// <summary>
	/// This copies the node word from a into b and returns b.
	/// </summary>
	internal static unsafe adj* hgv(acl* a, adj* b) {
		*(long*)b = *(long*)a;
		return b;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool hgw(aco* a, aco* _Right) {
		// test for inequality with _Right
		return !(*(long*)a == *(long*)_Right);
	}

	internal static unsafe adi* hgz(acj* a, adi* b) {
		*(long*)b = *(long*)a;
		return b;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool hha(acn* a, acn* _Right) {
		// test for inequality with _Right
		return !(*(long*)a == *(long*)_Right);
	}

	/// <summary>
	/// This returns the same bound hfh checks for 64-byte elements, so a size query agrees with
	/// what allocation accepts.
	/// </summary>
	internal static unsafe ulong hhc(acv* a) {
		return 1152921504606846975uL / 4;
	}

	internal static unsafe ade* hhe(ade* a) {
		return a;
	}

	/// <summary>
	/// This returns the 48-byte bound checked by hfk.
	/// </summary>
	internal static unsafe ulong hhg(acw* a) {
		return 1152921504606846975uL / 3;
	}

	internal static unsafe adf* hhi(adf* a) {
		return a;
	}

	internal static unsafe adj* hhj(adj* a, ada* A_0, adb* A_1) {
		*(long*)a = (long)A_0;
		return a;
	}

	internal static unsafe adi* hhk(adi* a, acy* A_0, acz* A_1) {
		*(long*)a = (long)A_0;
		return a;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool hhn(aco* a, aco* _Right) {
		// test for equal _Right
		return *(long*)a == *(long*)_Right;
	}

	internal static unsafe mfxFrameAllocResponse* hhp(aco* a) {
		// return pointer to mutable data
		return (mfxFrameAllocResponse*)(*(long*)a + 16L);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool hhq(acn* a, acn* _Right) {
		// test for equal _Right
		return *(long*)a == *(long*)_Right;
	}

	internal static unsafe BaseFrameAllocator.UniqueResponse* hhs(acn* a) {
		// return pointer to mutable data
		return (BaseFrameAllocator.UniqueResponse*)(*(long*)a + 16L);
	}

	internal static unsafe ade* lmb(acv* a) {
		return (ade*)a;
	}

	internal static unsafe ulong hht(ade* A_0) {
		return 1152921504606846975uL / 4;
	}

	internal static unsafe adf* lmc(acw* a) {
		return (adf*)a;
	}

	internal static unsafe ulong hhu(adf* A_0) {
		return 1152921504606846975uL / 3;
	}

	internal static unsafe ade* lmd(adg* a) {
		return (ade*)a;
	}

	internal static unsafe adf* lme(adh* a) {
		return (adf*)a;
	}

	/// <summary>
	/// The range arguments are not read and nothing is done. The same holds for the other
	/// empty-bodied helpers below.
	/// </summary>
	internal static unsafe void hhx(acj* _First, acj* _Last) {
	}

	internal static unsafe void hhz(acl* _First, acl* _Last) {
	}

	internal static unsafe void hib(ade* __unnamed000, BaseFrameAllocator.UniqueResponse* _Ptr) {
	}

	internal static unsafe BaseFrameAllocator.UniqueResponse* hic(BaseFrameAllocator.UniqueResponse* _Arg) {
		return _Arg;
	}

	internal static unsafe mfxFrameAllocResponse* hie(mfxFrameAllocResponse* _Val) {
		return _Val;
	}

	internal static unsafe void hif(adf* __unnamed000, mfxFrameAllocResponse* _Ptr) {
	}

	internal static unsafe mfxFrameAllocResponse* hig(mfxFrameAllocResponse* _Arg) {
		return _Arg;
	}

	internal static unsafe acy** hii(acy** _Val) {
		return _Val;
	}

	internal static unsafe acy** hij(acy** _Arg) {
		return _Arg;
	}

	internal static unsafe void hik(acy** _Obj) {
	}

	internal static unsafe ada** hil(ada** _Val) {
		return _Val;
	}

	internal static unsafe ada** him(ada** _Arg) {
		return _Arg;
	}

	internal static unsafe void hin(ada** _Obj) {
	}

	internal static unsafe void hio(ada** _Obj, ada** a) {
		*_Obj = *a;
	}

	internal static unsafe void hip(acy** _Obj, acy** a) {
		*_Obj = *a;
	}

	internal static unsafe ada** hiy(ada** _Arg) {
		return _Arg;
	}

	internal static unsafe acy** hiz(acy** _Arg) {
		return _Arg;
	}

	/// <summary>
	/// This is the same placement form, selected by the ab tag type; it returns _Where unchanged.
	/// </summary>
	internal static unsafe void* @new(ulong __unnamed000, void* _Where, ab.__clr_placement_new_t __unnamed002) {
		// construct array with placement at _Where
		return _Where;
	}

	/// <summary>
	/// The object's first word is returned as a raw pointer.
	/// </summary>
	internal static unsafe void* hjf(MFXReadWriteMid* a) {
		return (void*)(*(long*)(a));
	}

	/// <summary>
	/// The first word is read as a count, and zero skips the hjn call.
	/// </summary>
	internal static unsafe void hjs(D3D11FrameAllocator.TextureSubResource* a) {
		ulong		_Bytes = (ulong)(*(long*)(a));
		if (0 != _Bytes) {
			hjn(_Bytes);
		}
	}

	/// <summary>
	/// The seed is stored as a plain integer, which hju then counts up from.
	/// </summary>
	internal static unsafe aee* hjt(aee* a, void* seed) {
		*(long*)a = (long)seed;
		return a;
	}

	/// <summary>
	/// This is a post-increment: with a seed of 5, the first call returns 5 and stores 6, and the
	/// next returns 6. The step is 1 in the integer value, not one element.
	/// </summary>
	internal static unsafe void* hju(aee* a) {
		long		_Prev = *(long*)(a);
		*(long*)(a) = _Prev + 1;
		return (void*)_Prev;
	}

	/// <summary>
	/// A_0 is ignored and a is returned unchanged; no fields are copied.
	/// </summary>
	internal static unsafe mfxAllocatorParams* hkb(mfxAllocatorParams* a, mfxAllocatorParams* A_0) {
		return a;
	}

	/// <summary>
	/// Any code not listed maps to DXGI_FORMAT_UNKNOWN. Some formats are reached from two codes:
	/// 1112356944 and 41 both give P8, 100 and AYUV both give AYUV, and RG16 and BG16 both give
	/// R16G16B16A16.
	/// </summary>
	internal static DXGI_FORMAT hkk(uint fourcc) {
		switch (fourcc) {
			case 844715353: // 'YUY2'
				return DXGI_FORMAT.DXGI_FORMAT_YUY2;
			case 808535890: // 'RG10'
				return DXGI_FORMAT.DXGI_FORMAT_R10G10B10A2_UNORM;
			case 1112356944:
			case 41:
				return DXGI_FORMAT.DXGI_FORMAT_P8;
			case 100:
			case 1448433985: // 'AYUV'
				return DXGI_FORMAT.DXGI_FORMAT_AYUV;
			case 808530000: // 'P010'
				return DXGI_FORMAT.DXGI_FORMAT_P010;
			case 909199186: // 'RG16'
			case 909199170: // 'BG16'
				return DXGI_FORMAT.DXGI_FORMAT_R16G16B16A16_UNORM;
			case 842094158: // 'NV12'
				return DXGI_FORMAT.DXGI_FORMAT_NV12;
			case 876758866: // 'RGB4'
				return DXGI_FORMAT.DXGI_FORMAT_B8G8R8A8_UNORM;
			default:
				break;
		}

		return DXGI_FORMAT.DXGI_FORMAT_UNKNOWN;
	}

	/// <summary>
	/// hkn and hko are identical: each points 16 bytes past the stored node.
	/// </summary>
	internal static unsafe D3D11FrameAllocator.TextureResource* hkn(aea* a) {
		// return pointer to mutable data
		return (D3D11FrameAllocator.TextureResource*)(*(long*)a + 16L);
	}

	internal static unsafe D3D11FrameAllocator.TextureResource* hko(aea* a) {
		// return pointer to mutable data
		return (D3D11FrameAllocator.TextureResource*)(*(long*)a + 16L);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool hkp(aez* a, aez* _Right) {
		// test for inequality with _Right
		return !(*(long*)a == *(long*)_Right);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool hkq(aez* a, aez* _Right) {
		// test for equal _Right
		return *(long*)a == *(long*)_Right;
	}

	/// <summary>
	/// The element address is the base pointer in the container's first word plus _Pos*8; a base of
	/// 0x2000 with _Pos 3 gives 0x2018. _Pos is not range-checked.
	/// </summary>
	internal static unsafe aea* hkr(afa* a, ulong _Pos) {
		return (aea*)((long)(_Pos * 8) + *(long*)(a));
	}

	internal static unsafe void hku(afa* a) {
		hmb(a);
	}

	/// <summary>
	/// The container's first word is passed as the insert position to hni.
	/// </summary>
	internal static unsafe void hkx(afb* a, D3D11FrameAllocator.TextureResource* _Val) {
		hni(a, *(long*)a, _Val);
	}

	internal static unsafe aea* hla(afb* a, aea* b) {
		// get current iterator
		*(long*)b = *(long*)a;
		return b;
	}

	internal static unsafe void hlc(afb* a) {
		hmg(a);
	}

	/// <summary>
	/// This uses the same indexing as hkr with 8-byte slots, and _Pos is not checked.
	/// </summary>
	internal static unsafe ID3D11Texture2D** hle(lo* a, ulong _Pos) {
		return (ID3D11Texture2D**)((long)(_Pos * 8) + *(long*)(a));
	}

	internal static unsafe void hli(lo* a, ID3D11Texture2D** _Val) {
		hlj(a, _Val);
	}

	internal static unsafe void lmf(lo* a, ID3D11Texture2D** _Val) {
		hll(a, _Val);
	}

	internal static unsafe void hln(lo* a) {
		hmj(a);
	}

	/// <summary>
	/// The front slot pointer is read straight from the container's first word.
	/// </summary>
	internal static unsafe void** hlq(lq* a) {
		// get current front
		return *(void***)a;
	}

	/// <summary>
	/// The front element is removed by delegating to hml.
	/// </summary>
	internal static unsafe void hls(lq* a) {
		// pop element at front
		hml(a);
	}

	internal static unsafe aea* hlu(aea* a, afc* A_0, afd* A_1) {
		*(long*)a = (long)A_0;
		return a;
	}

	internal static unsafe aez* hlv(aez* a, afc* A_0, afd* A_1) {
		*(long*)a = (long)A_0;
		return a;
	}

	internal static unsafe D3D11FrameAllocator.TextureResource* hlw(D3D11FrameAllocator.TextureResource* _Val) {
		return _Val;
	}

	internal static unsafe D3D11FrameAllocator.TextureResource* hlz(aez* a) {
		// return pointer to mutable data
		return (D3D11FrameAllocator.TextureResource*)(*(long*)a + 16L);
	}

	/// <summary>
	/// The node pointer is stored and _Plist is not kept.
	/// </summary>
	internal static unsafe aeh* hma(aeh* a, afc* _Pnode, afd* _Plist) {
		*(long*)a = (long)_Pnode;
		return a;
	}

	internal static unsafe void hmc(afa* a, aea* _First, aea* _Last) {
	}

	internal static unsafe void hmd(afd* a) {
	}

	internal static unsafe aff* hme(afb* a) {
		return (aff*)a;
	}

	internal static unsafe ok* hmh(lo* a) {
		return (ok*)a;
	}

	internal static unsafe void hmi(lo* a, ID3D11Texture2D** _First, ID3D11Texture2D** _Last) {
	}

	internal static unsafe void hmk(lo* a, ID3D11Texture2D** _First, ID3D11Texture2D** _Last) {
	}

	internal static unsafe afg* hmm(afa* a) {
		return (afg*)a;
	}

	internal static unsafe aff* hmo(afh* a) {
		return (aff*)a;
	}

	internal static unsafe afc* hmp(aff* a, ulong _Count) {
		if (_Count > 192153584101141162uL) {
			gcn();
		}
		ulong		_Bytes = _Count * 96;
		void*		h;
		if (_Bytes >= 4096) {
			h = gij(_Bytes);
		} else if (_Bytes != 0) {
			h = @new(_Bytes);
		} else {
			h = null;
		}
		return (afc*)h;
	}

	internal static unsafe ok* hmq(ou* a) {
		return (ok*)a;
	}

	internal static unsafe ol* hms(lq* a) {
		return (ol*)a;
	}

	internal static unsafe void hmt(lq* a, void** _First, void** _Last) {
	}

	internal static unsafe afg* hmv(afi* a) {
		return (afg*)a;
	}

	internal static unsafe ol* hmw(ov* a) {
		return (ol*)a;
	}

	internal static unsafe afj* hmy(afj* a, aea* _It) {
		*(long*)a = *(long*)_It;
		return a;
	}

	internal static unsafe afj* hmz(afj* a, aea* _It) {
		*(long*)a = *(long*)_It;
		return a;
	}

	/// <summary>
	/// The iterator holds only the container address; later inserts through hom use it.
	/// </summary>
	internal static unsafe aef* hna(aef* a, lq* _Cont) {
		*(long*)(a) = (long)_Cont;
		return a;
	}

	/// <summary>
	/// The offset _Off is ignored and the iterator is returned unchanged.
	/// </summary>
	internal static unsafe aef* hnc(aef* _It, ushort _Off) {
		return _It;
	}

	internal static unsafe aeg* hnd(aeg* a, afa* _Cont) {
		*(long*)a = (long)_Cont;
		return a;
	}

	internal static unsafe aeg* hnf(aeg* _It, ushort _Off) {
		return _It;
	}

	internal static unsafe afd* hnj(afd* _Val) {
		return _Val;
	}

	internal static unsafe ID3D11Texture2D** hnl(ID3D11Texture2D** _Arg) {
		return _Arg;
	}

	internal static unsafe ID3D11Texture2D** hnm(ID3D11Texture2D** _Arg) {
		return _Arg;
	}

	internal static unsafe ID3D11Texture2D** hnn(ID3D11Texture2D** _Ptr) {
		return _Ptr;
	}

	/// <summary>
	/// This copies one texture pointer from a to _Ptr, with no reference handling shown.
	/// </summary>
	internal static unsafe void hno(ok* __unnamed000, ID3D11Texture2D** _Ptr, ID3D11Texture2D** a) {
		// copy 
		*_Ptr = *a;
	}

	internal static unsafe ID3D11Texture2D** hnq(ID3D11Texture2D** _Arg) {
		return _Arg;
	}

	internal static unsafe void hnr(ok* __unnamed000, ID3D11Texture2D** _Ptr, ID3D11Texture2D** a) {
		// copy 
		*_Ptr = *a;
	}

	internal static unsafe D3D11FrameAllocator.TextureResource* hnv(D3D11FrameAllocator.TextureResource* _Val) {
		return _Val;
	}

	internal static unsafe void hnw(aea* _First, aea* _Last, afg* _Al) {
	}

	internal static unsafe void hnx(afc** _Obj, afc** a) {
		*_Obj = *a;
	}

	/// <summary>
	/// The size of 96 matches the element size used by hmp and hoa.
	/// </summary>
	internal static unsafe void hny(aff* _Al, afc* _Ptr) {
		delete(_Ptr, 96);
	}

	internal static unsafe void hnz(ID3D11Texture2D** _First, ID3D11Texture2D** _Last, ok* _Al) {
	}

	/// <summary>
	/// A count of 2 gives 192 bytes; the bound matches the one in hmp.
	/// </summary>
	internal static ulong hoa(ulong _Count) {
		if (_Count > 192153584101141162uL) {
			gcn();	// result too large
		}
		return (_Count * 96);
	}

	internal static unsafe void hob(void** _First, void** _Last, ol* _Al) {
	}

	internal static unsafe D3D11FrameAllocator.TextureResource* hof(afj* a) {
		// return pointer to mutable data
		return (D3D11FrameAllocator.TextureResource*)(*(long*)a + 16L);
	}

	internal static unsafe aeg* hog(aeg* a) {
		return a;
	}

	internal static unsafe aeg* hoh(aeg* a) {
		return a;
	}

	/// <summary>
	/// The stored container is passed to hpn along with the value, and a is returned so calls can
	/// be chained.
	/// </summary>
	internal static unsafe aeg* hoi(aeg* a, aea* _Val) {
		hpn(*(long*)a, _Val);
		return a;
	}

	internal static unsafe aeg* hoj(aeg* a, afa* _Cont) {
		*(long*)a = (long)_Cont;
		return a;
	}

	internal static unsafe aef* hok(aef* a) {
		return a;
	}

	internal static unsafe aef* hol(aef* a) {
		return a;
	}

	/// <summary>
	/// This works like hoi but with hpu and the container stored by hna or hon.
	/// </summary>
	internal static unsafe aef* hom(aef* a, void** _Val) {
		hpu(*(long*)a, _Val);
		return a;
	}

	internal static unsafe aef* hon(aef* a, lq* _Cont) {
		*(long*)(a) = (long)_Cont;
		return a;
	}

	internal static unsafe afj* hoo(aea* a, afj* b) {
		// get current iterator
		*(long*)b = *(long*)a;
		return b;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool hop(aeh* a, aeh* _Right) {
		// test for inequality with _Right
		return !(*(long*)a == *(long*)_Right);
	}

	internal static unsafe afg* hor(afg* a) {
		return a;
	}

	/// <summary>
	/// This returns the 96-byte bound checked by hmp and hoa.
	/// </summary>
	internal static unsafe ulong hot(afb* a) {
		return 192153584101141162uL;
	}

	internal static unsafe aff* hov(aff* a) {
		return a;
	}

	/// <summary>
	/// This returns the 8-byte-element bound, matching the slot size used by hle.
	/// </summary>
	internal static unsafe ulong hpc(lo* a) {
		return 2305843009213693951uL;
	}
}
