/*
 * Low-level pointer helpers for containers whose state lives in unmanaged memory: sized allocation
 * and release routines, pointer exchanges, iterator setters that store a node pointer in their
 * first 8 bytes, equality tests on those stored pointers, and many passthrough or reinterpret-cast
 * accessors. Each allocation helper first checks the element count against the largest count whose
 * byte size still fits in 64 bits. It then takes memory from gij for blocks of 4096 bytes or more
 * and from @new for smaller nonzero ones. Plain utilities sit alongside: a tick-based timer
 * sharing a cached frequency in fba, a trace level in fbu, frame-rate and GCD arithmetic,
 * hex-digit parsing and codec support tables.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using S = global::std;
using C = global::c;
internal partial class Module1
{
    /// <summary>
    /// Reads the pointer stored in the first 8 bytes of a and returns the address 32 bytes past it.
    /// Nothing is checked, so a must already hold a valid pointer.
    /// </summary>
    internal static unsafe S.apb* imf(S.apa* a)
    {
        return (S.apb*)(((ulong)(*(void**)a)) + 32UL);
    }

    internal static unsafe S.apj* img(S.apl* a)
    {
        return (S.apj*)a;
    }
    /// <summary>
    /// Overwrites the first pointer-sized field of a with the result of imp on the same memory
    /// viewed as S.apj.
    /// </summary>
    internal static unsafe void imh(S.apf* a)
    {
        *(void**)a = imp((S.apj*)a);
    }

    /// <summary>
    /// Passthrough accessors like this one return their argument unchanged. The ones that take one
    /// type and return another only reinterpret the same address.
    /// </summary>
    internal static unsafe S.apb* imm(S.apb* _Val) => _Val;
    internal static unsafe S.aph* imn(S.aph* _Val) => _Val;
    internal static unsafe S.aph* lmu(S.apf* a) => (S.aph*)a;

    /// <summary>
    /// Allocates room for _Count elements of 48 bytes each. The limit 384307168202282325 is the
    /// largest count for which _Count * 48 (18446744073709551600) still fits in a ulong, so gcn is
    /// called before the multiply could wrap. A count of 0 gives 0 bytes, skips both allocators and
    /// returns null.
    /// </summary>
    internal static unsafe S.apg* imq(S.apj* a, ulong _Count)
    {
        if (_Count > 384307168202282325UL)
        {
            gcn();
        }
        ulong byteSize = _Count * 48UL;
        void* ptr = null;
        // Requests of 4096 bytes or more go to gij and smaller nonzero ones go to @new. For
        // example, 100 elements make 4800 bytes and use gij, while 10 elements make 480 bytes and
        // use @new.
        if (byteSize >= 4096UL)
        {
            ptr = gij(byteSize);
        }
        else if (byteSize != 0)
        {
            ptr = @new(byteSize);
        }
        return (S.apg*)ptr;
    }

    internal static unsafe void** ims(void** _Arg) => _Arg;
    internal static unsafe bool* imt(bool* _Arg) => _Arg;
    internal static unsafe S.apm* imu(S.apm* _Arg) => _Arg;

    /// <summary>
    /// Releases through delete with 48, the same per-element size that imq uses. The allocator
    /// argument _Al is not used.
    /// </summary>
    internal static unsafe void imz(S.apj* _Al, S.apg* _Ptr)
    {
        delete(_Ptr, 48UL);
    }

    internal static unsafe S.apk* ina(S.apk* _Arg) => _Arg;
    internal static unsafe S._Zero_then_variadic_args_t* inb(S._Zero_then_variadic_args_t* _Arg) => _Arg;
    /// <summary>
    /// Copies the pointer held in *a into *_Obj. Both locations then refer to the same block, so
    /// only one of them may release it.
    /// </summary>
    internal static unsafe void inc(S.apg** _Obj, S.apg** a)
    {
        *_Obj = *a;
    }
    internal static unsafe S.aph* ind(S.aph* _Val) => _Val;

    /// <summary>
    /// Orders two pointers by their raw addresses, compared as unsigned 64-bit values. The first
    /// parameter is not read.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool inf(S.apk* a, void** _Left, void** _Right)
    {
        return (ulong)*_Left < (ulong)*_Right;
    }

    internal static unsafe S.apk* ing(S.apf* a) => (S.apk*)a;
    internal static unsafe S.apj* ini(S.apj* a) => a;
    internal static unsafe S.apk* inj(S.apo* a) => (S.apk*)a;
    internal static unsafe void** inm(S.apb* _Val) => (void**)_Val;

    /// <summary>
    /// Exchange helper: stores *_New_val into *_Val and returns the old value, so the caller takes
    /// ownership of what was there before.
    /// </summary>
    internal static unsafe S.apg* inn(S.apg** _Val, S.apg** _New_val)
    {
        S.apg* temp = *_Val;
        *_Val = *_New_val;
        return temp;
    }

    internal static unsafe void ino(S.apj* _Al, S.apg* _Ptr)
    {
        delete(_Ptr, 48UL);
    }

    internal static unsafe void inp(S.apg** _Obj) { }
    internal static unsafe S.apg** inq(S.apg** _Val) => _Val;
    internal static unsafe S.apg** inr(S.apg** _Arg) => _Arg;
    internal static unsafe void ins(S.apt* a)
    {
        inz((S.apu*)a);
    }

    internal static unsafe void** inv(S.apm* _Val) => ((void**)_Val);
    internal static unsafe void iny(S.apw* a)
    {
        inz((S.apu*)a);
    }

    /// <summary>
    /// Returns the same 48-byte-element count limit that imq enforces; iod below returns it too.
    /// </summary>
    internal static unsafe ulong ioc(S.apf* a) => 384307168202282325UL;
    internal static unsafe S.apj* lmv(S.apf* a) => (S.apj*)a;
    internal static unsafe ulong iod(S.apj* A_0) => 384307168202282325UL;
    internal static unsafe S.apj* lmw(S.apl* a) => (S.apj*)a;
    internal static unsafe S.aoz* ioi(S.aoz* _Arg) => _Arg;
    internal static unsafe bool* ioj(bool* _Arg) => _Arg;
    internal static unsafe void iok(S.apj* __unnamed000, S.apb* _Ptr) { }

    /// <summary>
    /// Same exchange as inn, but the new value is read through a void** and both slots are accessed
    /// as untyped pointers.
    /// </summary>
    internal static unsafe S.apg* iol(S.apg** _Val, void** _New_val)
    {
        S.apg* tmp = (S.apg*)(*(void***)_Val);
        *(void***)_Val = *(void***)_New_val;
        return tmp;
    }

    internal static unsafe S.apg** iop(S.apg** _Arg) => _Arg;
    internal static unsafe bool* ioq(bool* _Arg) => _Arg;
    internal static unsafe void ios(S.apg** _Obj, S.apg** a)
    {
        *_Obj = *a;
    }

    internal static unsafe S.apg** iot(S.apg** _Arg) => _Arg;
    internal static unsafe void* @new(ulong __unnamed000, void* _Where, z.__clr_placement_new_t __unnamed002) => _Where;
    /// <summary>
    /// Clears the first 8 bytes of the pool object and leaves every other field unchanged.
    /// </summary>
    internal static unsafe void iow(msdkFreeSurfacesPool* a)
    {
        *(long*)a = 0L;
    }

    internal static unsafe void* @new(ulong __unnamed000, void* _Where, k.__clr_placement_new_t __unnamed002) => _Where;

    /// <summary>
    /// Passes the stream base and two flag constants to jlu, then returns the same pointer so that
    /// calls can be chained.
    /// </summary>
    internal static unsafe S.ios_base* ipp(S.ios_base* _Iosbase)
    {
        jlu(_Iosbase, 2048, 3584);
        return _Iosbase;
    }

    internal static unsafe S.da* fwz(S.da* a) => a;
    internal static unsafe void ipr(S.art* a)
    {
        irb((S.ary*)a, (S.asb*)a);
    }

    /// <summary>
    /// Two iterators are equal when the 64-bit values in their first 8 bytes match, that is, when
    /// they hold the same node pointer.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ips(S.aru* a, S.aru* _Right) => (*(long*)a == *(long*)_Right);

    /// <summary>
    /// Stores into b the node pointer that ira finds for _Keyval in container a, then returns b so
    /// it can be used as an iterator.
    /// </summary>
    internal static unsafe S.arw* ipv(S.arv* a, S.arw* b, S.ld* _Keyval)
    {
        *(void**)b = ira(a, _Keyval);
        return b;
    }

    /// <summary>
    /// Copies the first 8 bytes of a (the head pointer) into b, giving an iterator that starts at
    /// that position.
    /// </summary>
    internal static unsafe S.arw* ipw(S.arv* a, S.arw* b)
    {
        *(long*)b = *(long*)a;
        return b;
    }

    internal static unsafe void ipx(S.arv* a)
    {
        irb((S.ary*)a, (S.asb*)a);
    }

    internal static unsafe S.og* iqc(S.og* a) => a;
    /// <summary>
    /// Setters like this one store only the node or character pointer in their first field. The
    /// container argument is ignored, so nothing links the iterator back to its owner.
    /// </summary>
    internal static unsafe S.arw* iqd(S.arw* a, S.arx* A_0, S.ary* A_1)
    {
        *(void**)a = A_0;
        return a;
    }

    internal static unsafe S.arb* iqe(S.arb* a, char* A_0, S._Container_base0* A_1)
    {
        *(void**)a = A_0;
        return a;
    }

    internal static unsafe S.aru* iqf(S.aru* a, S.arx* A_0, S.ary* A_1)
    {
        *(void**)a = A_0;
        return a;
    }

    internal static unsafe S.arz* iqg(S.arz* a, char* _Parg, S._Container_base0* _Pstring)
    {
        *(void**)a = _Parg;
        return a;
    }

    internal static unsafe S.asa* iqh(S.asa* a, S.arx* _Pnode, S.ary* _Plist)
    {
        *(void**)a = _Pnode;
        return a;
    }

    internal static unsafe S.ary* iqi(S.arv* a) => (S.ary*)a;
    internal static unsafe S.asb* iqj(S.arv* a) => (S.asb*)a;
    internal static unsafe S.of* iql(S.ld* a, S.of* b) => b;
    internal static unsafe S.asb* iqo(S.asd* a) => (S.asb*)a;
    /// <summary>
    /// Replaces the first field of a with the value irh returns for the same memory.
    /// </summary>
    internal static unsafe void iqp(S.arv* a)
    {
        *(void**)a = irh((S.asb*)a);
    }

    /// <summary>
    /// Returns the character pointer held in the iterator's first 8 bytes; irk does the same.
    /// </summary>
    internal static unsafe char* iqv(S.arb* _It) => (char*)(*(long*)_It);
    /// <summary>
    /// Copies a null-terminated byte string with strcpy_s and tells it the destination holds 1024
    /// bytes. Any nonzero error code it returns is passed back as an int.
    /// </summary>
    internal static unsafe int iqw(C.asf* _Destination, sbyte* _Source) => (int)strcpy_s((sbyte*)_Destination, 1024, _Source);
    internal static unsafe S.ld* iqy(S.ld* _Arg) => _Arg;
    internal static unsafe char* irc(char* _Ptr) => _Ptr;
    internal static unsafe S.ary* ire(S.ary* _Val) => _Val;
    internal static unsafe char* irk(S.arb* a) => (char*)(*(long*)a);
    internal static unsafe S.ary* lmy(S.arv* a) => (S.ary*)a;

    internal static unsafe S.arx* irn(S.asb* a, ulong _Count)
    {
        if (_Count > 230584300921369395UL)
        {
            gcn();
        }
        ulong byteSize = _Count * 80UL;
        void* ptr = null;
        if (byteSize >= 4096UL)
        {
            ptr = gij(byteSize);
        }
        else if (byteSize != 0)
        {
            ptr = @new(byteSize);
        }
        return (S.arx*)ptr;
    }
    internal static unsafe void irp(S.ask* a)
    {
        irq((S.asj*)a);
    }

    /// <summary>
    /// Reports the same 80-byte-element count limit that irn and isw check.
    /// </summary>
    internal static unsafe ulong irt(S.arv* a) => 230584300921369395UL;
    internal static unsafe S.asb* lmz(S.arv* a) => (S.asb*)a;
    internal static unsafe ulong iru(S.asb* A_0) => 230584300921369395UL;

    internal static unsafe S.asb* lna(S.asd* a) => (S.asb*)a;

    /// <summary>
    /// Copies at most _Count wide characters with wcsncpy_s and gives it a destination size of 1024
    /// elements. Its error code is returned as an int.
    /// </summary>
    internal static unsafe int irx(C.ase* _Destination, char* _Source, ulong _Count)
        => (int)wcsncpy_s((char*)_Destination, 1024, _Source, _Count);

    internal static unsafe void irz(S.arb* _First, S.arb* _Last) { }

    internal static unsafe S.ld* ise(S.ld* _Arg) => _Arg;
    internal static unsafe S.asn* isf(S.asn* a, S.ld* b)
    {
        *(void**)a = b;
        return a;
    }
    internal static unsafe S.da* isg(S.da* a) => a;
    internal static unsafe S.ld* isj(S.ld* _Arg) => _Arg;
    internal static unsafe S.aso* isk(S.aso* a, S.ld* b)
    {
        *(void**)a = b;
        return a;
    }

    /// <summary>
    /// Releases a node with delete, passing 80, the element size that irn allocates with.
    /// </summary>
    internal static unsafe void isn(S.asb* _Al, S.arx* _Ptr)
    {
        delete(_Ptr, 80UL);
    }

    internal static unsafe S.asc* iso(S.asc* _Arg) => _Arg;
    internal static unsafe void isp(S.arx** _Obj, S.arx** a)
    {
        *_Obj = *a;
    }
    internal static unsafe void isq(S.arx** _Obj) { }

    internal static unsafe S.asp* isr(S.asp* _Val) => _Val;

    /// <summary>
    /// Exchange on an S.arx* slot: stores *_New_val, read as a 64-bit value, and returns the
    /// previous pointer. itz below does the same.
    /// </summary>
    internal static unsafe S.arx* ist(S.arx** _Val, void** _New_val)
    {
        S.arx* tmp = (S.arx*)(*(long*)_Val);
        *(long*)_Val = *(long*)_New_val;
        return tmp;
    }

    internal static unsafe char* isu(char* _Ptr) => _Ptr;
    internal static unsafe S.ary* isv(S.ary* _Val) => _Val;

    /// <summary>
    /// Converts an element count to a byte size for 80-byte elements. It applies the same overflow
    /// check as irn but allocates nothing; for example, 3 elements give 240.
    /// </summary>
    internal static ulong isw(ulong _Count)
    {
        if (_Count > 230584300921369395)
            gcn();
        return _Count * 80UL;
    }

    /// <summary>
    /// Less-than comparison built on iuh. It is true only when iuh returns a negative result for
    /// (_Left, _Right). iuc below does the same without the unused first argument.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool itb(S.asc* a, S.ld* _Left, S.ld* _Right)
        => iuh(_Left, _Right) < 0;

    internal static unsafe S.asc* itc(S.arv* a) => (S.asc*)a;
    internal static unsafe S.asb* ite(S.asb* a) => a;
    internal static unsafe S.asc* itj(S.ash* a) => (S.asc*)a;
    internal static unsafe S.og* itl(S.og* _Arg) => _Arg;
    internal static unsafe S.ld* itn(S.asp* _Val) => (S.ld*)_Val;
    internal static unsafe S.arx** ito(S.arx** _Arg) => _Arg;

    internal static unsafe S.asn* itp(S.asn* a, S.ld* _This_arg)
    {
        *(void**)a = _This_arg;
        return a;
    }

    internal static unsafe S.piecewise_construct_t* itq(S.piecewise_construct_t* _Arg) => _Arg;
    internal static unsafe S.asn* itr(S.asn* _Arg) => _Arg;
    internal static unsafe S.da* its(S.da* _Arg) => _Arg;
    internal static unsafe void itu(S.arx** _Obj, S.arx** a)
    {
        *_Obj = *a;
    }
    internal static unsafe S.arx** itv(S.arx** _Arg) => _Arg;

    internal static unsafe S.aso* itw(S.aso* a, S.ld* _This_arg)
    {
        *(void**)a = _This_arg;
        return a;
    }

    internal static unsafe S.aso* itx(S.aso* _Arg) => _Arg;
    internal static unsafe S.arx* itz(S.arx** _Val, S.arx** _New_val)
    {
        S.arx* tmp = (S.arx*)(*(long*)_Val);
        *(long*)_Val = *(long*)_New_val;
        return tmp;
    }
    internal static unsafe S.arx** iub(S.arx** _Val) => _Val;
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool iuc(S.ld* _Left, S.ld* _Right) => iuh(_Left, _Right) < 0;
    /// <summary>
    /// Reads a count from the first 8 bytes and calls gfm only when it is nonzero, so an empty
    /// record does nothing.
    /// </summary>
    internal static unsafe void iug(S.asr* a)
    {
        ulong count = *(ulong*)a;
        if (count != 0)
            gfm(count);
    }
    internal static unsafe S.asn* iui(S.asn* a, S._Exact_args_t __unnamed000, S.ld* _This_arg)
    {
        *(void**)a = _This_arg;
        return a;
    }
    internal static unsafe S.arx** iuk(S.arx** _Arg) => _Arg;
    internal static unsafe S.aso* iul(S.aso* a, S._Exact_args_t __unnamed000, S.ld* _This_arg)
    {
        *(void**)a = _This_arg;
        return a;
    }
    internal static unsafe S.da* iup(S.da* a, S._Exact_args_t A_0) => a;
    internal static unsafe S.ass* iuq(S.ass* a, S.ld* _Arg)
    {
        *(void**)a = _Arg;
        return a;
    }
    internal static unsafe S.ast* ius(S.ast* a, S.ld* _Arg)
    {
        *(void**)a = _Arg;
        return a;
    }
    internal static unsafe S.of* iuv(S.of* a, S.of* _Al) => a;
    internal static unsafe S.asn* iuw(S.asn* _Arg) => _Arg;
    /// <summary>
    /// Reads the single pointer stored in the one-element tuple; iuz does the same for S.aso.
    /// </summary>
    internal static unsafe S.ld* iux(S.asn* _Tuple) => (S.ld*)(*(void**)_Tuple);
    internal static unsafe S.aso* iuy(S.aso* _Arg) => _Arg;
    internal static unsafe S.ld* iuz(S.aso* _Tuple) => (S.ld*)(*(void**)_Tuple);

    internal static unsafe void* @new(ulong __unnamed000, void* _Where, ae.__clr_placement_new_t __unnamed002) => _Where;

    /// <summary>
    /// Clears the stored start tick to 0. ive then measures from tick value zero until ivd records
    /// a real start.
    /// </summary>
    internal static unsafe CTimer* ivb(CTimer* a)
    {
        *(long*)a = 0L;
        return a;
    }

    /// <summary>
    /// Returns the tick frequency and caches it in fba on first use. The value 0 means not yet
    /// fetched, so the query repeats only while the cached value is still zero.
    /// </summary>
    internal static long ivc()
    {
        if (fba == 0L)
            fba = msdk_time_get_frequency();
        return fba;
    }

    /// <summary>
    /// Records the current tick as the start time in the timer's first 8 bytes. Call it before ive
    /// so that elapsed time is measured from this point.
    /// </summary>
    internal static unsafe void ivd(CTimer* a)
    {
        *(long*)a = msdk_time_get_tick();
    }

    /// <summary>
    /// Returns seconds since the last ivd call as (current tick - stored tick) / frequency, using
    /// the same cached frequency as ivc. For example, a difference of 5,000,000 ticks at a
    /// frequency of 10,000,000 gives 0.5.
    /// </summary>
    internal static unsafe double ive(CTimer* a)
    {
        if (fba == 0L)
            fba = msdk_time_get_frequency();
        long freq = fba;
        long diff = msdk_time_get_tick() - *(long*)a;
        return (double)diff / (double)freq;
    }

    internal static unsafe void ivv(CSmplBitstreamDuplicateWriter* a) => ivo((CSmplBitstreamWriter*)a);

    /// <summary>
    /// Divides numerator by denominator in double precision, for example 30000 / 1001 ≈ 29.97. If
    /// either value is 0 it returns 0.0 instead of dividing.
    /// </summary>
    internal static double CalculateFrameRate(uint nFrameRateExtN, uint nFrameRateExtD)
        => ((nFrameRateExtN == 0U) || (nFrameRateExtD == 0U)) ? 0.0 : (double)nFrameRateExtN / (double)nFrameRateExtD;

    internal static unsafe void ixa(S.aur* a) => jar((S.ave*)a, (S.avi*)a);

    /// <summary>
    /// Greatest common divisor by Euclid's algorithm. Example: a = 12, b = 18 gives A = 18, B = 12,
    /// tmp = 6; the loop then sets A = 12, B = 6, tmp = 0 and returns 6. If one argument is 0 the
    /// other is returned, so GCD(0, 0) is 0.
    /// </summary>
    internal static uint GCD(uint a, uint b)
    {
        uint tmp, A, B;
        if (0U == a) return b;
        if (0U == b) return a;
        if (a >= b) { A = a; B = b; }
        else { A = b; B = a; }
        // When the larger value is an exact multiple of the smaller, tmp is 0 here, the loop is
        // skipped and B is returned directly.
        tmp = A % B;
        if (0U != tmp)
        {
            do
            {
                A = B;
                B = tmp;
                tmp = A % tmp;
            } while (0U != tmp);
        }
        return B;
    }

    /// <summary>
    /// Converts one hex digit to its value: '0' through '9' give 0 to 9, and 'A' through 'F' or 'a'
    /// through 'f' give 10 to 15 (for example 'C' is 67 - 55 = 12).
    /// </summary>
    internal static byte Char2Hex([MarshalAs(UnmanagedType.U2)] char ch)
    {
        // Subtracting first and then comparing as unsigned makes characters below the range wrap
        // to large values, so each range needs only one comparison.
        if ((ushort)(ch - 48) <= 9U)
            return (byte)(ch - 48);
        if ((ushort)(ch - 65) <= 5U)
            return (byte)(ch - 55);
        if ((ushort)(ch - 97) <= 5U)
            return (byte)(ch - 87);
        // Any other character also yields 0, so a result of 0 does not by itself show that the
        // input was '0'.
        return (byte)default;
    }

    /// <summary>
    /// The trace level lives in the shared static fbu, so a change made through
    /// msdk_trace_set_level applies to every later check.
    /// </summary>
    internal static int msdk_trace_get_level() => fbu;
    internal static void msdk_trace_set_level(int newLevel) { fbu = newLevel; }
    /// <summary>
    /// A message is printable when its level is less than or equal to the current level in fbu.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool msdk_trace_is_printable(int level) => (fbu >= level) ? true : false;

    /// <summary>
    /// Eight codec codes are accepted for decoding, and both the encode and the plugin sets below
    /// are subsets of this one.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsDecodeCodecSupported(uint codecFormat)
    {
        switch (codecFormat)
        {
            case 541283917:
            case 540099414:
            case 540561494:
            case 540627030:
            case 541283905:
            case 843534413:
            case 1129727304:
            case 1195724874:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Six codes are accepted for encoding, each of them also in the decode set.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsEncodeCodecSupported(uint codecFormat)
    {
        switch (codecFormat)
        {
            case 843534413:
            case 540561494:
            case 541283905:
            case 541283917:
            case 1129727304:
            case 1195724874:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Six codes are accepted for plugins. Compared with the decode set, it lacks 541283917 and
    /// 1195724874.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsPluginCodecSupported(uint codecFormat)
    {
        switch (codecFormat)
        {
            case 541283905:
            case 540099414:
            case 540561494:
            case 540627030:
            case 843534413:
            case 1129727304:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Maps three formats to 2 and one format to 3. Every other value, including unknown ones,
    /// falls through to 1.
    /// </summary>
    internal static ushort FourCCToChroma(uint fourCC)
    {
        switch (fourCC)
        {
            case 808530512:
            case 844715353:
            case 909203022:
                return 2;
            case 876758866:
                return 3;
        }
        return 1;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ixr(S.aus* a, S.aus* _Right) => *(long*)a == *(long*)_Right;

    /// <summary>
    /// Stores into b the node pointer that jaq finds for _Keyval in a, then returns b.
    /// </summary>
    internal static unsafe S.auu* ixu(S.aut* a, S.auu* b, S.ld* _Keyval)
    {
        *(void**)b = jaq(a, _Keyval);
        return b;
    }

    internal static unsafe S.auu* ixv(S.aut* a, S.auu* b)
    {
        *(long*)b = *(long*)a;
        return b;
    }
    internal static unsafe void ixw(S.aut* a) => jar((S.ave*)a, (S.avi*)a);
    /// <summary>
    /// Returns the address of element _Pos in a 2-byte element array whose base pointer is stored
    /// in a's first 8 bytes. The index is not checked against any size.
    /// </summary>
    internal static unsafe ushort* ixx(S.auv* a, ulong _Pos) => (ushort*)((long)(_Pos * 2UL) + *(long*)a);
    internal static unsafe void ixz(S.auv* a) => izp(a);

    /// <summary>
    /// Returns the address 16 bytes past the node pointer held in a; izs does the same for S.auy.
    /// </summary>
    internal static unsafe S.ld* iyc(S.auw* a) => (S.ld*)(*(long*)a + 16L);

    /// <summary>
    /// Inequality of two iterators: true when their stored 64-bit node pointers differ.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool iyd(S.auy* a, S.auy* _Right) => !(*(long*)a == *(long*)_Right);

    internal static unsafe AbstractSplitter* iyf(S.auz* a) => (AbstractSplitter*)(*(long*)a);
    internal static unsafe S.auz* iyh(S.auz* a, AbstractSplitter* _Ptr)
    {
        *(void**)a = _Ptr;
        return a;
    }

    internal static unsafe mfxBitstream* iyj(S.ava* a) => (mfxBitstream*)(*(long*)a);
    internal static unsafe mfxBitstream* iyk(S.ava* a) => (mfxBitstream*)(*(long*)a);
    /// <summary>
    /// Releases the object whose pointer is stored in the first 8 bytes of a, passing 72 to delete.
    /// The stored pointer is left unchanged.
    /// </summary>
    internal static unsafe void iyl(S.ava* a)
    {
        delete(*(void**)a, 72UL);
    }
    internal static unsafe S.ava* iym(S.ava* a, mfxBitstream* _Ptr)
    {
        *(void**)a = _Ptr;
        return a;
    }

    /// <summary>
    /// Returns the address of slot _Pos in an 8-byte pointer array whose base is stored in a. No
    /// bounds are checked.
    /// </summary>
    internal static unsafe _iobuf** iyn(S.avb* a, ulong _Pos)
        => (_iobuf**)((long)(_Pos * 8UL) + *(long*)a);

    internal static unsafe void iyq(S.avb* a, _iobuf** _Val) => iyr(a, _Val);
    internal static unsafe void iyt(S.avb* a) => izx(a);

    internal static unsafe S.auw* iyw(S.auq* a, S.auw* b)
    {
        *(long*)b = *(long*)a;
        return b;
    }
    internal static unsafe void iyy(S.auq* a) => izz(a);
    internal static unsafe void iyz(S.lv* a, byte* _Val) => iza(a, _Val);

    internal static unsafe S.auu* izh(S.auu* a, S.avd* A_0, S.ave* A_1)
    {
        *(void**)a = A_0;
        return a;
    }
    internal static unsafe S.auw* izi(S.auw* a, S.avf* A_0, S.avg* A_1)
    {
        *(void**)a = A_0;
        return a;
    }
    internal static unsafe S.aus* izj(S.aus* a, S.avd* A_0, S.ave* A_1)
    {
        *(void**)a = A_0;
        return a;
    }
    internal static unsafe S.auy* izk(S.auy* a, S.avf* A_0, S.avg* A_1)
    {
        *(void**)a = A_0;
        return a;
    }
    internal static unsafe S.avh* izl(S.avh* a, S.avd* _Pnode, S.ave* _Plist)
    {
        *(void**)a = _Pnode;
        return a;
    }

    internal static unsafe S.ave* izm(S.aut* a) => (S.ave*)a;
    internal static unsafe S.avi* izn(S.aut* a) => (S.avi*)a;
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool izq(S.auy* a, S.auy* _Right) => *(long*)a == *(long*)_Right;

    internal static unsafe S.ld* izs(S.auy* a) => (S.ld*)(*(long*)a + 16L);

    internal static unsafe S.avj* izt(S.avj* a, S.avf* _Pnode, S.avg* _Plist)
    {
        *(void**)a = _Pnode;
        return a;
    }

    internal static unsafe AbstractSplitter* izu(S.auz* a) => (AbstractSplitter*)(*(long*)a);
    internal static unsafe S.avk* izv(S.avb* a) => (S.avk*)a;
    internal static unsafe void izw(S.avb* a, _iobuf** _First, _iobuf** _Last) { }
    internal static unsafe void izy(S.avb* a, _iobuf** _First, _iobuf** _Last) { }

    internal static unsafe S.avi* jad(S.avm* a) => (S.avi*)a;
    internal static unsafe void jae(S.aut* a)
    {
        *(void**)a = jbp((S.avi*)a);
    }

    internal static unsafe S.avn* jaf(S.auv* a) => (S.avn*)a;
    internal static unsafe void jag(S.auv* a, ushort* _First, ushort* _Last) { }

    internal static unsafe S.avk* jai(S.avo* a) => (S.avk*)a;
    internal static unsafe S.avp* jak(S.auq* a) => (S.avp*)a;
    internal static unsafe S.avn* jal(S.avr* a) => (S.avn*)a;
    internal static unsafe S.avp* jam(S.avs* a) => (S.avp*)a;

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool jan(byte** buf, uint* length, uint step)
    {
        if (*length < step)
            return false;
        *(byte**)buf += step;
        *(uint*)length -= step;
        return true;
    }

    internal static unsafe _iobuf** jau(_iobuf** _Arg) => _Arg;
    internal static unsafe _iobuf** jav(_iobuf** _Ptr) => _Ptr;
    /// <summary>
    /// Copies the pointer stored at a into the slot _Ptr, constructing one element of an _iobuf*
    /// array in place.
    /// </summary>
    internal static unsafe void jaw(S.avk* __unnamed000, _iobuf** _Ptr, _iobuf** a)
    {
        *(void**)_Ptr = *(void**)a;
    }

    internal static unsafe S.avg* jaz(S.avg* _Val) => _Val;
    internal static unsafe byte* jba(byte* _Arg) => _Arg;

    internal static unsafe void jbb(S.om* __unnamed000, byte* _Ptr, byte* a)
    {
        *_Ptr = *a;
    }

    internal static unsafe S.ld* jbf(S.ld* _Val) => _Val;
    internal static unsafe S.ld* jbg(S.ld* _Val) => _Val;
    internal static unsafe S.ave* jbh(S.ave* _Val) => _Val;
    internal static unsafe void jbj(_iobuf** _First, _iobuf** _Last, S.avk* _Al) { }
    internal static unsafe void jbl(S.avp* _Al, S.avf* _Ptr)
    {
        delete(_Ptr, 48UL);
    }

    internal static unsafe void jbn(S.of* _Left, S.of* _Right) { }
    internal static unsafe void jbo(S.of* _Left, S.of* _Right) { }
    internal static unsafe void jbq(ushort* _First, ushort* _Last, S.avn* _Al) { }

    internal static unsafe S.ave* lnd(S.aut* a) => (S.ave*)a;

    internal static unsafe S.avd* jby(S.avi* a, ulong _Count)
    {
        if (_Count > 256204778801521550UL)
        {
            gcn();
        }
        ulong byteSize = _Count * 72UL;
        void* ptr = null;
        if (byteSize >= 4096UL)
        {
            ptr = gij(byteSize);
        }
        else if (byteSize != 0)
        {
            ptr = @new(byteSize);
        }
        return (S.avd*)ptr;
    }

    internal static unsafe void jca(S.auv* a, ushort* _First, ushort* _Last) { }
    internal static unsafe S.avn* jcc(S.avn* a) => a;
    internal static unsafe ulong jcj(S.avb* a) => 2305843009213693951UL;

    /// <summary>
    /// Allocates _Count pointer slots of 8 bytes each. The limit 2305843009213693951 is the largest
    /// count whose byte size fits in a ulong, and jcj and jcu report the same figure.
    /// </summary>
    internal static unsafe _iobuf** jck(S.avk* a, ulong _Count)
    {
        if (_Count > 2305843009213693951UL)
        {
            gcn();
        }
        ulong byteSize = _Count * 8UL;
        void* ptr = null;
        if (byteSize >= 4096UL)
        {
            ptr = gij(byteSize);
        }
        else if (byteSize != 0)
        {
            ptr = @new(byteSize);
        }
        return (_iobuf**)ptr;
    }

    internal static unsafe S.avk* jcl(S.avk* a) => a;
    internal static unsafe void jcn(S.awe* a) => jco((S.avz*)a);
    internal static unsafe ulong jcr(S.aut* a) => 256204778801521550UL;

    internal static unsafe S.avk* lnf(S.avb* a) => (S.avk*)a;
    internal static unsafe ulong jcu(S.avk* A_0) => 2305843009213693951UL;
    internal static unsafe S.avi* lne(S.aut* a) => (S.avi*)a;
    internal static unsafe ulong jcv(S.avi* A_0) => 256204778801521550UL;
    internal static unsafe S.avk* lni(S.avo* a) => (S.avk*)a;
    internal static unsafe S.avi* lng(S.avm* a) => (S.avi*)a;

    /// <summary>
    /// Releases through delete with 72, the element size that jby allocates with.
    /// </summary>
    internal static unsafe void jdf(S.avi* _Al, S.avd* _Ptr)
    {
        delete(_Ptr, 72UL);
    }

    internal static unsafe void jdi(S.avf** _Obj) { }
    internal static unsafe void jdj(S.avd** _Obj, S.avd** a)
    {
        *_Obj = *a;
    }
    internal static unsafe void jdk(S.avd** _Obj) { }

    internal static unsafe S.awh* jdl(S.awh* _Val) => _Val;

    /// <summary>
    /// Exchange on an S.avd* slot: stores the new 64-bit value and returns the previous pointer.
    /// </summary>
    internal static unsafe S.avd* jdn(S.avd** _Val, void** _New_val)
    {
        S.avd* tmp = (S.avd*)(*(long*)_Val);
        *(long*)_Val = *(long*)_New_val;
        return tmp;
    }

    internal static unsafe S.ave* jdo(S.ave* _Val) => _Val;

    /// <summary>
    /// Byte size for 72-byte elements after the same overflow check as jby, for example 4 elements
    /// give 288.
    /// </summary>
    internal static ulong jdp(ulong _Count)
    {
        if (_Count > 256204778801521550UL)
            gcn();
        return _Count * 72UL;
    }

    internal static unsafe _iobuf** jds(_iobuf*** _It) => (_iobuf**)(*(long*)_It);

    internal static unsafe S.asc* jdx(S.aut* a) => (S.asc*)a;
    internal static unsafe S.avi* jdz(S.avi* a) => a;
    /// <summary>
    /// Count limit for 2-byte elements: 9223372036854775807 doubled is 18446744073709551614, which
    /// still fits in a ulong.
    /// </summary>
    internal static unsafe ulong jee(S.auv* a) => 9223372036854775807UL;
    internal static unsafe ushort* jef(S.avn* a, ulong _Count)
    {
        if (_Count > 9223372036854775807UL)
        {
            gcn();
        }
        ulong byteSize = _Count * 2UL;
        void* ptr = null;
        if (byteSize >= 4096UL)
        {
            ptr = gij(byteSize);
        }
        else if (byteSize != 0)
        {
            ptr = @new(byteSize);
        }
        return (ushort*)ptr;
    }
    internal static unsafe S.asc* jej(S.avw* a) => (S.asc*)a;
    internal static unsafe S.avn* lnh(S.auv* a) => (S.avn*)a;
    internal static unsafe ulong jem(S.avn* A_0) => 9223372036854775807UL;
    internal static unsafe S.avn* lnj(S.avr* a) => (S.avn*)a;
    internal static unsafe S.ld* jen(S.awh* _Val) => (S.ld*)_Val;
    internal static unsafe S.avd** jeo(S.avd** _Arg) => _Arg;
    internal static unsafe void jeq(S.avd** _Obj, S.avd** a)
    {
        *_Obj = *a;
    }
    internal static unsafe S.avd** jer(S.avd** _Arg) => _Arg;
}
