/*
 * Provides low-level helpers built around one memory convention: a wrapper object keeps its main
 * pointer or count in its first eight bytes, and most accessors here just reinterpret that field.
 * Byte requests share one routing rule: 4096 bytes or more go to gij, smaller non-zero requests go
 * to @new, and zero yields null. Element counts are checked against a ceiling before they are
 * multiplied, so the byte total cannot wrap. The holder factories allocate 16 bytes, construct
 * through a separate routine, and free the block in a finally block if construction did not
 * finish. Many members are empty destroyers or identity functions, which gives callers a uniform
 * call shape for every element type.
 */
using System;

internal partial class Module1
{
	/// <summary>
	/// Placement form: ignores size and returns the caller's storage unchanged, so construction
	/// happens in memory the caller already owns. The tag parameter's type only selects between the
	/// otherwise identical overloads declared later.
	/// </summary>
	internal unsafe static void* @new(ulong size, void* _Where, ai.__clr_placement_new_t tag)
	{
		return _Where;
	}
	internal unsafe static void DestroyExceptionPtr(std.exception_ptr* self)
	{
		// Forwards to __ExceptionPtrDestroy; call it at most once per exception_ptr, because the
		// object is not reset afterwards.
		__ExceptionPtrDestroy(self);
	}
	internal unsafe static std.exception_ptr* AssignExceptionPtr(std.exception_ptr* self, std.exception_ptr* _Rhs)
	{
		// __ExceptionPtrCopy fills self from _Rhs, and self is returned so assignments can be
		// chained.
		__ExceptionPtrCopy(self, _Rhs);
		return self;
	}
	/// <summary>
	/// Copies the first eight bytes of the parent into the iterator, or zero when no parent is
	/// given, so a null parent leaves the iterator detached rather than reading through a null
	/// pointer.
	/// </summary>
	internal unsafe static void AdoptContainer(std._Iterator_base12* self, std._Container_base12* _Parent)
	{
		*(long*)self = ((_Parent == null) ? 0 : (*(long*)_Parent));
	}
	internal unsafe static std.da* CopyAssignTag(std.da* self, std.da* other)
	{
		return self;
	}
	/// <summary>
	/// The holder accessors that follow all read the first pointer-sized field of the wrapper and
	/// return it as the named type. They neither check it for null nor change ownership.
	/// </summary>
	internal unsafe static mfxVideoParam* GetUniqueVideoParam(std.dj* self)
	{
		return *(mfxVideoParam**)self;
	}
	internal unsafe static mfxVideoParam* GetSharedVideoParam(std.cb* self)
	{
		return *(mfxVideoParam**)self;
	}
	internal unsafe static MFXVideoDECODE* GetSharedDecoder(std.ca* self)
	{
		return *(MFXVideoDECODE**)self;
	}
	internal unsafe static SysMemFrameAllocator* GetSharedAllocator(std.cc* self)
	{
		return *(SysMemFrameAllocator**)self;
	}
	internal unsafe static MFXVideoSession* GetSharedSession(std.cd* self)
	{
		return *(MFXVideoSession**)self;
	}
	internal unsafe static MFXVideoSession* GetUniqueSession(std.dk* self)
	{
		return *(MFXVideoSession**)self;
	}
	internal unsafe static SysMemFrameAllocator* GetUniqueAllocator(std.dl* self)
	{
		return *(SysMemFrameAllocator**)self;
	}
	internal unsafe static MFXVideoDECODE* GetUniqueDecoder(std.dm* self)
	{
		return *(MFXVideoDECODE**)self;
	}
	internal unsafe static void* @new(ulong size, void* _Where, ac.__clr_placement_new_t tag)
	{
		return _Where;
	}
	/// <summary>
	/// Zero-initialises a duration whose only state is a signed 64-bit count.
	/// </summary>
	internal unsafe static std.chrono.gl* InitTimePoint(std.chrono.gl* self)
	{
		*(long*)self = 0L;
		return self;
	}
	internal unsafe static long GetMillisecondsCount(std.chrono.gm* self)
	{
		return *(long*)self;
	}
	internal unsafe static std.chrono.gn* InitNanoseconds(std.chrono.gn* self)
	{
		*(long*)self = 0L;
		return self;
	}
	internal static long GetZeroDuration()
	{
		return 0L;
	}
	internal unsafe static std.chrono.gn* InitNanosecondsFromCount(std.chrono.gn* self, long* _Val)
	{
		*(long*)self = *_Val;
		return self;
	}
	/// <summary>
	/// Converts nanoseconds to milliseconds by integer division, which truncates toward zero:
	/// 2,500,000 ns gives 2 ms, and -1,500,000 ns gives -1 ms.
	/// </summary>
	internal unsafe static std.chrono.gm* InitMillisecondsFromNanoseconds(std.chrono.gm* self, std.chrono.gn* _Dur)
	{
		*(long*)self = *(long*)_Dur / 1000000;
		return self;
	}
	internal unsafe static long GetNanosecondsCount(std.chrono.gn* self)
	{
		return *(long*)self;
	}
	internal unsafe static std.chrono.gm* InitMillisecondsFromCount(std.chrono.gm* self, long* _Val)
	{
		*(long*)self = *_Val;
		return self;
	}
	internal unsafe static void* @new(ulong size, void* _Where, o.__clr_placement_new_t tag)
	{
		return _Where;
	}
	internal unsafe static void* @new(ulong _Size, void* _Where)
	{
		return _Where;
	}
	/// <summary>
	/// Positive codes have their low 16 bits kept and are placed in the 0x8007 error range: 5
	/// becomes 0x80070005. Zero, and values whose signed reading is negative (high bit set), are
	/// returned unchanged.
	/// </summary>
	internal static int HRESULT_FROM_WIN32(uint x)
	{
		return (int)(((int)x <= 0) ? x : ((x & 0xFFFF) | 0x80070000));
	}
	internal unsafe static void RaiseStructuredException(uint dwExceptionCode, uint dwExceptionFlags)
	{
		// Raises the exception with no argument array, so any handler sees a zero argument count.
		RaiseException(dwExceptionCode, dwExceptionFlags, 0u, null);
	}
	/// <summary>
	/// Stores the HRESULT in the first four bytes, where it can be read back later.
	/// </summary>
	internal unsafe static ATL.CAtlException* InitAtlException(ATL.CAtlException* self, int hr)
	{
		*(int*)self = hr;
		return self;
	}
	internal unsafe static void DestroyCriticalSectionHolder(ATL.CComCriticalSection* self)
	{
	}
	/// <summary>
	/// Returns 0 when jkb reports success (any non-zero return). Otherwise GetLastError is
	/// converted with the same rule as HRESULT_FROM_WIN32, written inline, so a failure code such
	/// as 8 becomes 0x80070008.
	/// </summary>
	internal unsafe static int InitCriticalSection(ATL.CComCriticalSection* self)
	{
		int result = 0;
		if (jkb((_RTL_CRITICAL_SECTION*)self, 0u, 0u) == 0)
		{
			uint lastError = GetLastError();
			result = (int)(((int)lastError <= 0) ? lastError : ((lastError & 0xFFFF) | 0x80070000));
		}
		return result;
	}
	internal unsafe static int TermCriticalSection(ATL.CComCriticalSection* self)
	{
		// Always reports success; DeleteCriticalSection returns nothing to check, so a section
		// that was never initialised is not detected here.
		DeleteCriticalSection((_RTL_CRITICAL_SECTION*)self);
		return 0;
	}
	/// <summary>
	/// Returns a fresh BSTR holding the same byte length as the source, embedded zeros included, or
	/// null when the source is null. The caller owns the result and must free it with
	/// SysFreeString.
	/// </summary>
	internal unsafe static char* CopyBstr(ATL.CComBSTR* self)
	{
		char* text = *(char**)self;
		if (text == null)
		{
			return null;
		}
		return SysAllocStringByteLen((sbyte*)text, SysStringByteLen(text));
	}
	internal unsafe static bool IsBstrNull(ATL.CComBSTR* self)
	{
		return *(long*)self == 0;
	}
	internal unsafe static int CopyVariant(ATL.CComVariant* self, tagVARIANT* pSrc)
	{
		return VariantCopy((tagVARIANT*)self, pSrc);
	}
	/// <summary>
	/// The source handle is read before anything is changed, and the source is zeroed before self
	/// is written. For a self-move (self == h) no handle is closed: h is cleared and then the saved
	/// value is written back. For distinct objects, any handle self already held is closed first.
	/// </summary>
	internal unsafe static ATL.CHandle* MoveAssignHandle(ATL.CHandle* self, ATL.CHandle* h)
	{
		void* handle = *(void**)h;
		if (self != h && *(void**)self != null)
		{
			CloseHandle(*(void**)self);
		}
		*(long*)h = 0L;
		*(void**)self = handle;
		return self;
	}
	/// <summary>
	/// Overwrites the stored handle without closing the previous one, so the caller stays
	/// responsible for any handle held before.
	/// </summary>
	internal unsafe static void AttachHandle(ATL.CHandle* self, void* h)
	{
		*(void**)self = h;
	}
	/// <summary>
	/// Returns the stored handle and clears the field, so closing or destroying the holder
	/// afterwards will not touch it; ownership passes to the caller.
	/// </summary>
	internal unsafe static void* DetachHandle(ATL.CHandle* self)
	{
		void* result = *(void**)self;
		*(long*)self = 0L;
		return result;
	}
	internal unsafe static ATL.CAtlReleaseManagedClassFactories* InitReleaseManagedClassFactories(ATL.CAtlReleaseManagedClassFactories* self)
	{
		return self;
	}
	internal unsafe static void RegisterExitCleanup()
	{
		// Registers gch with _atexit_m so that gch runs during process-exit cleanup.
		_atexit_m((delegate*<void>)(&gch));
	}
	internal static long GetMaxTicks()
	{
		return long.MaxValue;
	}
	internal unsafe static void* AllocateRaw(ulong _Bytes)
	{
		return @new(_Bytes);
	}
	internal unsafe static void DestroyContainerBase(std._Container_base0* self)
	{
	}
	internal unsafe static void AllocContainerProxy(std._Container_base0* self, std._Fake_allocator* allocator)
	{
	}
	internal unsafe static std._Fake_proxy_ptr_impl* InitFakeProxy(std._Fake_proxy_ptr_impl* self, std._Fake_allocator* allocator, std._Container_base0* container)
	{
		return self;
	}
	internal unsafe static void DestroyFakeProxy(std._Fake_proxy_ptr_impl* self)
	{
	}
	internal unsafe static void DestroyRefCountBase(std._Ref_count_base* self)
	{
	}
	internal unsafe static void* GetRefCountDeleter(std._Ref_count_base* self, type_info* type)
	{
		return null;
	}
	/// <summary>
	/// Versions 6.2.9200.0 and later choose DXGI1_1, and anything older chooses D3D9. For example,
	/// 6.1.7601 falls back to D3D9, while 10.0 takes the DXGI path.
	/// </summary>
	internal static Lantedor.QuickSync.QuickSyncPath SelectQuickSyncPath()
	{
		return (!(Environment.OSVersion.Version >= new Version(6, 2, 9200, 0))) ? Lantedor.QuickSync.QuickSyncPath.D3D9 : Lantedor.QuickSync.QuickSyncPath.DXGI1_1;
	}
	internal unsafe static void DestroyString(std.nu* self)
	{
	}
	internal unsafe static void DestroyStringVal(std.ny* self)
	{
	}
	internal unsafe static std.og* GetStringAllocator(std.kv* self)
	{
		return (std.og*)self;
	}
	internal unsafe static std.og* GetStringAllocatorConst(std.kv* self)
	{
		return (std.og*)self;
	}
	internal unsafe static void DestroyStringBuffer(std.ny._Bxty* self)
	{
	}
	internal unsafe static std.og* CopyCharAllocator(std.og* self, std.og* _Al)
	{
		return self;
	}
	/// <summary>
	/// Compares the pointed-to values as unsigned and returns a pointer, not a value. On a tie it
	/// returns _Left; 3 against 7 returns _Right.
	/// </summary>
	internal unsafe static ulong* MaxSize(ulong* _Left, ulong* _Right)
	{
		return ((ulong)(*(long*)_Left) < (ulong)(*(long*)_Right)) ? _Right : _Left;
	}
	internal unsafe static std.og* GetStringAllocator(std.nu* self)
	{
		return (std.og*)self;
	}
	internal unsafe static std.og* GetStringAllocatorConst(std.nu* self)
	{
		return (std.og*)self;
	}
	/// <summary>
	/// The limit is long.MaxValue widened to ulong, which is half the unsigned range, even though
	/// the character allocator reports ulong.MaxValue.
	/// </summary>
	internal unsafe static ulong GetStringMaxSize(std.kv* self)
	{
		return long.MaxValue;
	}
	internal unsafe static sbyte* AllocateChars(std.og* self, ulong _Count)
	{
		void* buffer = ((_Count >= 4096) ? gij(_Count) : ((_Count != 0) ? @new(_Count) : null));
		return (sbyte*)buffer;
	}
	internal unsafe static void AssignChar(sbyte* _Left, sbyte* _Right)
	{
		*_Left = *_Right;
	}
	internal unsafe static ulong GetCharAllocatorMaxSize(std.og* allocator)
	{
		return ulong.MaxValue;
	}
	internal unsafe static ATL.ox* InitTraceCategory(ATL.ox* self, char* pszCategoryName)
	{
		return self;
	}
	internal unsafe static ATL.oz* InitTraceCategory(ATL.oz* self, char* pszCategoryName)
	{
		return self;
	}
	internal unsafe static ATL.pc* InitTraceCategory(ATL.pc* self, char* pszCategoryName)
	{
		return self;
	}
	internal unsafe static ATL.pe* InitTraceCategory(ATL.pe* self, char* pszCategoryName)
	{
		return self;
	}
	internal unsafe static ATL.pg* InitTraceCategory(ATL.pg* self, char* pszCategoryName)
	{
		return self;
	}
	internal unsafe static ATL.pi* InitTraceCategory(ATL.pi* self, char* pszCategoryName)
	{
		return self;
	}
	internal unsafe static ATL.pk* InitTraceCategory(ATL.pk* self, char* pszCategoryName)
	{
		return self;
	}
	internal unsafe static ATL.pm* InitTraceCategory(ATL.pm* self, char* pszCategoryName)
	{
		return self;
	}
	internal unsafe static ATL.po* InitTraceCategory(ATL.po* self, char* pszCategoryName)
	{
		return self;
	}
	internal unsafe static ATL.pr* InitTraceCategory(ATL.pr* self, char* pszCategoryName)
	{
		return self;
	}
	internal unsafe static ATL.pt* InitTraceCategory(ATL.pt* self, char* pszCategoryName)
	{
		return self;
	}
	internal unsafe static ATL.pv* InitTraceCategory(ATL.pv* self, char* pszCategoryName)
	{
		return self;
	}
	internal unsafe static ATL.px* InitTraceCategory(ATL.px* self, char* pszCategoryName)
	{
		return self;
	}
	internal unsafe static ATL.pz* InitTraceCategory(ATL.pz* self, char* pszCategoryName)
	{
		return self;
	}
	internal unsafe static ATL.qb* InitTraceCategory(ATL.qb* self, char* pszCategoryName)
	{
		return self;
	}
	internal unsafe static ATL.qd* InitTraceCategory(ATL.qd* self, char* pszCategoryName)
	{
		return self;
	}
	internal unsafe static ATL.qf* InitTraceCategory(ATL.qf* self, char* pszCategoryName)
	{
		return self;
	}
	internal unsafe static ATL.qh* InitTraceCategory(ATL.qh* self, char* pszCategoryName)
	{
		return self;
	}
	internal unsafe static ATL.qj* InitTraceCategory(ATL.qj* self, char* pszCategoryName)
	{
		return self;
	}
	internal unsafe static ATL.ql* InitTraceCategory(ATL.ql* self, char* pszCategoryName)
	{
		return self;
	}
	internal unsafe static ATL.qn* InitTraceCategory(ATL.qn* self, char* pszCategoryName)
	{
		return self;
	}
	internal unsafe static ATL.qp* InitTraceCategory(ATL.qp* self, char* pszCategoryName)
	{
		return self;
	}
	internal unsafe static ATL.qr* InitTraceCategory(ATL.qr* self, char* pszCategoryName)
	{
		return self;
	}
	/// <summary>
	/// Releases through gfc, the only non-empty step among the ATL helpers here apart from the
	/// critical-section and handle wrappers.
	/// </summary>
	internal unsafe static void DestroyAtlObject(ATL.nk* self)
	{
		gfc(self);
	}
	internal unsafe static std.cd* NewSessionHolder()
	{
		std.cd* holder = (std.cd*)@new(16uL);
		std.cd* result;
		bool constructed = false;
		try
		{
			result = (holder != null) ? ghz(holder) : null;
			constructed = true;
		}
		finally
		{
			if (!constructed)
			{
				delete(holder, 16uL);
			}
		}
		return result;
	}
	/// <summary>
	/// Same allocate, construct, free-on-failure pattern as NewSessionHolder, but constructs
	/// through gia.
	/// </summary>
	internal unsafe static std.cb* NewVideoParamHolder()
	{
		std.cb* holder = (std.cb*)@new(16uL);
		std.cb* result;
		bool constructed = false;
		try
		{
			result = (holder != null) ? gia(holder) : null;
			constructed = true;
		}
		finally
		{
			if (!constructed)
			{
				delete(holder, 16uL);
			}
		}
		return result;
	}
	/// <summary>
	/// Same pattern, constructing through gif.
	/// </summary>
	internal unsafe static std.cc* NewAllocatorHolder()
	{
		std.cc* holder = (std.cc*)@new(16uL);
		std.cc* result;
		bool constructed = false;
		try
		{
			result = (holder != null) ? gif(holder) : null;
			constructed = true;
		}
		finally
		{
			if (!constructed)
			{
				delete(holder, 16uL);
			}
		}
		return result;
	}
	/// <summary>
	/// Returns _Right only when its value is strictly smaller, so ties keep _Left, matching
	/// MaxSize's tie rule.
	/// </summary>
	internal unsafe static ulong* MinSize(ulong* _Left, ulong* _Right)
	{
		return ((ulong)(*(long*)_Right) < (ulong)(*(long*)_Left)) ? _Right : _Left;
	}
	internal unsafe static std.og* ForwardCharAllocator(std.og* _Arg)
	{
		return _Arg;
	}
	internal unsafe static void DestroyCharPointer(sbyte** _Obj)
	{
	}
	internal unsafe static void ConstructCharPointer(sbyte** _Obj, sbyte** value)
	{
		*(long*)_Obj = *(long*)value;
	}
	internal unsafe static sbyte* UnfancyChars(sbyte* _Ptr)
	{
		return _Ptr;
	}
	internal unsafe static std.ny* AddressOfStringVal(std.ny* _Val)
	{
		return _Val;
	}
	internal unsafe static std.ny* AddressOfStringValConst(std.ny* _Val)
	{
		return _Val;
	}
	internal static ulong ConvertSize(ulong _Count)
	{
		return _Count;
	}
	/// <summary>
	/// Standalone form of the size routing used by the typed allocators. A request of exactly 4096
	/// bytes already goes to gij.
	/// </summary>
	internal unsafe static void* AllocateBytes(ulong _Bytes)
	{
		if (_Bytes >= 4096)
		{
			return gij(_Bytes);
		}
		if (_Bytes != 0)
		{
			return @new(_Bytes);
		}
		return null;
	}
	internal unsafe static std.ny._Bxty* InitStringBuffer(std.ny._Bxty* self)
	{
		return self;
	}
	internal unsafe static MFXVideoSession* ForwardSession(MFXVideoSession* _Arg)
	{
		return _Arg;
	}
	internal unsafe static MFXVideoDECODE* AddressOfDecoder(MFXVideoDECODE* _Val)
	{
		return _Val;
	}
	internal unsafe static std.og* MoveCharAllocator(std.og* _Arg)
	{
		return _Arg;
	}
	internal unsafe static sbyte** AddressOfCharPointer(sbyte** _Val)
	{
		return _Val;
	}
	internal unsafe static sbyte** ForwardCharPointer(sbyte** _Arg)
	{
		return _Arg;
	}
	internal unsafe static std.ca* ForwardSharedDecoder(std.ca* _Arg)
	{
		return _Arg;
	}
	internal unsafe static void DestroyStdObject(std.rq* self)
	{
	}
	internal unsafe static MFXVideoSession* AddressOfSession(MFXVideoSession* _Val)
	{
		return _Val;
	}
	internal unsafe static mfxVideoParam* AddressOfVideoParam(mfxVideoParam* _Val)
	{
		return _Val;
	}
	internal unsafe static SysMemFrameAllocator* AddressOfAllocator(SysMemFrameAllocator* _Val)
	{
		return _Val;
	}
	internal unsafe static void DestroyVideoParam(mfxVideoParam* _Obj)
	{
	}
	internal unsafe static std.cc* ForwardSharedAllocator(std.cc* _Arg)
	{
		return _Arg;
	}
	internal unsafe static std.cd* ForwardSharedSession(std.cd* _Arg)
	{
		return _Arg;
	}
	internal unsafe static std.cb* ForwardSharedVideoParam(std.cb* _Arg)
	{
		return _Arg;
	}
	/// <summary>
	/// Unlike the empty destroyers beside it, this one does real work by handing the allocator to
	/// jfj.
	/// </summary>
	internal unsafe static void DestroyAllocator(SysMemFrameAllocator* _Obj)
	{
		jfj(_Obj);
	}
	internal unsafe static void* @new(ulong size, void* _Where, f.__clr_placement_new_t tag)
	{
		return _Where;
	}
	internal unsafe static void DestroyHeapObject(ProtectedLibrary.HeapObject* self)
	{
	}
	/// <summary>
	/// Adds the byte offset to the base pointer stored in the first field. Nothing checks _Pos
	/// against the vector's size, so the caller must keep it in range.
	/// </summary>
	internal unsafe static byte* GetByteAt(std.lv* self, ulong _Pos)
	{
		return (byte*)(*(long*)self + (long)_Pos);
	}
	internal unsafe static void DestroyByteRange(std.lv* self, byte* _First, byte* _Last)
	{
	}
	internal unsafe static std.om* GetByteAllocator(std.lv* self)
	{
		return (std.om*)self;
	}
	internal unsafe static std.om* GetByteAllocatorConst(std.lv* self)
	{
		return (std.om*)self;
	}
	internal unsafe static std.om* GetByteAllocator(std.ow* self)
	{
		return (std.om*)self;
	}
	internal unsafe static std.om* GetByteAllocatorConst(std.ow* self)
	{
		return (std.om*)self;
	}
	internal unsafe static void DestroyBytes(byte* _First, byte* _Last, std.om* _Al)
	{
	}
	internal unsafe static void OrphanByteRange(std.lv* self, byte* _First, byte* _Last)
	{
	}
	internal unsafe static ulong GetByteVectorMaxSize(std.lv* self)
	{
		return long.MaxValue;
	}
	/// <summary>
	/// Byte elements are one byte each, so _Count is used directly as the byte size in the shared
	/// routing.
	/// </summary>
	internal unsafe static byte* AllocateByteBuffer(std.om* self, ulong _Count)
	{
		void* buffer = ((_Count >= 4096) ? gij(_Count) : ((_Count != 0) ? @new(_Count) : null));
		return (byte*)buffer;
	}
	internal unsafe static ulong GetByteAllocatorMaxSize(std.om* allocator)
	{
		return ulong.MaxValue;
	}
	internal unsafe static byte* UnfancyBytes(byte* _Ptr)
	{
		return _Ptr;
	}
	internal unsafe static byte* GetByteIteratorPointer(byte** _It)
	{
		return (byte*)(*(long*)_It);
	}
	internal unsafe static void* @new(ulong size, void* _Where, q.__clr_placement_new_t tag)
	{
		return _Where;
	}
	internal static ulong ConvertLength(ulong _Len)
	{
		return _Len;
	}
	internal unsafe static void AdoptIteratorBase(std._Iterator_base0* self, void* container)
	{
	}
	/// <summary>
	/// Forwards all four arguments to gnr. nDstSize is passed by pointer, so gnr receives the
	/// destination size through it.
	/// </summary>
	internal unsafe static void CopyBytes(byte* pDestination, uint* nDstSize, byte* pSource, uint nSrcSize)
	{
		gnr(pDestination, nDstSize, pSource, nSrcSize);
	}
	/// <summary>
	/// Reinterprets the iterator's storage as the byte vector type and releases it with gnz, the
	/// same call DestroyByteVector makes.
	/// </summary>
	internal unsafe static void DestroyStartCodeIterator(ProtectedLibrary.StartCodeIterator* self)
	{
		gnz((std.lv*)self);
	}
	internal unsafe static void DestroyNalUnitSplitter(ProtectedLibrary.NALUnitSplitter* self)
	{
	}
	internal unsafe static void DestroyByteVector(std.lv* self)
	{
		gnz(self);
	}
	/// <summary>
	/// Stores only the raw element pointer; the container argument is ignored, so the iterator
	/// carries no link back to its vector.
	/// </summary>
	internal unsafe static std.zu* InitByteIterator(std.zu* self, byte* pointer, std._Container_base0* container)
	{
		*(long*)self = (long)pointer;
		return self;
	}
	internal unsafe static std.zh* InitByteConstIterator(std.zh* self, byte* _Parg, std._Container_base0* _Pvector)
	{
		*(long*)self = (long)_Parg;
		return self;
	}
	internal unsafe static byte* UnwrapByteIterator(byte** _It)
	{
		return (byte*)(*(long*)_It);
	}
	internal unsafe static std.rf* AddressOfByteVectorVal(std.rf* _Val)
	{
		return _Val;
	}
	/// <summary>
	/// Writes base plus offset into the caller's iterator and returns that same iterator, so no new
	/// object is created.
	/// </summary>
	internal unsafe static std.zu* GetByteIteratorAt(std.lv* self, std.zu* iterator, ulong _Offset)
	{
		*(long*)iterator = *(long*)self + (long)_Offset;
		return iterator;
	}
	internal unsafe static std.om* InitByteAllocator(std.om* self)
	{
		return self;
	}
	internal unsafe static void VerifyByteRange(byte** _First, byte** _Last)
	{
	}
	internal unsafe static byte* ForwardByte(byte* _Arg)
	{
		return _Arg;
	}
	internal unsafe static void* @new(ulong size, void* _Where, aj.__clr_placement_new_t tag)
	{
		return _Where;
	}
	internal unsafe static void DestroyRefCounter(ProtectedLibrary.RefCounter* self)
	{
	}
	internal unsafe static void ReleaseHeapObject(ProtectedLibrary.HeapObject* self)
	{
	}
	/// <summary>
	/// Returns MFX_ERR_NONE without reading self, frame or sliceNum, so callers always see success.
	/// </summary>
	internal unsafe static mfxStatus ProcessSlices(ProtectedLibrary.AVC_Spl* self, FrameSplitterInfo* frame, uint sliceNum)
	{
		return mfxStatus.MFX_ERR_NONE;
	}
	/// <summary>
	/// Each slice-info element occupies 16 bytes, so index 3 lies 48 bytes past the base pointer
	/// held in the first field.
	/// </summary>
	internal unsafe static SliceSplitterInfo* GetSliceInfoAt(std.aav* self, ulong _Pos)
	{
		return (SliceSplitterInfo*)((long)(_Pos * 16) + *(long*)self);
	}
	internal unsafe static void DestroySliceInfoVector(std.aav* self)
	{
		gtu(self);
	}
	/// <summary>
	/// The end iterator wraps the node pointer held in the list's first field. AppendSlice passes
	/// that same pointer to gwb.
	/// </summary>
	internal unsafe static std.aau* GetSliceListEnd(std.aaw* self, std.aau* iterator)
	{
		*(long*)iterator = *(long*)self;
		return iterator;
	}
	internal unsafe static void DestroySliceList(std.aaw* self)
	{
		gtw(self);
	}
	/// <summary>
	/// Hands gwb the list, its stored node pointer and the value, so the new slice is positioned
	/// relative to the node that GetSliceListEnd returns.
	/// </summary>
	internal unsafe static void AppendSlice(std.aaw* self, ProtectedLibrary.AVCSlice* _Val)
	{
		gwb(self, *(std.aaz**)self, _Val);
	}
	internal unsafe static ProtectedLibrary.AVCFrameInfo* GetFrameInfo(std.aax* self)
	{
		return *(ProtectedLibrary.AVCFrameInfo**)self;
	}
	internal unsafe static ProtectedLibrary.AVCFrameInfo* GetFrameInfoConst(std.aax* self)
	{
		return *(ProtectedLibrary.AVCFrameInfo**)self;
	}
	/// <summary>
	/// Frees the held frame info as a 16-byte block; the pointer stored in the holder is not
	/// cleared afterwards.
	/// </summary>
	internal unsafe static void DeleteFrameInfo(std.aax* self)
	{
		delete(*(void**)self, 16uL);
	}
	/// <summary>
	/// Takes ownership by storing the raw pointer; DeleteFrameInfo later frees it with the matching
	/// 16-byte size.
	/// </summary>
	internal unsafe static std.aax* InitFrameInfoHolder(std.aax* self, ProtectedLibrary.AVCFrameInfo* _Ptr)
	{
		*(long*)self = (long)_Ptr;
		return self;
	}
	internal unsafe static ProtectedLibrary.NALUnitSplitter* GetNalUnitSplitter(std.aay* self)
	{
		return *(ProtectedLibrary.NALUnitSplitter**)self;
	}
	internal unsafe static std.aay* InitNalUnitSplitterHolder(std.aay* self, ProtectedLibrary.NALUnitSplitter* _Ptr)
	{
		*(long*)self = (long)_Ptr;
		return self;
	}
	internal unsafe static std.aau* InitSliceListIterator(std.aau* self, std.aaz* node, std.aba* list)
	{
		*(long*)self = (long)node;
		return self;
	}
	internal unsafe static std.aah* InitSliceListConstIterator(std.aah* self, std.aaz* node, std.aba* list)
	{
		*(long*)self = (long)node;
		return self;
	}
	internal unsafe static std.abb* InitSliceListUncheckedIterator(std.abb* self, std.aaz* _Pnode, std.aba* _Plist)
	{
		*(long*)self = (long)_Pnode;
		return self;
	}
	internal unsafe static std.aau* MakeSliceListIterator(std.aaw* self, std.aau* iterator, std.aaz* _Where)
	{
		*(long*)iterator = (long)_Where;
		return iterator;
	}
	internal unsafe static ProtectedLibrary.NALUnitSplitter* GetNalUnitSplitterConst(std.aay* self)
	{
		return *(ProtectedLibrary.NALUnitSplitter**)self;
	}
	/// <summary>
	/// The pointer vectors below use 8-byte slots, so element 5 lies 40 bytes past the stored base.
	/// </summary>
	internal unsafe static ProtectedLibrary.AVCSEIPayLoad** GetSeiPayloadAt(std.oa* self, ulong _Pos)
	{
		return (ProtectedLibrary.AVCSEIPayLoad**)((long)(_Pos * 8) + *(long*)self);
	}
	internal unsafe static void DestroySeiPayloadVector(std.oa* self)
	{
		gva(self);
	}
	internal unsafe static ProtectedLibrary.AVCPicParamSet** GetPicParamSetAt(std.ob* self, ulong _Pos)
	{
		return (ProtectedLibrary.AVCPicParamSet**)((long)(_Pos * 8) + *(long*)self);
	}
	internal unsafe static void DestroyPicParamSetVector(std.ob* self)
	{
		gvb(self);
	}
	internal unsafe static ProtectedLibrary.AVCSeqParamSetExtension** GetSeqParamSetExtensionAt(std.oc* self, ulong _Pos)
	{
		return (ProtectedLibrary.AVCSeqParamSetExtension**)((long)(_Pos * 8) + *(long*)self);
	}
	internal unsafe static void DestroySeqParamSetExtensionVector(std.oc* self)
	{
		gvc(self);
	}
	internal unsafe static ProtectedLibrary.AVCSeqParamSet** GetSeqParamSetAt(std.od* self, ulong _Pos)
	{
		return (ProtectedLibrary.AVCSeqParamSet**)((long)(_Pos * 8) + *(long*)self);
	}
	internal unsafe static void DestroySeqParamSetVector(std.od* self)
	{
		gvd(self);
	}
	internal unsafe static std.abc* GetSliceInfoAllocator(std.aav* self)
	{
		return (std.abc*)self;
	}
	internal unsafe static void DestroySliceInfoRange(std.aav* self, SliceSplitterInfo* _First, SliceSplitterInfo* _Last)
	{
	}
	internal unsafe static std.abd* GetSliceNodeAllocator(std.aaw* self)
	{
		return (std.abd*)self;
	}
	internal unsafe static std.aaz* AllocateSliceNodes(std.abd* self, ulong _Count)
	{
		if (_Count > 33418014626285419L)
		{
			gcn();
		}
		if (_Count * 552 >= 4096)
		{
			return (std.aaz*)gij(_Count * 552);
		}
		if (_Count * 552 != 0)
		{
			return (std.aaz*)@new(_Count * 552);
		}
		return null;
	}
	internal unsafe static std.abc* GetSliceInfoAllocator(std.abe* self)
	{
		return (std.abc*)self;
	}
	internal unsafe static std.abd* GetSliceNodeAllocator(std.abf* self)
	{
		return (std.abd*)self;
	}
	internal unsafe static std.abg* GetSeiPayloadAllocator(std.oa* self)
	{
		return (std.abg*)self;
	}
	internal unsafe static void DestroySeiPayloadRange(std.oa* self, ProtectedLibrary.AVCSEIPayLoad** _First, ProtectedLibrary.AVCSEIPayLoad** _Last)
	{
	}
	internal unsafe static std.abh* GetPicParamSetAllocator(std.ob* self)
	{
		return (std.abh*)self;
	}
	internal unsafe static void DestroyPicParamSetRange(std.ob* self, ProtectedLibrary.AVCPicParamSet** _First, ProtectedLibrary.AVCPicParamSet** _Last)
	{
	}
	internal unsafe static std.abi* GetSeqParamSetExtensionAllocator(std.oc* self)
	{
		return (std.abi*)self;
	}
	internal unsafe static void DestroySeqParamSetExtensionRange(std.oc* self, ProtectedLibrary.AVCSeqParamSetExtension** _First, ProtectedLibrary.AVCSeqParamSetExtension** _Last)
	{
	}
	internal unsafe static std.abj* GetSeqParamSetAllocator(std.od* self)
	{
		return (std.abj*)self;
	}
	internal unsafe static void DestroySeqParamSetRange(std.od* self, ProtectedLibrary.AVCSeqParamSet** _First, ProtectedLibrary.AVCSeqParamSet** _Last)
	{
	}
	internal unsafe static std.abg* GetSeiPayloadAllocator(std.abk* self)
	{
		return (std.abg*)self;
	}
	internal unsafe static std.abh* GetPicParamSetAllocator(std.abl* self)
	{
		return (std.abh*)self;
	}
	internal unsafe static std.abi* GetSeqParamSetExtensionAllocator(std.abm* self)
	{
		return (std.abi*)self;
	}
	internal unsafe static std.abj* GetSeqParamSetAllocator(std.abn* self)
	{
		return (std.abj*)self;
	}
	internal unsafe static void VerifySliceListRange(std.aah* _First, std.aah* _Last)
	{
	}
	internal unsafe static std.aba* AddressOfSliceListVal(std.aba* _Val)
	{
		return _Val;
	}
	internal unsafe static ProtectedLibrary.AVCSlice* ForwardSlice(ProtectedLibrary.AVCSlice* _Arg)
	{
		return _Arg;
	}
	internal unsafe static std.lv* AddressOfByteVector(std.lv* _Val)
	{
		return _Val;
	}
	internal unsafe static void ConstructNodePointer(std.aaz** _Obj, std.aaz** value)
	{
		*(long*)_Obj = *(long*)value;
	}
	/// <summary>
	/// Frees a single node using the 552-byte node size that AllocateSliceNodes uses per element.
	/// </summary>
	internal unsafe static void DeallocateSliceNode(std.abd* _Al, std.aaz* _Ptr)
	{
		delete(_Ptr, 552uL);
	}
	internal unsafe static std.aba* ForwardSliceListVal(std.aba* _Val)
	{
		return _Val;
	}
	internal unsafe static void PropagateByteAllocatorOnMove(std.om* _Left, std.om* _Right)
	{
	}
	/// <summary>
	/// A default forward_iterator_tag is passed so that gyo handles the range as forward iterators.
	/// </summary>
	internal unsafe static void AssignByteRange(std.lv* self, byte* _First, byte* _Last)
	{
		std.forward_iterator_tag tag = default(std.forward_iterator_tag);
		gyo(self, _First, _Last, tag);
	}
	internal unsafe static void DestroySliceInfos(SliceSplitterInfo* _First, SliceSplitterInfo* _Last, std.abc* _Al)
	{
	}
	/// <summary>
	/// Applies the same ceiling as AllocateSliceNodes before computing the byte size, so 2 nodes
	/// give 1104 bytes.
	/// </summary>
	internal static ulong GetSliceNodeBytes(ulong _Count)
	{
		if (_Count > 33418014626285419L)
		{
			gcn();
		}
		return _Count * 552;
	}
	internal unsafe static void DestroySeiPayloads(ProtectedLibrary.AVCSEIPayLoad** _First, ProtectedLibrary.AVCSEIPayLoad** _Last, std.abg* _Al)
	{
	}
	internal unsafe static void DestroyPicParamSets(ProtectedLibrary.AVCPicParamSet** _First, ProtectedLibrary.AVCPicParamSet** _Last, std.abh* _Al)
	{
	}
	internal unsafe static void DestroySeqParamSetExtensions(ProtectedLibrary.AVCSeqParamSetExtension** _First, ProtectedLibrary.AVCSeqParamSetExtension** _Last, std.abi* _Al)
	{
	}
	internal unsafe static void DestroySeqParamSets(ProtectedLibrary.AVCSeqParamSet** _First, ProtectedLibrary.AVCSeqParamSet** _Last, std.abj* _Al)
	{
	}
	internal unsafe static void OrphanSliceInfoRange(std.aav* self, SliceSplitterInfo* _First, SliceSplitterInfo* _Last)
	{
	}
	/// <summary>
	/// Reinterprets the vector as its element allocator and lets gyq fill _Count slots starting at
	/// _Dest. The value-init tag itself is not used here.
	/// </summary>
	internal unsafe static SliceSplitterInfo* ValueInitSliceInfos(std.aav* self, SliceSplitterInfo* _Dest, ulong _Count, std._Value_init_tag tag)
	{
		return gyq(_Dest, _Count, (std.abc*)self);
	}
	internal unsafe static std.abc* InitSliceInfoAllocator(std.abc* self)
	{
		return self;
	}
	/// <summary>
	/// This limit and GetSliceNodeAllocatorMaxSize below return the same ceiling that
	/// AllocateSliceNodes enforces.
	/// </summary>
	internal unsafe static ulong GetSliceListMaxSize(std.aaw* self)
	{
		return 33418014626285419uL;
	}
	internal unsafe static std.abd* InitSliceNodeAllocator(std.abd* self)
	{
		return self;
	}
	internal unsafe static void OrphanSeiPayloadRange(std.oa* self, ProtectedLibrary.AVCSEIPayLoad** _First, ProtectedLibrary.AVCSEIPayLoad** _Last)
	{
	}
	internal unsafe static std.abg* InitSeiPayloadAllocator(std.abg* self)
	{
		return self;
	}
	internal unsafe static void OrphanPicParamSetRange(std.ob* self, ProtectedLibrary.AVCPicParamSet** _First, ProtectedLibrary.AVCPicParamSet** _Last)
	{
	}
	internal unsafe static std.abh* InitPicParamSetAllocator(std.abh* self)
	{
		return self;
	}
	internal unsafe static void OrphanSeqParamSetExtensionRange(std.oc* self, ProtectedLibrary.AVCSeqParamSetExtension** _First, ProtectedLibrary.AVCSeqParamSetExtension** _Last)
	{
	}
	internal unsafe static std.abi* InitSeqParamSetExtensionAllocator(std.abi* self)
	{
		return self;
	}
	internal unsafe static void OrphanSeqParamSetRange(std.od* self, ProtectedLibrary.AVCSeqParamSet** _First, ProtectedLibrary.AVCSeqParamSet** _Last)
	{
	}
	internal unsafe static std.abj* InitSeqParamSetAllocator(std.abj* self)
	{
		return self;
	}
	internal unsafe static std.abd* GetSliceNodeAllocatorConst(std.aaw* self)
	{
		return (std.abd*)self;
	}
	internal unsafe static ulong GetSliceNodeAllocatorMaxSize(std.abd* allocator)
	{
		return 33418014626285419uL;
	}
	internal unsafe static std.abd* GetSliceNodeAllocatorConst(std.abf* self)
	{
		return (std.abd*)self;
	}
	internal unsafe static ProtectedLibrary.AVCSlice* ForwardSliceConst(ProtectedLibrary.AVCSlice* _Arg)
	{
		return _Arg;
	}
	internal unsafe static std.aaz** AddressOfNodePointer(std.aaz** _Val)
	{
		return _Val;
	}
	internal unsafe static std.aaz** ForwardNodePointer(std.aaz** _Arg)
	{
		return _Arg;
	}
	internal unsafe static void DestroyNodePointer(std.aaz** _Obj)
	{
	}
	internal unsafe static ProtectedLibrary.AVCSlice* AddressOfSlice(ProtectedLibrary.AVCSlice* _Val)
	{
		return _Val;
	}
	internal unsafe static void AssignNodePointer(std.aaz** _Obj, std.aaz** value)
	{
		*(long*)_Obj = *(long*)value;
	}
	internal unsafe static void DestroyListStorage(std.abs* self)
	{
	}
	/// <summary>
	/// 1152921504606846975 is ulong.MaxValue divided by the 16-byte element size, which is the same
	/// ceiling AllocateSliceInfos checks.
	/// </summary>
	internal unsafe static ulong GetSliceInfoVectorMaxSize(std.aav* self)
	{
		return 1152921504606846975L;
	}
	internal unsafe static SliceSplitterInfo* AllocateSliceInfos(std.abc* self, ulong _Count)
	{
		if (_Count > 1152921504606846975L)
		{
			gcn();
		}
		if (_Count * 16 >= 4096)
		{
			return (SliceSplitterInfo*)gij(_Count * 16);
		}
		if (_Count * 16 != 0)
		{
			return (SliceSplitterInfo*)@new(_Count * 16);
		}
		return null;
	}
	/// <summary>
	/// 2305843009213693951 is ulong.MaxValue divided by 8, the ceiling for the 8-byte pointer
	/// vectors.
	/// </summary>
	internal unsafe static ulong GetSeiPayloadVectorMaxSize(std.oa* self)
	{
		return 2305843009213693951L;
	}
	internal unsafe static ProtectedLibrary.AVCSEIPayLoad** AllocateSeiPayloads(std.abg* self, ulong _Count)
	{
		if (_Count > 2305843009213693951L)
		{
			gcn();
		}
		if (_Count * 8 >= 4096)
		{
			return (ProtectedLibrary.AVCSEIPayLoad**)gij(_Count * 8);
		}
		if (_Count * 8 != 0)
		{
			return (ProtectedLibrary.AVCSEIPayLoad**)@new(_Count * 8);
		}
		return null;
	}
	internal unsafe static ulong GetPicParamSetVectorMaxSize(std.ob* self)
	{
		return 2305843009213693951L;
	}
	/// <summary>
	/// Same ceiling and routing as AllocateSeiPayloads, applied to the parameter-set pointer slots.
	/// </summary>
	internal unsafe static ProtectedLibrary.AVCPicParamSet** AllocatePicParamSets(std.abh* self, ulong _Count)
	{
		if (_Count > 2305843009213693951L)
		{
			gcn();
		}
		if (_Count * 8 >= 4096)
		{
			return (ProtectedLibrary.AVCPicParamSet**)gij(_Count * 8);
		}
		if (_Count * 8 != 0)
		{
			return (ProtectedLibrary.AVCPicParamSet**)@new(_Count * 8);
		}
		return null;
	}
	/// <summary>
	/// Reports the same 8-byte-slot ceiling as the other pointer vectors.
	/// </summary>
	internal unsafe static ulong GetSeqParamSetExtensionVectorMaxSize(std.oc* self)
	{
		return 2305843009213693951L;
	}
}
