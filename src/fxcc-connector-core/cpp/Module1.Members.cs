/*
 * Runs module startup from the static constructor as a chain of stages: vtables, then native and
 * process setup when NeedsInitialization allows, then default-domain setup in the default domain
 * only, then app-domain setup. Before each stage it stores the message that a failure in that
 * stage should report. Exit handlers sit in pointer arrays that the exit callbacks run newest
 * first, then free, then follow with DeallocLock. The object constructors and the string and
 * vector helpers address native memory as 32-bit slots at fixed byte offsets.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using HtmlAgilityPack;
using Newtonsoft.Json.Linq;
using PackingLibrary;

// Module1's start and shutdown state, its exit lists and lock, the native objects'
// constructors, and the ATL CString and std::vector members that Module1.cs calls.
internal partial class Module1
{
    [FixedAddressValueType]
    internal static int domainCount;

    [FixedAddressValueType]
    internal static bool defaultDomainInitializedPerProcess;

    [FixedAddressValueType]
    internal static bool defaultDomainInitializedNative;

    [FixedAddressValueType]
    internal static bool defaultDomainInitializedNativeFromCctor;

    [FixedAddressValueType]
    internal static bool defaultDomainEntered;

    [FixedAddressValueType]
    internal static NativeStartupState __scrt_current_native_startup_state;

    [FixedAddressValueType]
    internal static uint __scrt_native_dllmain_reason = uint.MaxValue;

    [FixedAddressValueType]
    internal static unsafe void** __onexitbegin_m;

    [FixedAddressValueType]
    internal static unsafe void** __onexitend_m;

    [FixedAddressValueType]
    internal static uint __exit_list_size;

    /// <summary>
    /// LanguageSupport carries the failure message of the current stage; the finally destructs it
    /// whether Initialize returns or throws.
    /// </summary>
    [SecuritySafeCritical]
    static unsafe Module1()
    {
        LanguageSupport languageSupport;
        ConstructLanguageSupport(&languageSupport);
        try
        {
            Initialize(&languageSupport);
        }
        finally
        {
            DestructLanguageSupport(&languageSupport);
        }
    }

    [SecurityCritical]
    internal static unsafe void _Initialize(LanguageSupport* m)
    {
        // Each stage stores its failure message before it starts, so a stage that throws leaves
        // its own message in m.
        setString((NHandle*)m, "The C++ module failed to load during vtable initialization.\n");
        initializedVtables = ProgressState.Started;
        initializedVtables = ProgressState.Finished;
        // Native and process stages run only when NeedsInitialization allows.
        if (NeedsInitialization())
        {
            setString((NHandle*)m, "The C++ module failed to load during native initialization.\n");
            initializedNative = ProgressState.Started;
            __scrt_current_native_startup_state = NativeStartupState.Initializing;
            __scrt_current_native_startup_state = NativeStartupState.Initialized;
            defaultDomainInitializedNativeFromCctor = true;
            defaultDomainInitializedNative = true;
            initializedNative = ProgressState.Finished;

            setString((NHandle*)m, "The C++ module failed to load during process initialization.\n");
            initializedPerProcess = ProgressState.Started;
            _initatexit_m();
            defaultDomainInitializedPerProcess = true;
            initializedPerProcess = ProgressState.Finished;
        }

        if (IsDefaultDomain())
        {
            InitializeDefaultAppDomain(m);
        }

        setString((NHandle*)m, "The C++ module failed to load during appdomain initialization.\n");
        initializedPerAppDomain = ProgressState.Started;
        _initatexit_app_domain();
        initializedPerAppDomain = ProgressState.Finished;

        // initialized and defaultDomainEntered are set only after every earlier stage has returned
        // without throwing.
        InitializeUninitializer(m);
        initialized = 1;
        defaultDomainEntered = true;
    }

    [SecurityCritical]
    internal static void RunProcessInitializers()
    {
        registerExitHandler();
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsDefaultDomain()
    {
        return AppDomain.CurrentDomain.IsDefaultAppDomain();
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool HasNative()
    {
        return __scrt_is_safe_for_managed_code();
    }

    [SecurityCritical]
    internal static unsafe void UninitializeInDefaultDomain()
    {
        UninitializeDefaultDomain(null);
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void AllocLockHandle(object value)
    {
        // The GCHandle keeps value reachable until FreeLockHandle frees it; lockHandle stores the
        // handle's IntPtr form as a raw pointer.
        lockHandle = GCHandle.ToIntPtr(GCHandle.Alloc(value)).ToPointer();
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static object GetLockObject()
    {
        ValueType handle = GetLock();
        if (handle == null)
        {
            return null;
        }
        return ((GCHandle)handle).Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreeLockHandle()
    {
        ValueType handle = GetLock();
        if (handle != null)
        {
            ((GCHandle)handle).Free();
            lockHandle = null;
        }
    }

    /// <summary>
    /// The three statics are pinned so that _atexit_helper can grow the list and move its bounds
    /// through their addresses; its result is returned unchanged.
    /// </summary>
    [SecurityCritical]
    internal static unsafe int _atexit_m(delegate*<void> func)
    {
        fixed (uint* size = &__exit_list_size)
        fixed (void*** end = &__onexitend_m)
        fixed (void*** begin = &__onexitbegin_m)
        {
            return _atexit_helper(func, size, end, begin);
        }
    }

    /// <summary>
    /// Nulling the bounds after the list runs makes a later callExitList on them return at once
    /// instead of walking the freed array.
    /// </summary>
    [SecurityCritical]
    internal static unsafe void _exit_callback()
    {
        callExitList(__onexitbegin_m, __onexitend_m);
        __onexitbegin_m = null;
        __onexitend_m = null;
        DeallocLock();
    }

    [SecurityCritical]
    internal static unsafe void _app_exit_callback()
    {
        callExitList(__onexitbegin_app_domain, __onexitend_app_domain);
        __onexitbegin_app_domain = null;
        __onexitend_app_domain = null;
        DeallocLock();
    }

    /// <summary>
    /// Handlers run from the last slot back to the first, so registering A then B calls B, then A.
    /// Each slot is nulled before its call and null slots are skipped. A null begin means no list
    /// exists. The array is released with FreeHGlobal at the end.
    /// </summary>
    [SecurityCritical]
    internal static unsafe void callExitList(void** onexitbegin, void** onexitend)
    {
        if (onexitbegin == null)
        {
            return;
        }
        void** begin = (void**)DecodePointer(onexitbegin);
        void** end = (void**)DecodePointer(onexitend);
        while (--end >= begin)
        {
            delegate*<void> func = (delegate*<void>)*end;
            if (func != null)
            {
                *end = null;
                func();
            }
        }
        Marshal.FreeHGlobal(new IntPtr(begin));
    }

    internal static void destroyRegistrars()
    {
        boxerAdapterRegistrar = default;
        packingWrapperRegistrar = default;
        boxerAdapterRegistrar2 = default;
        packingWrapperRegistrar2 = default;
    }

    /// <summary>
    /// Fills the slots from offset 4. Offset 4 gets the path and offset 8 its file name without
    /// extension ("/x/resources.pak" gives "resources"). Offsets 12 and 16 get empty strings, and
    /// offset 20 gets a PackingWrapper over the same path. Offset 0 is left untouched.
    /// </summary>
    internal static unsafe CXXCliWrapper* initCXXCliWrapper(CXXCliWrapper* m, string path)
    {
        setString(allocString((NHandle*)((nint)m + 4)), path);
        setString(allocString((NHandle*)((nint)m + 8)), Path.GetFileNameWithoutExtension(path));
        allocString((NHandle*)((nint)m + 12));
        allocString((NHandle*)((nint)m + 16));
        setPackingWrapper(allocPackingWrapper((PackingHandle*)((nint)m + 20)), new PackingWrapper(path));
        return m;
    }

    internal static unsafe FxCCBoxerAdapterManaged* initBoxerAdapterManaged(FxCCBoxerAdapterManaged* m, string path, int value, [MarshalAs(UnmanagedType.U1)] bool flag)
    {
        setString(allocString((NHandle*)((nint)m + 4)), path);
        setInt(allocInt((CppInt*)((nint)m + 8)), value);
        setBool(allocBool((CppBool*)((nint)m + 12)), flag);
        return m;
    }

    /// <summary>
    /// True only when both the listener slot (offset 12) and the progress model slot (offset 16)
    /// hold objects; the listener is checked first.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool hasListenerAndProgressModel(slClassFxCCBoxerListenerCallbackAdapter* m)
    {
        return getCallbackListener((CListenerCallback*)((nint)m + 12)) != null && getProgressModel((ProgressModelHandle*)((nint)m + 16)) != null;
    }

    internal static unsafe FxCCJToken* initJToken(FxCCJToken* m, JToken token)
    {
        setJToken(allocJToken((FxCCJTokenListener*)((nint)m + 4)), token);
        return m;
    }

    internal static unsafe nativeHtmlNode* initHtmlNode(nativeHtmlNode* m, HtmlDocument document)
    {
        setHtmlNode(allocHtmlNode((CMethodCallResult*)((nint)m + 4)), document.DocumentNode);
        return m;
    }

    /// <summary>
    /// Lays out a 16-byte header of four ints, then room for nLength + 1 UTF-16 units including the
    /// terminator. Int 1 is the data length (0 here), int 2 the capacity and int 3 the reference
    /// count, which starts at 1. For nLength 10 that is 16 + 11 * 2 = 38 bytes.
    /// </summary>
    internal static unsafe sBinData* allocateCStringData(int nLength)
    {
        sBinData* data = (sBinData*)@new((uint)(16 + (nLength + 1) * 2));
        if (data == null)
        {
            throwOutOfMemory();
        }
        *(int*)data = 0;
        *((int*)data + 1) = 0;
        *((int*)data + 2) = nLength;
        *((int*)data + 3) = 1;
        return data;
    }

    /// <summary>
    /// A negative reference count marks data that cannot be shared, so its length + 1 characters,
    /// terminator included, go into a new block with count 1. Otherwise the count is raised
    /// atomically and the same block is returned.
    /// </summary>
    internal static unsafe sBinData* cloneCStringData(sBinData* data)
    {
        if (*((int*)data + 3) < 0)
        {
            int length = *((int*)data + 1);
            sBinData* clone = allocateCStringData(length);
            *((int*)clone + 1) = length;
            copyChars((char*)((nint)clone + 16), length + 1, (char*)((nint)data + 16), length + 1);
            return clone;
        }
        Interlocked.Increment(ref *((int*)data + 3));
        return data;
    }

    /// <summary>
    /// m holds the address of the characters, so the header starts 16 bytes before it. The block is
    /// freed once the count drops to zero or below, with the size recomputed from the capacity just
    /// as allocateCStringData computed it.
    /// </summary>
    internal static unsafe void releaseCString(SimpleString* m)
    {
        sBinData* data = (sBinData*)(*(int*)m - 16);
        if (Interlocked.Decrement(ref *((int*)data + 3)) <= 0)
        {
            delete(data, (uint)(16 + (*((int*)data + 2) + 1) * 2));
        }
    }

    /// <summary>
    /// Gives m its own block of capacity nLength by copying min(old length, nLength) + 1
    /// characters, so old length 5 and nLength 3 copy 4; the new header keeps the old length. The
    /// old block is released only after the copy.
    /// </summary>
    internal static unsafe void forkCString(SimpleString* m, int nLength)
    {
        sBinData* oldData = (sBinData*)(*(int*)m - 16);
        int length = *((int*)oldData + 1);
        sBinData* newData = allocateCStringData(nLength);
        int copyLength = (length < nLength ? length : nLength) + 1;
        copyChars((char*)((nint)newData + 16), copyLength, (char*)((nint)oldData + 16), copyLength);
        *((int*)newData + 1) = length;
        releaseCString(m);
        *(int*)m = (int)((nint)newData + 16);
    }

    /// <summary>
    /// Goes ahead only to grow: if the capacity already reaches nLength, or nLength is not
    /// positive, throwOutOfMemory is called. The memmove copies the header and the length + 1
    /// characters, so length and reference count carry over; then the capacity is set to nLength.
    /// </summary>
    internal static unsafe void reallocateCString(SimpleString* m, int nLength)
    {
        sBinData* oldData = (sBinData*)(*(int*)m - 16);
        int allocLength = *((int*)oldData + 2);
        if (allocLength >= nLength || nLength <= 0)
        {
            throwOutOfMemory();
        }
        sBinData* newData = allocateCStringData(nLength);
        memmove(newData, oldData, (uint)(16 + (*((int*)oldData + 1) + 1) * 2));
        *((int*)newData + 2) = nLength;
        delete(oldData, (uint)(16 + (allocLength + 1) * 2));
        *(int*)m = (int)((nint)newData + 16);
    }

    internal static void throwHResult(int hr)
    {
        Marshal.ThrowExceptionForHR(hr);
    }

    /// <summary>
    /// Win32 string tables keep 16 strings per block, each prefixed with its length in UTF-16
    /// units, so id &amp; 15 is the entry's place in its block. For id 35 the loop skips three
    /// entries, moving 2 + length * 2 bytes for each. Past the end, or at a zero-length entry,
    /// there is no string and null is returned.
    /// </summary>
    internal static unsafe StringResourceImage* getStringResourceImage(HINSTANCE__* hInstance, HRSRC__* hResource, uint id)
    {
        void* hGlobal = LoadResource(hInstance, hResource);
        if (hGlobal == null)
        {
            return null;
        }
        byte* ptr = (byte*)LockResource(hGlobal);
        if (ptr == null)
        {
            return null;
        }
        byte* end = ptr + SizeofResource(hInstance, hResource);
        for (uint skip = id & 15; skip > 0 && ptr < end; skip--)
        {
            ptr += 2 + *(ushort*)ptr * 2;
        }
        if (ptr >= end || *(ushort*)ptr == 0)
        {
            return null;
        }
        return (StringResourceImage*)ptr;
    }

    internal static unsafe HINSTANCE__* findResourceInstance(uint id, ushort lang)
    {
        HINSTANCE__* hInstance = (HINSTANCE__*)Marshal.GetHINSTANCE(typeof(Module1).Module);
        if (getStringResourceImage(hInstance, id) != null)
        {
            return hInstance;
        }
        return null;
    }

    /// <summary>
    /// Resource strings carry no terminator, so exactly length characters are copied and the
    /// header's data length, 12 bytes before the characters, is set. Then the terminator is
    /// written. A missing string gives false and leaves m unchanged.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool loadString(cstring* m, HINSTANCE__* hInstance, uint id)
    {
        StringResourceImage* image = getStringResourceImage(hInstance, id);
        if (image == null)
        {
            return false;
        }
        int length = *(ushort*)image;
        char* buffer = getBuffer((SimpleString*)m, length);
        copyChars(buffer, length, (char*)((nint)image + 2), length);
        *(int*)(*(int*)m - 12) = length;
        buffer[length] = '\0';
        return true;
    }

    /// <summary>
    /// Inserts a copy of val at byte address where into a vector {first, last, end} of 4-byte
    /// string pointers. The new element shares val's data through cloneCStringData. The old
    /// elements are moved bitwise, those after where shifted by 4 bytes, so freeing the old storage
    /// releases no string. With 3 elements (12 bytes) and where at index 1, the new string lands at
    /// storage + 4, 8 bytes move to storage + 8, and last becomes storage + 16.
    /// </summary>
    internal static unsafe cstring* emplaceReallocateCString(CStringVector* m, uint where, cstring* val)
    {
        int first = *(int*)m;
        int whereOff = (int)where - first;
        uint usedBytes = (uint)(*(int*)((nint)m + 4) - first);
        uint capacity = calculateCStringGrowth(m, (usedBytes >> 2) + 1);
        cstring* storage = allocateCStrings((CStringAllocator*)m, capacity);
        cstring* ret = (cstring*)((nint)storage + whereOff);
        *(int*)ret = (int)((nint)cloneCStringData((sBinData*)(*(int*)val - 16)) + 16);
        memmove(storage, (void*)first, (uint)whereOff);
        memmove((void*)((nint)ret + 4), (void*)where, usedBytes - (uint)whereOff);
        freeVector((int*)m);
        *(int*)m = (int)storage;
        *(int*)((nint)m + 4) = (int)((nint)storage + usedBytes + 4);
        *(int*)((nint)m + 8) = (int)((nint)storage + capacity * 4);
        return ret;
    }

    internal static unsafe void tidyCellElementBinders(CellElementBinderVector* m)
    {
        destroyCellElementBinders(m, (CellElementBinder**)*(int*)m, (CellElementBinder**)*(int*)((nint)m + 4));
        freeVector((int*)m);
    }

    internal static unsafe void tidyAdapters(AdapterVector* m)
    {
        destroyAdapters(m, (BoxerAdapterBase**)*(int*)m, (BoxerAdapterBase**)*(int*)((nint)m + 4));
        freeVector((int*)m);
    }

    internal static unsafe void tidyHtmlNodes(HtmlNodeVector* m)
    {
        destroyHtmlNodes(m, (nativeHtmlNode**)*(int*)m, (nativeHtmlNode**)*(int*)((nint)m + 4));
        freeVector((int*)m);
    }

    internal static unsafe void tidyJTokens(JTokenVector* m)
    {
        destroyJTokens(m, (FxCCJToken**)*(int*)m, (FxCCJToken**)*(int*)((nint)m + 4));
        freeVector((int*)m);
    }

    // Frees a vector's storage {first, last, end} and zeroes its pointers; storage of 4096 bytes
    // or more came from allocateAligned, with the real block's address 4 bytes before it.
    internal static unsafe void freeVector(int* m)
    {
        // An empty vector (first 0) is left alone, and zeroing all three pointers afterwards makes
        // a second call do nothing. The size is end minus first, so it covers the whole capacity,
        // not only the used part.
        if (*m != 0)
        {
            uint bytes = (uint)(*(m + 2) - *m);
            void* block = (void*)*m;
            if (bytes >= 4096)
            {
                bytes += 35;
                block = (void*)*(int*)((nint)block - 4);
            }
            delete(block, bytes);
            *m = 0;
            *(m + 1) = 0;
            *(m + 2) = 0;
        }
    }
}
