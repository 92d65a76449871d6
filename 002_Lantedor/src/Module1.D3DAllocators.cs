/*
 * Low-level helpers behind the frame-allocator and D3D9/D3D11 device code in Module1. They cover
 * sized raw allocation for arrays of pointers, list nodes and 16-bit chars, identity forwarders
 * and casts between container, owner and allocator views, zeroing and reading single-pointer COM
 * wrapper slots, 16-bit character traits, a fourcc-to-D3D format table, and registration of
 * exit-time cleanup routines. Nearly every helper works on the first pointer-sized word of the
 * object it is given, read or written as a long. No state is shared between them beyond what
 * callers pass in. A wrapper slot must be zeroed by its InitComPointer overload before any Value,
 * Address or Arrow accessor reads it.
 */
using Lantedor;
using Lantedor.VideoSurveillance.Common;
using System.Drawing.Imaging;
using System.Media;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Permissions;
using ATL;
using std;

internal unsafe partial class Module1
{
	/// <summary>
	/// Frame-format codes accepted by ConvertMfxFourccToD3dFormat; each is a switch label there, so
	/// every value must stay distinct.
	/// </summary>
	private const uint FourccP8 = 41U;
	private const uint FourccP010 = 808530000U;
	private const uint FourccP210 = 808530512U;
	private const uint FourccRg10 = 808535890U;
	private const uint FourccNv12 = 842094158U;
	private const uint FourccYv12 = 842094169U;
	private const uint FourccYuy2 = 844715353U;
	private const uint FourccRgb3 = 859981650U;
	private const uint FourccImc3 = 860048713U;
	private const uint FourccRgb4 = 876758866U;
	private const uint FourccBg16 = 909199170U;
	private const uint FourccRg16 = 909199186U;
	private const uint FourccNv16 = 909203022U;
	private const uint FourccAyuv = 1448433985U;

	internal static ID3D11Texture2D** AllocateTexturePointerArray(std.ok* allocator, ulong count)
	{
		// Any count above ulong.MaxValue / 8 would wrap the byte count below, so such counts go to
		// gcn before the multiply.
		if (count > ulong.MaxValue / 8UL)
		{
			gcn();
		}
		ulong num = count * 8UL;
		void* ptr;
		// Byte counts of 4096 or more use gij and smaller non-zero counts use @new. Release must
		// go through the matching routine for the size used.
		if (num >= 4096UL)
		{
			ptr = gij(num);
		}
		else if (num != 0UL)
		{
			ptr = @new(num);
		}
		else
		{
			ptr = null;
		}
		return (ID3D11Texture2D**)ptr;
	}

	/// <summary>
	/// Identity forwarder: returns its argument unchanged. The other Forward*, Unfancy* and
	/// Copy*Allocator helpers below behave the same way, and the copy forms ignore their second
	/// argument.
	/// </summary>
	internal static std.ok* ForwardTextureAllocator(std.ok* allocator)
	{
		return allocator;
	}

	internal static std.ol* ForwardPointerAllocator(std.ol* allocator)
	{
		return allocator;
	}

	/// <summary>
	/// Builds an iterator by storing the node address in its first word; the list argument is not
	/// read.
	/// </summary>
	internal static std.afj* InitTextureListIterator(std.afj* iterator, std.afc* node, std.afd* list)
	{
		*(std.afc**)iterator = node;
		return iterator;
	}

	/// <summary>
	/// Two iterators are equal exactly when they hold the same node address.
	/// </summary>
	internal static bool TextureIteratorsEqual(std.aeh* left, std.aeh* right)
	{
		return *(long*)left == *(long*)right;
	}

	/// <summary>
	/// The texture resource payload starts 16 bytes after the node address stored in the iterator.
	/// </summary>
	internal static D3D11FrameAllocator.TextureResource* GetTextureResource(std.aeh* iterator)
	{
		return (D3D11FrameAllocator.TextureResource*)(*(long*)iterator + 16L);
	}

	internal static void PushBackTextureNode(std.afa* vector, std.aea* value)
	{
		hpn(vector, value);
	}

	internal static std.aff* ToTextureNodeAllocator(std.afb* owner)
	{
		return (std.aff*)owner;
	}

	/// <summary>
	/// Fixed limit that does not depend on the allocator. It equals ulong.MaxValue divided by 96,
	/// rounded down.
	/// </summary>
	internal static ulong TextureListMaxSize(std.aff* allocator)
	{
		return 192153584101141162UL;
	}

	internal static std.ok* ToTextureAllocator(std.lo* owner)
	{
		return (std.ok*)owner;
	}

	/// <summary>
	/// Equals ulong.MaxValue / 8 rounded down (2^61 - 1), the largest count
	/// AllocateTexturePointerArray accepts without reaching gcn.
	/// </summary>
	internal static ulong TexturePointerMaxSize(std.ok* allocator)
	{
		return 2305843009213693951UL;
	}

	internal static void PushBackPointer(std.lq* vector, void** value)
	{
		hpu(vector, value);
	}

	/// <summary>
	/// Empty destroy helpers like this one and those below leave elements untouched; ranges of raw
	/// pointers and node links need no per-element teardown here.
	/// </summary>
	internal static void DestroyTextureNodeRange(std.afa* vector, std.aea* first, std.aea* last)
	{
	}

	internal static std.aff* ToTextureNodeAllocatorFromOwner(std.afh* owner)
	{
		return (std.aff*)owner;
	}

	internal static std.ok* ToTextureAllocatorFromVector(std.ou* owner)
	{
		return (std.ok*)owner;
	}

	internal static void DestroyPointerRange(std.lq* vector, void** first, void** last)
	{
	}

	internal static void DestroyNodeRange(std.aea* first, std.aea* last)
	{
	}

	internal static D3D11FrameAllocator.TextureResource* ForwardTextureResource(D3D11FrameAllocator.TextureResource* resource)
	{
		return resource;
	}

	internal static std.afc** ForwardNodeLink(std.afc** link)
	{
		return link;
	}

	internal static std.afc** ForwardNodeLinkArgument(std.afc** link)
	{
		return link;
	}

	internal static void DestroyNodeLink(std.afc** link)
	{
	}

	/// <summary>
	/// Copies the link's pointer bits verbatim into the target slot. Nothing is released or
	/// add-referenced.
	/// </summary>
	internal static void ConstructNodeLink(std.afc** target, std.afc** source)
	{
		*(long*)target = *(long*)source;
	}

	/// <summary>
	/// Destruction goes through hqy with a flag of 0; the allocator argument is not used.
	/// </summary>
	internal static void DestroyTextureResource(std.aff* allocator, D3D11FrameAllocator.TextureResource* resource)
	{
		hqy(resource, 0u);
	}

	internal static std.afa* ForwardNodeVector(std.afa* vector)
	{
		return vector;
	}

	internal static void** ForwardPointerSlot(void** slot)
	{
		return slot;
	}

	internal static std.lq* ForwardPointerVector(std.lq* vector)
	{
		return vector;
	}

	internal static ID3D11Texture2D** DereferenceTextureIterator(ID3D11Texture2D*** iterator)
	{
		return *iterator;
	}

	internal static std.aea* ForwardNode(std.aea* node)
	{
		return node;
	}

	internal static std.aea* UnfancyNode(std.aea* node)
	{
		return node;
	}

	internal static void** ForwardPointerSlotArgument(void** slot)
	{
		return slot;
	}

	internal static void** UnfancyPointerSlot(void** slot)
	{
		return slot;
	}

	internal static void ConstructPointerSlot(std.ol* allocator, void** target, void** source)
	{
		*(long*)target = *(long*)source;
	}

	/// <summary>
	/// Delegates to hrz with the vector reinterpreted as its node allocator; this variant discards
	/// the returned end pointer.
	/// </summary>
	internal static void MoveNodes(std.afa* vector, std.aea* first, std.aea* last, std.aea* destination)
	{
		hrz(first, last, destination, (std.afg*)vector);
	}

	/// <summary>
	/// Same move as MoveNodes, but returns hrz's result to the caller.
	/// </summary>
	internal static std.aea* MoveNodesAndReturnEnd(std.afa* vector, std.aea* first, std.aea* last, std.aea* destination)
	{
		return hrz(first, last, destination, (std.afg*)vector);
	}

	internal static ulong NodeVectorMaxSize(std.afa* vector)
	{
		return 2305843009213693951UL;
	}

	/// <summary>
	/// Same sizing rules as AllocateTexturePointerArray. The limit 2305843009213693951 equals
	/// ulong.MaxValue / 8, so count * 8 cannot wrap once past the check.
	/// </summary>
	internal static std.aea* AllocateNodeArray(std.afg* allocator, ulong count)
	{
		if (count > 2305843009213693951UL)
		{
			gcn();
		}
		ulong num = count * 8UL;
		void* ptr;
		if (num >= 4096UL)
		{
			ptr = gij(num);
		}
		else if (num != 0UL)
		{
			ptr = @new(num);
		}
		else
		{
			ptr = null;
		}
		return (std.aea*)ptr;
	}

	internal static ulong PointerVectorMaxSize(std.lq* vector)
	{
		return 2305843009213693951UL;
	}

	/// <summary>
	/// Allocates raw void* slots with the 4096-byte threshold and null-on-zero rule used by the
	/// other array allocators.
	/// </summary>
	internal static void** AllocatePointerArray(std.ol* allocator, ulong count)
	{
		if (count > 2305843009213693951UL)
		{
			gcn();
		}
		ulong num = count * 8UL;
		void* ptr;
		if (num >= 4096UL)
		{
			ptr = gij(num);
		}
		else if (num != 0UL)
		{
			ptr = @new(num);
		}
		else
		{
			ptr = null;
		}
		return (void**)ptr;
	}

	internal static std.afg* ToNodeAllocator(std.afa* vector)
	{
		return (std.afg*)vector;
	}

	/// <summary>
	/// The tag argument only selects this overload; the work is identical to MoveNodes.
	/// </summary>
	internal static void MoveNodesTagged(std.afa* vector, std.aea* first, std.aea* last, std.aea* destination, std.js tag)
	{
		hrz(first, last, destination, (std.afg*)vector);
	}

	internal static ulong NodeAllocatorMaxSize(std.afg* allocator)
	{
		return 2305843009213693951UL;
	}

	internal static std.ol* ToPointerAllocator(std.lq* vector)
	{
		return (std.ol*)vector;
	}

	internal static ulong PointerAllocatorMaxSize(std.ol* allocator)
	{
		return 2305843009213693951UL;
	}

	internal static std.afg* ToNodeAllocatorFromVector(std.afi* owner)
	{
		return (std.afg*)owner;
	}

	internal static std.ol* ToPointerAllocatorFromVector(std.ov* owner)
	{
		return (std.ol*)owner;
	}

	/// <summary>
	/// Copy-constructs the resource at target from source through hjl; the allocator is not
	/// consulted.
	/// </summary>
	internal static void ConstructTextureResource(std.aff* allocator, D3D11FrameAllocator.TextureResource* target, D3D11FrameAllocator.TextureResource* source)
	{
		hjl(target, source);
	}

	internal static std.afc** ForwardNodeLinkValue(std.afc** link)
	{
		return link;
	}

	internal static std.aea* DereferenceNodeIterator(std.aea** iterator)
	{
		return *iterator;
	}

	internal static void** DereferencePointerIterator(void*** iterator)
	{
		return *iterator;
	}

	/// <summary>
	/// Node guards need no cleanup here, unlike the pointer and node guards released below.
	/// </summary>
	internal static void DestroyNodeGuard(std.afr* guard)
	{
	}

	/// <summary>
	/// The guard's first word holds an allocation address; zero means nothing is owned and hml is
	/// skipped.
	/// </summary>
	internal static void ReleasePointerGuard(std.afs* guard)
	{
		ulong num = (ulong)(*(long*)guard);
		if (num != 0UL)
		{
			hml(num);
		}
	}

	/// <summary>
	/// Same pattern as ReleasePointerGuard, but a non-zero address is handed to hmj.
	/// </summary>
	internal static void ReleaseNodeGuard(std.aft* guard)
	{
		ulong num = (ulong)(*(long*)guard);
		if (num != 0UL)
		{
			hmj(num);
		}
	}

	/// <summary>
	/// Allocator copy returns the destination unchanged; these allocators carry no state to copy.
	/// </summary>
	internal static std.ok* CopyTextureAllocator(std.ok* allocator, std.ok* other)
	{
		return allocator;
	}

	internal static std.ol* CopyPointerAllocator(std.ol* allocator, std.ol* other)
	{
		return allocator;
	}

	internal static std.aea* ForwardNodeValue(std.aea* node)
	{
		return node;
	}

	internal static std.aea* ForwardNodeCopy(std.aea* node)
	{
		return node;
	}

	internal static std.ok* ForwardTextureAllocatorValue(std.ok* allocator)
	{
		return allocator;
	}

	internal static std.ol* ForwardPointerAllocatorValue(std.ol* allocator)
	{
		return allocator;
	}

	/// <summary>
	/// Placement form: no memory is obtained, and the caller's address is returned as is. The size
	/// and tag are ignored.
	/// </summary>
	internal static void* @new(ulong size, void* where, ak.__clr_placement_new_t tag)
	{
		return where;
	}

	/// <summary>
	/// count is in 16-bit chars, so the byte length passed to memmove is count * 2. Example: 10
	/// chars move 20 bytes, and overlapping ranges are allowed.
	/// </summary>
	internal static char* wmemmove(char* destination, char* source, ulong count)
	{
		return (char*)memmove(destination, source, count * 2UL);
	}

	/// <summary>
	/// Queues hur to run at process exit through _atexit_m; each call adds one more registration.
	/// </summary>
	internal static void RegisterD3D11DeviceCleanup()
	{
		_atexit_m(&hur);
	}

	/// <summary>
	/// Intentionally empty: the device and value are accepted and ignored.
	/// </summary>
	internal static void NoOpD3D11DeviceDouble(CD3D11Device* device, double value)
	{
	}

	internal static void NoOpD3D11DeviceFlag(CD3D11Device* device, bool value)
	{
	}

	/// <summary>
	/// Arrow-style accessors return the stored interface pointer reinterpreted as the wrapper's
	/// method table type, with no null check.
	/// </summary>
	internal static ATL.aib* MultithreadArrow(ATL.aia* pointer)
	{
		return *(ATL.aib**)pointer;
	}

	internal static ID3D10Multithread* MultithreadValue(ATL.aia* pointer)
	{
		return *(ID3D10Multithread**)pointer;
	}

	/// <summary>
	/// Zeroes the wrapper's single pointer slot so later Value calls see null and no stale pointer
	/// is released. Every InitComPointer overload does the same for its own wrapper type.
	/// </summary>
	internal static ATL.ahs* InitComPointer(ATL.ahs* pointer)
	{
		*(long*)pointer = 0L;
		return pointer;
	}

	internal static ATL.ahr* InitComPointer(ATL.ahr* pointer)
	{
		*(long*)pointer = 0L;
		return pointer;
	}

	internal static ATL.aif* DisplayControlArrow(ATL.aie* pointer)
	{
		return *(ATL.aif**)pointer;
	}

	/// <summary>
	/// Address accessors return the slot itself, so an out-parameter call can write the new
	/// interface pointer straight into the wrapper.
	/// </summary>
	internal static IDXGIDisplayControl** DisplayControlAddress(ATL.aie* pointer)
	{
		return (IDXGIDisplayControl**)pointer;
	}

	internal static ATL.ahq* InitComPointer(ATL.ahq* pointer)
	{
		*(long*)pointer = 0L;
		return pointer;
	}

	/// <summary>
	/// A texture wrapper counts as empty only when its whole pointer slot is zero.
	/// </summary>
	internal static bool TextureIsNull(ATL.aig* pointer)
	{
		return *(long*)pointer == 0L;
	}

	internal static ID3D11Texture2D* TextureValue(ATL.aig* pointer)
	{
		return *(ID3D11Texture2D**)pointer;
	}

	internal static ATL.ahp* InitComPointer(ATL.ahp* pointer)
	{
		*(long*)pointer = 0L;
		return pointer;
	}

	internal static ID3D11VideoProcessorOutputView* OutputViewValue(ATL.aih* pointer)
	{
		return *(ID3D11VideoProcessorOutputView**)pointer;
	}

	internal static ATL.aho* InitComPointer(ATL.aho* pointer)
	{
		*(long*)pointer = 0L;
		return pointer;
	}

	internal static ID3D11VideoProcessorInputView* InputViewValue(ATL.aii* pointer)
	{
		return *(ID3D11VideoProcessorInputView**)pointer;
	}

	internal static ATL.ahn* InitComPointer(ATL.ahn* pointer)
	{
		*(long*)pointer = 0L;
		return pointer;
	}

	/// <summary>
	/// Hands out the slot's address for an out-parameter; a pointer already stored there is
	/// overwritten, not released.
	/// </summary>
	internal static ID3D11VideoProcessor** VideoProcessorAddress(ATL.aij* pointer)
	{
		return (ID3D11VideoProcessor**)pointer;
	}

	internal static ID3D11VideoProcessor* VideoProcessorValue(ATL.aij* pointer)
	{
		return *(ID3D11VideoProcessor**)pointer;
	}

	internal static ATL.ahm* InitComPointer(ATL.ahm* pointer)
	{
		*(long*)pointer = 0L;
		return pointer;
	}

	internal static ATL.ail* SwapChainArrow(ATL.aik* pointer)
	{
		return *(ATL.ail**)pointer;
	}

	internal static IDXGISwapChain1** SwapChainAddress(ATL.aik* pointer)
	{
		return (IDXGISwapChain1**)pointer;
	}

	internal static ATL.ahl* InitComPointer(ATL.ahl* pointer)
	{
		*(long*)pointer = 0L;
		return pointer;
	}

	internal static ATL.ain* FactoryArrow(ATL.aim* pointer)
	{
		return *(ATL.ain**)pointer;
	}

	internal static IDXGIFactory2** FactoryAddress(ATL.aim* pointer)
	{
		return (IDXGIFactory2**)pointer;
	}

	internal static ATL.ahk* InitComPointer(ATL.ahk* pointer)
	{
		*(long*)pointer = 0L;
		return pointer;
	}

	internal static IDXGIAdapter** AdapterAddress(ATL.aio* pointer)
	{
		return (IDXGIAdapter**)pointer;
	}

	internal static IDXGIAdapter* AdapterValue(ATL.aio* pointer)
	{
		return *(IDXGIAdapter**)pointer;
	}

	internal static ATL.ahj* InitComPointer(ATL.ahj* pointer)
	{
		*(long*)pointer = 0L;
		return pointer;
	}

	internal static ATL.ahi* InitComPointer(ATL.ahi* pointer)
	{
		*(long*)pointer = 0L;
		return pointer;
	}

	internal static ID3D11VideoProcessorEnumerator** ProcessorEnumeratorAddress(ATL.aiq* pointer)
	{
		return (ID3D11VideoProcessorEnumerator**)pointer;
	}

	internal static ID3D11VideoProcessorEnumerator* ProcessorEnumeratorValue(ATL.aiq* pointer)
	{
		return *(ID3D11VideoProcessorEnumerator**)pointer;
	}

	internal static ATL.ahh* InitComPointer(ATL.ahh* pointer)
	{
		*(long*)pointer = 0L;
		return pointer;
	}

	internal static ATL.ais* VideoContextArrow(ATL.air* pointer)
	{
		return *(ATL.ais**)pointer;
	}

	internal static ID3D11VideoContext* VideoContextValue(ATL.air* pointer)
	{
		return *(ID3D11VideoContext**)pointer;
	}

	internal static ATL.ahg* InitComPointer(ATL.ahg* pointer)
	{
		*(long*)pointer = 0L;
		return pointer;
	}

	internal static ATL.aiu* VideoDeviceArrow(ATL.ait* pointer)
	{
		return *(ATL.aiu**)pointer;
	}

	internal static ATL.ahf* InitComPointer(ATL.ahf* pointer)
	{
		*(long*)pointer = 0L;
		return pointer;
	}

	internal static ATL.aiw* DeviceContextArrow(ATL.aiv* pointer)
	{
		return *(ATL.aiw**)pointer;
	}

	internal static ID3D11DeviceContext** DeviceContextAddress(ATL.aiv* pointer)
	{
		return (ID3D11DeviceContext**)pointer;
	}

	internal static ID3D11DeviceContext* DeviceContextValue(ATL.aiv* pointer)
	{
		return *(ID3D11DeviceContext**)pointer;
	}

	internal static ATL.ahe* InitComPointer(ATL.ahe* pointer)
	{
		*(long*)pointer = 0L;
		return pointer;
	}

	internal static ATL.aiy* DeviceArrow(ATL.aix* pointer)
	{
		return *(ATL.aiy**)pointer;
	}

	internal static ID3D11Device** DeviceAddress(ATL.aix* pointer)
	{
		return (ID3D11Device**)pointer;
	}

	internal static ID3D11Device* DeviceValue(ATL.aix* pointer)
	{
		return *(ID3D11Device**)pointer;
	}

	internal static void DestroyStringData(std.nt* data)
	{
	}

	internal static void DestroyStringValue(std.nx* value)
	{
	}

	internal static char* ForwardChars(char* value)
	{
		return value;
	}

	internal static ATL.ahz* InitComPointer(ATL.ahz* pointer)
	{
		*(long*)pointer = 0L;
		return pointer;
	}

	internal static ATL.aid* InitComPointer(ATL.aid* pointer)
	{
		*(long*)pointer = 0L;
		return pointer;
	}

	internal static ATL.aie* InitComPointer(ATL.aie* pointer)
	{
		*(long*)pointer = 0L;
		return pointer;
	}

	internal static ATL.aig* InitComPointer(ATL.aig* pointer)
	{
		*(long*)pointer = 0L;
		return pointer;
	}

	internal static ATL.aih* InitComPointer(ATL.aih* pointer)
	{
		*(long*)pointer = 0L;
		return pointer;
	}

	internal static ATL.aii* InitComPointer(ATL.aii* pointer)
	{
		*(long*)pointer = 0L;
		return pointer;
	}

	internal static ATL.aij* InitComPointer(ATL.aij* pointer)
	{
		*(long*)pointer = 0L;
		return pointer;
	}

	internal static ATL.aik* InitComPointer(ATL.aik* pointer)
	{
		*(long*)pointer = 0L;
		return pointer;
	}

	internal static ATL.aim* InitComPointer(ATL.aim* pointer)
	{
		*(long*)pointer = 0L;
		return pointer;
	}

	internal static ATL.ahw* InitComPointer(ATL.ahw* pointer)
	{
		*(long*)pointer = 0L;
		return pointer;
	}

	internal static ATL.ahv* InitComPointer(ATL.ahv* pointer)
	{
		*(long*)pointer = 0L;
		return pointer;
	}

	internal static IDXGIDevice1* DxgiDeviceValue(ATL.aip* pointer)
	{
		return *(IDXGIDevice1**)pointer;
	}

	internal static ATL.aiq* InitComPointer(ATL.aiq* pointer)
	{
		*(long*)pointer = 0L;
		return pointer;
	}

	internal static ATL.ahu* InitComPointer(ATL.ahu* pointer)
	{
		*(long*)pointer = 0L;
		return pointer;
	}

	internal static ATL.aht* InitComPointer(ATL.aht* pointer)
	{
		*(long*)pointer = 0L;
		return pointer;
	}

	internal static ID3D11VideoDevice* VideoDeviceValue(ATL.ait* pointer)
	{
		return *(ID3D11VideoDevice**)pointer;
	}

	internal static ATL.aiv* InitComPointer(ATL.aiv* pointer)
	{
		*(long*)pointer = 0L;
		return pointer;
	}

	internal static ATL.aix* InitComPointer(ATL.aix* pointer)
	{
		*(long*)pointer = 0L;
		return pointer;
	}

	internal static std.of* ToCharAllocator(std.ld* owner)
	{
		return (std.of*)owner;
	}

	internal static void DestroyStringBuffer(std.nx._Bxty* buffer)
	{
	}

	internal static char* AllocateChars(std.of* allocator, ulong count)
	{
		// The limit is long.MaxValue, the largest count for which count * 2 still fits in a ulong.
		if (count > 9223372036854775807UL)
		{
			gcn();
		}
		ulong num = count * 2UL;
		void* ptr;
		if (num >= 4096UL)
		{
			ptr = gij(num);
		}
		else if (num != 0UL)
		{
			ptr = @new(num);
		}
		else
		{
			ptr = null;
		}
		return (char*)ptr;
	}

	/// <summary>
	/// 65535 is the end-of-stream marker for these 16-bit traits.
	/// </summary>
	internal static ushort CharTraitsEof()
	{
		return ushort.MaxValue;
	}

	/// <summary>
	/// Maps the end-of-stream marker 65535 to 0 and returns every other value unchanged, so the
	/// result never equals CharTraitsEof.
	/// </summary>
	internal static ushort CharTraitsNotEof(ushort* meta)
	{
		ushort num = *meta;
		ushort result;
		if (num != 65535)
		{
			result = num;
		}
		else
		{
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// Compares the raw 16-bit values; 65535 compares equal only to itself.
	/// </summary>
	internal static bool CharTraitsEqualMeta(ushort* left, ushort* right)
	{
		return *left == *right;
	}

	internal static ushort CharTraitsToMeta(char* value)
	{
		return *(ushort*)value;
	}

	internal static char CharTraitsToChar(ushort* meta)
	{
		return (char)(*meta);
	}

	internal static bool CharTraitsEqual(char* left, char* right)
	{
		return *(ushort*)left == *(ushort*)right;
	}

	internal static ATL.aia* InitComPointer(ATL.aia* pointer)
	{
		*(long*)pointer = 0L;
		return pointer;
	}

	/// <summary>
	/// Builds a new flag set bit by bit from the caller's mode. Example: mode 0 gives 4 | 2 = 6,
	/// mode 3 gives 0, and mode 13 (1|4|8) gives 2 | 8 | 16 = 26.
	/// </summary>
	internal static int TranslateOpenMode(int mode)
	{
		int num = 0;
		int value;
		// Bit 1 chooses the starting value: 0 when it is set, 4 when it is clear.
		if ((mode & 1) != 0)
		{
			value = num;
		}
		else
		{
			value = 4;
		}
		num = value;
		// Output bit 2 is added when input bit 2 is absent, the inverse of the other mappings.
		// Input 8 maps to 8 and input 4 maps to 16.
		if ((mode & 2) == 0)
		{
			num |= 2;
		}
		if ((mode & 8) != 0)
		{
			num |= 8;
		}
		if ((mode & 4) != 0)
		{
			num |= 16;
		}
		return num;
	}

	internal static ATL.aio* InitComPointer(ATL.aio* pointer)
	{
		*(long*)pointer = 0L;
		return pointer;
	}

	internal static ATL.aip* InitComPointer(ATL.aip* pointer)
	{
		*(long*)pointer = 0L;
		return pointer;
	}

	internal static ATL.air* InitComPointer(ATL.air* pointer)
	{
		*(long*)pointer = 0L;
		return pointer;
	}

	internal static ATL.ait* InitComPointer(ATL.ait* pointer)
	{
		*(long*)pointer = 0L;
		return pointer;
	}

	internal static std.of* ToCharAllocatorFromString(std.nt* data)
	{
		return (std.of*)data;
	}

	internal static std.of* ForwardCharAllocator(std.of* allocator)
	{
		return allocator;
	}

	internal static void AssignChar(char* left, char* right)
	{
		*(ushort*)left = *(ushort*)right;
	}

	/// <summary>
	/// Same byte calculation as wmemmove: count chars become count * 2 bytes.
	/// </summary>
	internal static char* MoveChars(char* destination, char* source, ulong count)
	{
		return (char*)memmove((void*)destination, (void*)source, count * 2UL);
	}

	/// <summary>
	/// Compares the pointed-to addresses and returns the slot holding the larger one; on a tie the
	/// left slot is returned.
	/// </summary>
	internal static char** MaxCharPointer(char** left, char** right)
	{
		return (*left >= *right) ? left : right;
	}

	internal static char* UnfancyChars(char* value)
	{
		return value;
	}

	internal static std.aic* ForwardStringHelper(std.aic* value)
	{
		return value;
	}

	internal static std.of* ForwardCharAllocatorArgument(std.of* allocator)
	{
		return allocator;
	}

	internal static char* ForwardCharsValue(char* value)
	{
		return value;
	}

	internal static void DestroyCharPointer(char** pointer)
	{
	}

	/// <summary>
	/// Converts a char count to bytes with the same long.MaxValue guard as AllocateChars. Example:
	/// 5 chars give 10 bytes.
	/// </summary>
	internal static ulong CharByteCount(ulong count)
	{
		if (count > 9223372036854775807UL)
		{
			gcn();
		}
		return count * 2UL;
	}

	internal static std.nx* ForwardStringValue(std.nx* value)
	{
		return value;
	}

	internal static std.nx* ForwardStringArgument(std.nx* value)
	{
		return value;
	}

	/// <summary>
	/// Takes ownership out of the holder: the stored facet is returned and the holder is cleared,
	/// so its own cleanup finds nothing to release.
	/// </summary>
	internal static std._Facet_base* ReleaseFacet(std.rb* holder)
	{
		std._Facet_base* result = *(std._Facet_base**)holder;
		*(long*)holder = 0L;
		return result;
	}

	/// <summary>
	/// One below CharAllocatorMaxSize, so a length at this limit still leaves room for one extra
	/// char, as for a terminator.
	/// </summary>
	internal static ulong StringMaxSize(std.ld* owner)
	{
		return 9223372036854775806UL;
	}

	internal static std.rh* ToFacetHolder(std.rg* pair)
	{
		return (std.rh*)pair;
	}

	internal static std.of* ToCharAllocatorFromOwner(std.ld* owner)
	{
		return (std.of*)owner;
	}

	internal static std.nx._Bxty* ForwardStringBuffer(std.nx._Bxty* buffer)
	{
		return buffer;
	}

	/// <summary>
	/// Equals long.MaxValue, matching the guard in AllocateChars and CharByteCount.
	/// </summary>
	internal static ulong CharAllocatorMaxSize(std.of* allocator)
	{
		return 9223372036854775807UL;
	}

	internal static std.of* ToCharAllocatorFromData(std.nt* data)
	{
		return (std.of*)data;
	}

	/// <summary>
	/// Stores the facet pointer into the holder's first word, replacing any earlier value without
	/// releasing it.
	/// </summary>
	internal static std.rb* InitFacetHolder(std.rb* holder, std._Facet_base* facet)
	{
		*(std._Facet_base**)holder = facet;
		return holder;
	}

	internal static std.of* ForwardCharAllocatorValue(std.of* allocator)
	{
		return allocator;
	}

	internal static void ConstructCharPointer(char** target, char** source)
	{
		*(long*)target = *(long*)source;
	}

	internal static std.of* ForwardCharAllocatorCopy(std.of* allocator)
	{
		return allocator;
	}

	/// <summary>
	/// Swaps in newValue and hands back the old pointer; releasing the returned facet is up to the
	/// caller.
	/// </summary>
	internal static std._Facet_base* ExchangeFacet(std._Facet_base** value, std._Facet_base** newValue)
	{
		std._Facet_base* result = *value;
		*(long*)value = *(long*)newValue;
		return result;
	}

	/// <summary>
	/// The tag only selects the overload; the pair's first word takes the facet pointer.
	/// </summary>
	internal static std.rg* InitFacetPair(std.rg* pair, std._Zero_then_variadic_args_t tag, std._Facet_base** facet)
	{
		*(long*)pair = *(long*)facet;
		return pair;
	}

	internal static char** ForwardCharPointer(char** value)
	{
		return value;
	}

	internal static char** ForwardCharPointerArgument(char** value)
	{
		return value;
	}

	internal static std._Facet_base** ForwardFacetPointer(std._Facet_base** value)
	{
		return value;
	}

	internal static void* @new(ulong size, void* where, j.__clr_placement_new_t tag)
	{
		return where;
	}

	internal static void RegisterD3DAllocatorCleanup()
	{
		_atexit_m(&ieh);
	}

	/// <summary>
	/// Codes that D3D also names as fourcc formats are returned as the same number cast to
	/// _D3DFORMAT. RGB-style codes map to named D3D formats. Example: FourccNv12 comes back
	/// numerically unchanged, while FourccRgb4 becomes D3DFMT_A8R8G8B8.
	/// </summary>
	internal static _D3DFORMAT ConvertMfxFourccToD3dFormat(uint fourcc)
	{
		switch (fourcc)
		{
			case FourccRg10:
				return _D3DFORMAT.D3DFMT_A2R10G10B10;
			case FourccP8:
				return _D3DFORMAT.D3DFMT_P8;
			case FourccP010:
				return (_D3DFORMAT)FourccP010;
			case FourccP210:
				return (_D3DFORMAT)FourccP210;
			case FourccNv12:
				return (_D3DFORMAT)FourccNv12;
			case FourccYv12:
				return (_D3DFORMAT)FourccYv12;
			case FourccYuy2:
				return (_D3DFORMAT)FourccYuy2;
			case FourccRgb3:
				return _D3DFORMAT.D3DFMT_R8G8B8;
			// Both 16-bit RGB orders share one D3D format, so the reverse mapping cannot tell them
			// apart.
			case FourccRg16:
			case FourccBg16:
				return _D3DFORMAT.D3DFMT_A16B16G16R16;
			case FourccImc3:
				return (_D3DFORMAT)FourccImc3;
			case FourccRgb4:
				return _D3DFORMAT.D3DFMT_A8R8G8B8;
			case FourccNv16:
				return (_D3DFORMAT)FourccNv16;
			case FourccAyuv:
				return (_D3DFORMAT)FourccAyuv;
			// Any code not listed, including 0, yields D3DFMT_UNKNOWN instead of an error status.
			default:
				return _D3DFORMAT.D3DFMT_UNKNOWN;
		}
	}

	/// <summary>
	/// The memory id itself holds the handle: its first pointer-sized word is copied into *handle.
	/// If either pointer is null, nothing is written and MFX_ERR_NULL_PTR is returned. The
	/// allocator argument is not read.
	/// </summary>
	internal static mfxStatus GetD3DFrameHandle(D3DFrameAllocator* allocator, void* mid, void** handle)
	{
		if (mid != null && handle != null)
		{
			*(long*)handle = *(long*)mid;
			return mfxStatus.MFX_ERR_NONE;
		}
		return mfxStatus.MFX_ERR_NULL_PTR;
	}

	internal static IDirect3DSurface9** SurfaceArrayValue(BaseFrameAllocator.ali* array)
	{
		return *(IDirect3DSurface9***)array;
	}

	/// <summary>
	/// A non-zero stored array is passed to jka, and the slot is then zeroed so a second release
	/// does nothing.
	/// </summary>
	internal static void ReleaseSurfaceArray(BaseFrameAllocator.ali* array)
	{
		ulong num = (ulong)(*(long*)array);
		if (num != 0UL)
		{
			jka((void*)num);
		}
		*(long*)array = 0L;
	}

	/// <summary>
	/// Takes ownership of the surfaces array by storing it in the wrapper's first word; an existing
	/// value is overwritten, not freed.
	/// </summary>
	internal static BaseFrameAllocator.ali* InitSurfaceArray(BaseFrameAllocator.ali* array, IDirect3DSurface9** surfaces)
	{
		*(IDirect3DSurface9***)array = surfaces;
		return array;
	}

	internal static IDirectXVideoProcessorService** ProcessorServiceAddress(ATL.alj* pointer)
	{
		return (IDirectXVideoProcessorService**)pointer;
	}

	internal static IDirectXVideoProcessorService* ProcessorServiceValue(ATL.alj* pointer)
	{
		return *(IDirectXVideoProcessorService**)pointer;
	}

	internal static IDirectXVideoDecoderService** DecoderServiceAddress(ATL.alk* pointer)
	{
		return (IDirectXVideoDecoderService**)pointer;
	}

	internal static IDirectXVideoDecoderService* DecoderServiceValue(ATL.alk* pointer)
	{
		return *(IDirectXVideoDecoderService**)pointer;
	}

	internal static ATL.alm* DeviceManagerArrow(ATL.all* pointer)
	{
		return *(ATL.alm**)pointer;
	}

	internal static IDirect3DDeviceManager9* DeviceManagerValue(ATL.all* pointer)
	{
		return *(IDirect3DDeviceManager9**)pointer;
	}

	/// <summary>
	/// The vector's first word is its element base. Adding position advances by whole 8-byte
	/// entries, so position 3 lands 24 bytes past the base, with no bounds check.
	/// </summary>
	internal static mfxHDLPair*** HandlePairAt(std.aln* vector, ulong position)
	{
		return *(mfxHDLPair****)vector + position;
	}

	internal static void PushBackHandlePair(std.aln* vector, mfxHDLPair*** value)
	{
		ifr(vector, value);
	}

	internal static void TidyHandlePairs(std.aln* vector)
	{
		igc(vector);
	}

	/// <summary>
	/// Releases the current array through jka when it is non-zero, then stores the new one.
	/// </summary>
	internal static void ResetSurfaceArray(BaseFrameAllocator.ali* array, IDirect3DSurface9** surfaces)
	{
		ulong num = (ulong)(*(long*)array);
		if (num != 0UL)
		{
			jka((void*)num);
		}
		*(IDirect3DSurface9***)array = surfaces;
	}

	/// <summary>
	/// Exchanges the raw interface pointers in the two wrappers; no reference counts change.
	/// </summary>
	internal static void SwapDeviceManager(ATL.all* pointer, ATL.all* other)
	{
		IDirect3DDeviceManager9* value = *(IDirect3DDeviceManager9**)pointer;
		*(long*)pointer = *(long*)other;
		*(IDirect3DDeviceManager9**)other = value;
	}

	internal static std.alo* ToHandlePairAllocator(std.aln* vector)
	{
		return (std.alo*)vector;
	}

	internal static void DestroyHandlePairRange(std.aln* vector, mfxHDLPair*** first, mfxHDLPair*** last)
	{
	}

	internal static std.alo* ToHandlePairAllocatorFromOwner(std.alp* owner)
	{
		return (std.alo*)owner;
	}

	internal static void DestroyHandlePairElements(std.aln* vector, mfxHDLPair*** first, mfxHDLPair*** last)
	{
	}

	internal static mfxHDLPair*** ForwardHandlePair(mfxHDLPair*** value)
	{
		return value;
	}

	internal static mfxHDLPair*** UnfancyHandlePair(mfxHDLPair*** value)
	{
		return value;
	}

	internal static void ConstructHandlePair(std.alo* allocator, mfxHDLPair*** target, mfxHDLPair*** source)
	{
		*(long*)target = *(long*)source;
	}

	/// <summary>
	/// Handle-pair entries are plain pointers, so destroying a range leaves memory untouched.
	/// </summary>
	internal static void DestroyHandlePairs(mfxHDLPair*** first, mfxHDLPair*** last, std.alo* allocator)
	{
	}

	internal static ulong HandlePairVectorMaxSize(std.aln* vector)
	{
		return 2305843009213693951UL;
	}

	/// <summary>
	/// Same rules as the other 8-byte array allocators: counts above ulong.MaxValue / 8 reach gcn,
	/// 4096 bytes or more use gij, and zero yields null.
	/// </summary>
	internal static mfxHDLPair*** AllocateHandlePairArray(std.alo* allocator, ulong count)
	{
		if (count > ulong.MaxValue / 8UL)
		{
			gcn();
		}
		ulong num = count * 8UL;
		void* ptr;
		if (num >= 4096UL)
		{
			ptr = gij(num);
		}
		else if (num != 0UL)
		{
			ptr = @new(num);
		}
		else
		{
			ptr = null;
		}
		return (mfxHDLPair***)ptr;
	}

	internal static std.alo* ForwardHandlePairAllocator(std.alo* allocator)
	{
		return allocator;
	}

	internal static std.alo* GetHandlePairAllocator(std.aln* vector)
	{
		return (std.alo*)vector;
	}

	/// <summary>
	/// Computed from the entry pointer size rather than written as a literal; with 8-byte pointers
	/// it equals HandlePairVectorMaxSize.
	/// </summary>
	internal static ulong HandlePairAllocatorMaxSize(std.alo* allocator)
	{
		return ulong.MaxValue / (ulong)sizeof(mfxHDLPair***);
	}

	internal static std.alo* GetHandlePairAllocatorFromOwner(std.alp* owner)
	{
		return (std.alo*)owner;
	}

	internal static mfxHDLPair*** DereferenceHandlePairIterator(mfxHDLPair**** iterator)
	{
		return *iterator;
	}

	internal static void* @new(ulong size, void* where, aq.__clr_placement_new_t tag)
	{
		return where;
	}

	internal static void NoOpD3D9DeviceDouble(CD3D9Device* device, double value)
	{
	}

	internal static void NoOpD3D9DeviceFlag(CD3D9Device* device, bool value)
	{
	}

	/// <summary>
	/// Queues iip for process exit, in the same way the other Register*Cleanup helpers queue their
	/// routines.
	/// </summary>
	internal static void RegisterD3D9DeviceCleanup()
	{
		_atexit_m(&iip);
	}

	internal static ATL.ane* InitComPointer(ATL.ane* pointer)
	{
		*(long*)pointer = 0L;
		return pointer;
	}

	internal static IDirect3DSurface9** SurfaceAddress(ATL.anf* pointer)
	{
		return (IDirect3DSurface9**)pointer;
	}

	internal static IDirect3DSurface9* SurfaceValue(ATL.anf* pointer)
	{
		return *(IDirect3DSurface9**)pointer;
	}

	internal static ATL.anf* InitComPointer(ATL.anf* pointer)
	{
		*(long*)pointer = 0L;
		return pointer;
	}

	/// <summary>
	/// Reinterprets the typed interface slot as void** for calls that take an untyped
	/// out-parameter.
	/// </summary>
	internal static void** OverlayExtensionAsVoid(IDirect3D9ExOverlayExtension** pointer)
	{
		return (void**)pointer;
	}

	internal static void* @new(ulong size, void* where, an.__clr_placement_new_t tag)
	{
		return where;
	}

	/// <summary>
	/// Queues ikv to run at process exit through _atexit_m.
	/// </summary>
	internal static void RegisterAllocatorCleanup()
	{
		_atexit_m(&ikv);
	}

	/// <summary>
	/// Passes the same map address to iml as both its allocator view and its data view.
	/// </summary>
	internal static void TidyAllocatorMap(std.aot* map)
	{
		iml((std.aph*)map, (std.apj*)map);
	}

	internal static std.aoz* InitIterator(std.aoz* iterator)
	{
		*(long*)iterator = 0L;
		return iterator;
	}

	internal static std.apa* InitIterator(std.apa* iterator)
	{
		*(long*)iterator = 0L;
		return iterator;
	}

	/// <summary>
	/// The allocator entry lies 32 bytes past the node address held in the iterator;
	/// AllocatorEntryArrow computes the same address.
	/// </summary>
	internal static std.apb* AllocatorEntryValue(std.aoz* iterator)
	{
		return (std.apb*)(*(long*)iterator + 32L);
	}

	internal static bool MapIteratorsEqual(std.apa* left, std.apa* right)
	{
		return *(long*)left == *(long*)right;
	}

	internal static std.apc* InitIterator(std.apc* iterator)
	{
		*(long*)iterator = 0L;
		return iterator;
	}

	/// <summary>
	/// Reads the owned allocator pointer without transferring ownership.
	/// </summary>
	internal static SysMemFrameAllocator* SysMemAllocatorValue(std.apd* pointer)
	{
		return *(SysMemFrameAllocator**)pointer;
	}

	internal static std.apd* InitSysMemAllocatorPointer(std.apd* pointer, SysMemFrameAllocator* allocator)
	{
		*(SysMemFrameAllocator**)pointer = allocator;
		return pointer;
	}

	internal static BaseFrameAllocator* BaseAllocatorValue(std.ape* pointer)
	{
		return *(BaseFrameAllocator**)pointer;
	}

	internal static std.ape* InitBaseAllocatorPointer(std.ape* pointer, BaseFrameAllocator* allocator)
	{
		*(BaseFrameAllocator**)pointer = allocator;
		return pointer;
	}

	/// <summary>
	/// The lookup is done by imk; its returned node becomes the iterator. When no entry matches,
	/// callers compare the result against MapEnd.
	/// </summary>
	internal static std.aoz* FindAllocator(std.apf* map, std.aoz* result, void** key)
	{
		*(void**)result = imk(map, key);
		return result;
	}

	/// <summary>
	/// The end iterator is the map's first word, its head node, so a failed lookup can be detected
	/// by comparing node addresses.
	/// </summary>
	internal static std.aoz* MapEnd(std.apf* map, std.aoz* result)
	{
		*(long*)result = *(long*)map;
		return result;
	}

	internal static void TidyAllocatorList(std.apf* map)
	{
		iml((std.aph*)map, (std.apj*)map);
	}

	/// <summary>
	/// As with the texture list iterators, only the node address is stored and the list argument is
	/// ignored.
	/// </summary>
	internal static std.aoz* InitIterator(std.aoz* iterator, std.apg* node, std.aph* list)
	{
		*(std.apg**)iterator = node;
		return iterator;
	}

	internal static std.apa* InitIterator(std.apa* iterator, std.apg* node, std.aph* list)
	{
		*(std.apg**)iterator = node;
		return iterator;
	}

	internal static std.apb* ForwardAllocatorEntry(std.apb* entry)
	{
		return entry;
	}

	/// <summary>
	/// Arrow and value access to a map entry resolve to the same node offset of 32 bytes.
	/// </summary>
	internal static std.apb* AllocatorEntryArrow(std.aoz* iterator)
	{
		return (std.apb*)(*(long*)iterator + 32L);
	}

	internal static std.apc* InitIterator(std.apc* iterator, std.apg* node, std.aph* list)
	{
		*(std.apg**)iterator = node;
		return iterator;
	}

	internal static std.aph* GetMapAllocator(std.apf* map)
	{
		return (std.aph*)map;
	}

	/// <summary>
	/// The map, its allocator view and its data view all begin at the same address, so each
	/// conversion is a plain cast.
	/// </summary>
	internal static std.apj* GetMapData(std.apf* map)
	{
		return (std.apj*)map;
	}
}
