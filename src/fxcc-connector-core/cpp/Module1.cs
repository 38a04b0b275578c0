/*
 * Connects native C++ structures to managed objects. Native structs keep 32-bit GCHandle values at
 * fixed byte offsets, and paired alloc, set, get and free helpers turn those slots into references
 * to managed strings, packing wrappers, HTTP responses, HTML nodes, JSON tokens, forms and
 * listeners. Adapter methods read those slots to forward packing, HTTP, process and callback calls
 * to managed libraries, and they copy results back into natively allocated buffers. The rest is
 * native runtime support: pointer-vector growth and aligned allocation, shared string buffers,
 * string-resource lookup, a reference-counted global lock around encoded exit-callback lists, and
 * the load and unload bookkeeping for each app domain.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Threading;
using System.Web;
using RalmeRex;
using RalmeRex.Connector.Core;
using RalmeRex.Connector.Core.Boxer;
using RalmeRex.Connector.Core.Internals;
using RalmeRex.interfaces;
using RalmeRex.io;
using RalmeRex.log;
using RalmeRex.net.http;
using RalmeRex.process;
using HtmlAgilityPack;
using Newtonsoft.Json.Linq;
using PackingLibrary;

internal partial class Module1
{
    /// <summary>
    /// FixedAddressValueType keeps each of these value-type fields at one address for the life of
    /// the app domain, so native code can hold a raw pointer to it. The two fields of each
    /// registrar type are separate instances.
    /// </summary>
    [FixedAddressValueType]
    internal static BoxerAdapterRegistrar boxerAdapterRegistrar;

    [FixedAddressValueType]
    internal static PackingWrapperRegistrar packingWrapperRegistrar;

    [FixedAddressValueType]
    internal static BoxerAdapterRegistrar boxerAdapterRegistrar2;

    [FixedAddressValueType]
    internal static PackingWrapperRegistrar packingWrapperRegistrar2;

    /// <summary>
    /// Start-up phase flags. The Reset methods further down set each of them back to
    /// ProgressState.NotStarted.
    /// </summary>
    [FixedAddressValueType]
    internal static ProgressState initializedVtables;

    /// <summary>
    /// Set to 1 atomically by DomainUnload through Interlocked.Exchange, so its teardown body runs
    /// at most once until ResetUninitialized clears it again.
    /// </summary>
    [FixedAddressValueType]
    internal static int uninitialized;

    [FixedAddressValueType]
    internal static ProgressState initializedNative;

    /// <summary>
    /// While this stays 0, DomainUnload skips all teardown. ResetInitialized sets it back to 0.
    /// </summary>
    [FixedAddressValueType]
    internal static int initialized;

    [FixedAddressValueType]
    internal static ProgressState initializedPerProcess;

    [FixedAddressValueType]
    internal static bool isEntered;

    [FixedAddressValueType]
    internal static ProgressState initializedPerAppDomain;

    /// <summary>
    /// Encoded pointer one slot past the last callback in this app domain's exit list. It is paired
    /// with __onexitbegin_app_domain and __exit_list_size_app_domain, and it is always written
    /// through EncodePointer.
    /// </summary>
    [FixedAddressValueType]
    internal static unsafe void** __onexitend_app_domain;

    /// <summary>
    /// Raw form of the GCHandle to the object that GlobalLock monitors. Null means that no lock is
    /// allocated.
    /// </summary>
    [FixedAddressValueType]
    internal static unsafe void* lockHandle;

    /// <summary>
    /// Number of AllocGlobalLock calls not yet matched by DeallocGlobalLock. The lock handle is
    /// freed when the count returns to 0.
    /// </summary>
    [FixedAddressValueType]
    internal static int lockRefCount;

    /// <summary>
    /// Capacity of the app-domain exit list, counted in 4-byte entries. _initatexit_app_domain sets
    /// it to 32 for its 128-byte block.
    /// </summary>
    [FixedAddressValueType]
    internal static uint __exit_list_size_app_domain;

    /// <summary>
    /// Encoded pointer to the first entry of the app-domain exit list. It must go through
    /// DecodePointer before it is dereferenced.
    /// </summary>
    [FixedAddressValueType]
    internal static unsafe void** __onexitbegin_app_domain;

    /// <summary>
    /// The wrapper passed as m stores GCHandle slots at byte offsets 4 (path), 8 (resource name),
    /// 12 (last operation), 16 (last file name) and 20 (packing wrapper), inside the 28-byte block
    /// that createBoxerAdapter allocates. This method reads the offset 4 slot.
    /// </summary>
    internal static unsafe string getPath(CXXCliWrapper* m)
    {
        return getString((NHandle*)((nint)m + 4));
    }

    /// <summary>
    /// Reads the string handle at offset 8. writeIndex also reads this slot for its error log.
    /// </summary>
    internal static unsafe string getResourceName(CXXCliWrapper* m)
    {
        return getString((NHandle*)((nint)m + 8));
    }

    /// <summary>
    /// Records the operation name in the offset 12 slot and reports success without calling the
    /// packing wrapper.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool checkAndTransformIndex(CXXCliWrapper* m)
    {
        setString((NHandle*)((nint)m + 12), "checkAndTransformIndex");
        return true;
    }

    /// <summary>
    /// Stores the operation name and the path in the diagnostic slots first, so a later failure log
    /// names the file being handled. It then passes the wrapper an unmanaged ANSI copy of the path.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool addElement(CXXCliWrapper* m, string path)
    {
        setString((NHandle*)((nint)m + 12), "addElement(path)");
        setString((NHandle*)((nint)m + 16), path);
        // StringToHGlobalAnsi allocates unmanaged memory holding a null-terminated ANSI copy. Only
        // its raw pointer reaches AddElement.
        IntPtr ansiPath = Marshal.StringToHGlobalAnsi(path);
        return getPackingWrapper((PackingHandle*)((nint)m + 20)).AddElement(ansiPath.ToPointer(), true);
    }

    /// <summary>
    /// Unlike the one-argument overload, this one records the element name, not the path, in the
    /// offset 16 slot. Both strings are converted to unmanaged ANSI copies before AddElement runs.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool addElement(CXXCliWrapper* m, string path, string name)
    {
        setString((NHandle*)((nint)m + 12), "addElement(path, name)");
        setString((NHandle*)((nint)m + 16), name);
        IntPtr ansiPath;
        IntPtr ansiName = Marshal.StringToHGlobalAnsi(name);
        ansiPath = Marshal.StringToHGlobalAnsi(path);
        return getPackingWrapper((PackingHandle*)((nint)m + 20)).AddElement(ansiPath.ToPointer(), ansiName.ToPointer(), true);
    }

    /// <summary>
    /// Only the operation slot is updated here. The offset 16 slot keeps whichever file name was
    /// recorded last.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool removeElement(CXXCliWrapper* m, string name)
    {
        setString((NHandle*)((nint)m + 12), "removeElement(name)");
        IntPtr ansiName = Marshal.StringToHGlobalAnsi(name);
        return getPackingWrapper((PackingHandle*)((nint)m + 20)).RemoveFile(ansiName.ToPointer());
    }

    /// <summary>
    /// HandleProcessCorruptedStateExceptions allows the catch block below to see an
    /// AccessViolationException raised inside native packing code. The exception is logged with the
    /// adapter's diagnostic slots and then thrown again.
    /// </summary>
    [HandleProcessCorruptedStateExceptions]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool writeIndex(CXXCliWrapper* m)
    {
        CXXCliWrapper* lastOperation;
        byte flag;
        try
        {
            // The pointer to offset 12 is kept under the wrapper type and cast back to NHandle for
            // each setString call. Both calls write the same slot, so only "writeIndex()" remains
            // recorded.
            lastOperation = (CXXCliWrapper*)((nint)m + 12);
            setString((NHandle*)lastOperation, "OptimizePack()");
            setString((NHandle*)lastOperation, "writeIndex()");
            // The result of WriteIndex is carried as a byte across the try block and turned back
            // into a bool on return.
            flag = (byte)(getPackingWrapper((PackingHandle*)((nint)m + 20)).WriteIndex() ? 1 : 0);
        }
        catch (AccessViolationException ave)
        {
            // The first log line records the resource name (offset 8) and the last file name
            // (offset 16). The second passes the last operation (offset 12) together with the
            // exception.
            FxLog.log(FxLogLevel.Error, string.Format("FxCCBoxerAdapter::writeIndex. resourceName: {0}, lastFileName: {1}", (object)getString((NHandle*)((nint)m + 8)), (object)getString((NHandle*)((nint)m + 16))));
            FxLog.log("FxCCBoxerAdapter", getString((NHandle*)((nint)m + 12)), ave);
            throw ave;
        }

        return flag != 0;
    }

    /// <summary>
    /// Records the operation name, then calls FinalizeCommander on the wrapper held at offset 20.
    /// </summary>
    internal static unsafe void finalizeCommander(CXXCliWrapper* m)
    {
        setString((NHandle*)((nint)m + 12), "finalizeCommander()");
        getPackingWrapper((PackingHandle*)((nint)m + 20)).FinalizeCommander();
    }

    /// <summary>
    /// Every get helper follows the same pattern: the first 4 bytes at m hold a GCHandle value,
    /// which is widened to IntPtr, turned back into a GCHandle and cast to the expected type. This
    /// unboxing cast throws if the target is still the null that allocBool stores, or if it holds a
    /// non-bool value.
    /// </summary>
    [SecuritySafeCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool getBool(CppBool* m)
    {
        IntPtr ip = new IntPtr(*(int*)m);
        GCHandle gch = (GCHandle)ip;
        return (bool)gch.Target;
    }

    [SecuritySafeCritical]
    internal static unsafe int getInt(CppInt* m)
    {
        // Unboxes the handle target as an int. A null target or one of another type makes the cast
        // throw.
        IntPtr ip = new IntPtr(*(int*)m);
        GCHandle gch = (GCHandle)ip;
        return (int)gch.Target;
    }

    /// <summary>
    /// Reference cast of the handle target. A null target yields null, which makes the adapter
    /// methods above fail on their member call.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe PackingWrapper getPackingWrapper(PackingHandle* m)
    {
        IntPtr ip = new IntPtr(*(int*)m);
        GCHandle gch = (GCHandle)ip;
        return (PackingWrapper)gch.Target;
    }

    [SecuritySafeCritical]
    internal static unsafe string getString(NHandle* m)
    {
        IntPtr ip = new IntPtr(*(int*)m);
        GCHandle gch = (GCHandle)ip;
        return (string)gch.Target;
    }

    /// <summary>
    /// Replaces the target of the existing handle instead of allocating a new one, so the 32-bit
    /// value in the slot stays the same. allocString must already have filled the slot.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe NHandle* setString(NHandle* m, string t)
    {
        IntPtr ip = new IntPtr(*(int*)m);
        GCHandle gch = (GCHandle)ip;
        gch.Target = t;
        return m;
    }

    /// <summary>
    /// Win32 counterpart of EncodePointer. The exit-list pointers are stored encoded and are
    /// decoded here before any arithmetic or dereference.
    /// </summary>
    [DllImport("KERNEL32.dll")]
    [SecurityCritical]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* DecodePointer(void* _Ptr);

    /// <summary>
    /// Obscures a pointer value before it is stored in the exit-list globals. DecodePointer
    /// recovers the value.
    /// </summary>
    [DllImport("KERNEL32.dll")]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SuppressUnmanagedCodeSecurity]
    [SecurityCritical]
    public static extern unsafe void* EncodePointer(void* _Ptr);

    /// <summary>
    /// Bounded copy. A zero source size returns 0 at once, even when either pointer is null.
    /// Otherwise a null pointer yields 22, and a destination smaller than the source yields 34.
    /// Each error code is also written to errno and reported through _invalid_parameter_noinfo.
    /// </summary>
    internal static unsafe int memmove_s(void* _Destination, uint _DestinationSize, void* _Source, uint _SourceSize)
    {
        if (_SourceSize != 0U)
        {
            if (_Destination == null)
            {
                *_errno() = 22;
                _invalid_parameter_noinfo();
                return 22;
            }

            if (_Source == null)
            {
                *_errno() = 22;
                _invalid_parameter_noinfo();
                return 22;
            }

            // Checked only after both null tests. For example, a destination of 8 bytes and a
            // source of 10 bytes returns 34 and copies nothing.
            if (_DestinationSize < _SourceSize)
            {
                *_errno() = 34;
                _invalid_parameter_noinfo();
                return 34;
            }

            // memmove allows the source and destination ranges to overlap.
            memmove(_Destination, _Source, _SourceSize);
        }

        return 0;
    }

    /// <summary>
    /// Writes the 32-bit code into the first field and returns the same pointer, so the call can be
    /// chained.
    /// </summary>
    internal static unsafe HRESULT* initHResult(HRESULT* m, int hr)
    {
        *(int*)m = hr;
        return m;
    }

    /// <summary>
    /// Win32 string tables store strings in blocks of sixteen, so the block name is (id &gt;&gt; 4)
    /// + 1. For example, id 35 gives 2 + 1 = 3. Type 6 is the string-table resource type. Returns
    /// null when no such block exists; otherwise an overload finds the entry within the block.
    /// </summary>
    internal static unsafe StringResourceImage* getStringResourceImage(HINSTANCE__* hInstance, uint id)
    {
        HRSRC__* rsrc = FindResourceW(hInstance, (char*)(ushort)((id >> 4) + 1U), (char*)6);
        if (rsrc == null)
        {
            return null;
        }
        return getStringResourceImage(hInstance, rsrc, id);
    }

    /// <summary>
    /// Puts destroyRegistrars on the managed at-exit list through _atexit_m, so it runs during
    /// module shutdown.
    /// </summary>
    internal static unsafe void registerExitHandler()
    {
        _atexit_m((delegate*<void>)(&destroyRegistrars));
    }

    /// <summary>
    /// Sets ints 0, 1 and 2 (bytes 0–11) to 0, int 3 (bytes 12–15) to 2, and the shorts at bytes 16
    /// and 18 to 0. Returns m so the call can be chained.
    /// </summary>
    internal static unsafe NativeHeader* initNativeHeader(NativeHeader* m)
    {
        *((int*)m + 0) = 0;
        *((int*)m + 3) = 2;
        *((int*)m + 1) = 0;
        *((int*)m + 2) = 0;
        *((short*)m + 8) = 0;
        *((short*)m + 9) = 0;
        return m;
    }

    /// <summary>
    /// Copies wide characters into a buffer of nDestLength characters. A source length of -1 means
    /// the length is measured here and includes the terminator. wmemcpy_s result codes are turned
    /// into HRESULT exceptions.
    /// </summary>
    internal static unsafe void copyChars(char* pszDest, int nDestLength, char* pszSrc, int nSrcLength)
    {
        if (nSrcLength == -1)
        {
            char* ptr;
            int num;
            // A null source counts as an empty string, so nSrcLength becomes 1 below.
            if (pszSrc == null)
            {
                num = 0;
            }
            else
            {
                ptr = pszSrc;
                if (*(short*)pszSrc != 0)
                {
                    do
                    {
                        ptr++;
                    }
                    while (*(short*)ptr != 0);
                }

                // Pointer subtraction on char* gives a count of characters, not bytes.
                num = (int)(ptr - pszSrc);
            }

            // Adds one so the null terminator is copied too. For example, "abc" scans to 3 and
            // copies 4 characters.
            nSrcLength = num + 1;
        }

        // Results 0 and 80 return normally. Result 12 throws the HRESULT that throwOutOfMemory
        // also uses. Results 22 and 34 throw the HRESULT that getBuffer uses for a negative
        // length.
        switch (wmemcpy_s(pszDest, (uint)nDestLength, pszSrc, (uint)nSrcLength))
        {
            case 0:
            case 80:
                return;
            case 12:
                throwHResult(-2147024882);
                // Reached only if the preceding throwHResult returns. In that case the
                // invalid-argument HRESULT is tried next.
                throwHResult(-2147024809);
                break;
            case 22:
            case 34:
                throwHResult(-2147024809);
                break;
        }

        // Any wmemcpy_s result not listed in the switch falls through to this general failure
        // HRESULT.
        throwHResult(-2147467259);
    }

    internal static void emptyInitializer()
    {
    }

    internal static unsafe void destroyNativeMethod(native_method* m)
    {
    }

    /// <summary>
    /// Turns the text of the HTML node at offset 4 into bytes. The text is trimmed, the two SE-TEXT
    /// comment markers are removed, HTML entities are decoded, and the result is Base64-decoded and
    /// copied into a native ByteBuffer.
    /// </summary>
    internal static unsafe ByteBuffer* innerTextToNative(nativeHtmlNode* m)
    {
        string text = getHtmlNode((CMethodCallResult*)((nint)m + 4)).InnerText.Trim();
        string replacement = "";
        // Each marker is replaced with an empty string. Text outside the markers is kept.
        text = text.Replace("<!-- SE-TEXT { -->", replacement).Replace("<!-- } SE-TEXT -->", replacement);
        text = HttpUtility.HtmlDecode(text);
        // Convert.FromBase64String throws FormatException if the cleaned text is not valid Base64.
        return FxCCHelper.toNative(Convert.FromBase64String(text));
    }

    /// <summary>
    /// Decodes the trimmed inner HTML of the node straight from Base64. There is no marker removal
    /// or entity decoding, unlike innerTextToNative.
    /// </summary>
    internal static unsafe ByteBuffer* innerHtmlToNative(nativeHtmlNode* m)
    {
        return FxCCHelper.toNative(Convert.FromBase64String(getHtmlNode((CMethodCallResult*)((nint)m + 4)).InnerHtml.Trim()));
    }

    /// <summary>
    /// The FxHttpResponse handle sits at offset 4 of the adapter. Returns 0 instead of reading
    /// ResponseData when hasResponseData reports nothing.
    /// </summary>
    internal static unsafe int responseDataLength(FxCCHttpResponseAdapter* m)
    {
        FxCCHttpResponseAdapter* t = (FxCCHttpResponseAdapter*)((nint)m + 4);
        int ret;
        if (getHttpResponse((native_http_response*)t).hasResponseData())
        {
            ret = getHttpResponse((native_http_response*)t).ResponseData.Length;
        }
        else
        {
            ret = 0;
        }

        return ret;
    }

    /// <summary>
    /// Copies the raw response bytes into a new native ByteBuffer. Returns null when there is no
    /// response data.
    /// </summary>
    internal static unsafe ByteBuffer* responseData(FxCCHttpResponseAdapter* m)
    {
        FxCCHttpResponseAdapter* t = (FxCCHttpResponseAdapter*)((nint)m + 4);
        if (getHttpResponse((native_http_response*)t).hasResponseData())
        {
            return FxCCHelper.toNative(getHttpResponse((native_http_response*)t).ResponseData);
        }
        return null;
    }

    /// <summary>
    /// Same guard as responseData, but the copied bytes come from responseDataFromBase64 on the
    /// managed response.
    /// </summary>
    internal static unsafe ByteBuffer* responseDataFromBase64(FxCCHttpResponseAdapter* m)
    {
        FxCCHttpResponseAdapter* t = (FxCCHttpResponseAdapter*)((nint)m + 4);
        if (getHttpResponse((native_http_response*)t).hasResponseData())
        {
            return FxCCHelper.toNative(getHttpResponse((native_http_response*)t).responseDataFromBase64());
        }
        return null;
    }

    /// <summary>
    /// Parses the response as JSON and wraps the token in a 24-byte native block. Returns null both
    /// when there is no data and when responseJson yields null.
    /// </summary>
    internal static unsafe JTokenBase* responseJson(FxCCHttpResponseAdapter* m)
    {
        FxCCHttpResponseAdapter* t = (FxCCHttpResponseAdapter*)((nint)m + 4);
        if (getHttpResponse((native_http_response*)t).hasResponseData())
        {
            JToken token = getHttpResponse((native_http_response*)t).responseJson();
            if (token == null)
            {
                return null;
            }

            // @new may return null, in which case no wrapper is built and null is returned.
            FxCCJToken* wjt = (FxCCJToken*)@new(24);
            FxCCJToken* ret;
            bool constructed = false;
            try
            {
                if (wjt != null)
                {
                    ret = initJToken(wjt, token);
                }
                else
                {
                    ret = null;
                }
                // Set only after initJToken returns. If that call throws, the finally block sees
                // false and releases the 24 bytes before the exception continues.
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    delete((void*)wjt, 24);
                }
            }
            return (JTokenBase*)ret;
        }
        return null;
    }

    /// <summary>
    /// Same allocate-and-guard pattern as responseJson. The parsed HtmlDocument is wrapped in a
    /// 24-byte nativeHtmlNode.
    /// </summary>
    internal static unsafe HtmlNodeBase* responseHtml(FxCCHttpResponseAdapter* m)
    {
        FxCCHttpResponseAdapter* t = (FxCCHttpResponseAdapter*)((nint)m + 4);
        if (getHttpResponse((native_http_response*)t).hasResponseData())
        {
            HtmlDocument document = getHttpResponse((native_http_response*)t).responseHtml();
            if (document == null)
            {
                return null;
            }

            nativeHtmlNode* whn = (nativeHtmlNode*)@new(24);
            nativeHtmlNode* ret;
            bool constructed = false;
            try
            {
                if (whn != null)
                {
                    ret = initHtmlNode(whn, document);
                }
                else
                {
                    ret = null;
                }
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    delete((void*)whn, 24);
                }
            }
            return (HtmlNodeBase*)ret;
        }
        return null;
    }

    /// <summary>
    /// Converts the native string vector to a managed collection and passes it to
    /// FxFileHelper.deleteFile. The receiver m is not read.
    /// </summary>
    internal static unsafe void deleteFiles(FxCCFileHandler* m, CStringVector* files)
    {
        FxFileHelper.deleteFile((ICollection<string>)FxCCHelper.toCLR(files));
    }

    /// <summary>
    /// Each process-controller method ignores its receiver and forwards to a static managed helper,
    /// returning the helper's result where there is one.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool isAlive(FxCCProcessController* m)
    {
        return FxProcessChildController.alive();
    }

    internal static unsafe void executeHostProcess(FxCCProcessController* m)
    {
        FxProcess.executeHostProcess();
    }

    internal static unsafe int getCurrentProcessId(FxCCProcessController* m)
    {
        return FxProcessChildController.getCurrentProcessId();
    }

    internal static unsafe void killCurrentObject(FxCCProcessController* m)
    {
        FxProcessDeduplicator.currentObjectKill();
    }

    internal static unsafe int numOfChildProcesses(FxCCProcessController* m)
    {
        return FxProcessChildController.numOfChildProcesses();
    }

    internal static unsafe void executeMemreduct(FxCCProcessController* m)
    {
        FxProcess.executeMemreduct();
    }

    internal static unsafe void executeEat(FxCCProcessController* m)
    {
        FxProcess.executeEat();
    }

    /// <summary>
    /// The managed listener is held in the GCHandle slot at offset 4 of the native listener. Both
    /// counters are passed through unchanged.
    /// </summary>
    internal static unsafe void onProgress(FxCCCallbackMessageListener* m, long current, long total)
    {
        getCallbackListener((CListenerCallback*)((nint)m + 4)).onProgress(current, total);
    }

    /// <summary>
    /// Blocks the calling thread for the given number of milliseconds. The receiver is not read.
    /// </summary>
    internal static unsafe void sleepMillis(FxCCCallbackMessageListener* m, int millis)
    {
        Thread.Sleep(millis);
    }

    /// <summary>
    /// Copies length bytes into a managed array, decodes them as UTF-8, parses the text with
    /// FxJson, and wraps the token in a new 24-byte native block. That block is freed only if
    /// construction throws.
    /// </summary>
    internal static unsafe JTokenBase* parseJson(FxCCUtility* m, byte* buffer, int length)
    {
        byte[] clrBytes = FxCCHelper.toCLR(buffer, length);
        JToken token = FxJson.parse(Encoding.UTF8.GetString(clrBytes));
        FxCCJToken* wjt = (FxCCJToken*)@new(24);
        FxCCJToken* ret;
        bool constructed = false;
        try
        {
            if (wjt != null)
            {
                ret = initJToken(wjt, token);
            }
            else
            {
                ret = null;
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete((void*)wjt, 24);
            }
        }
        return (JTokenBase*)ret;
    }

    /// <summary>
    /// Forwards to FxProcess.createCurrentProcessShortcut with true. The receiver is not read.
    /// </summary>
    internal static unsafe void createShortcut(FxCCUtility* m)
    {
        FxProcess.createCurrentProcessShortcut(true);
    }

    /// <summary>
    /// Always reports that the native adapter is not supported. createBoxerAdapter below still
    /// builds one when it is called.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool isBoxerAdapterSupported(slClassFxCCBoxerAdapter* m)
    {
        return false;
    }

    /// <summary>
    /// Allocates the 28-byte wrapper whose slot offsets are listed at getPath. It is initialized
    /// with the name in the descriptor's string slot at offset 12. If initialization throws, the
    /// flag stays false and the block is deleted.
    /// </summary>
    internal static unsafe BoxerAdapterBase* createBoxerAdapter(slClassFxCCBoxerAdapter* m)
    {
        CXXCliWrapper* adapter = (CXXCliWrapper*)@new(28);
        bool constructed = false;
        CXXCliWrapper* ret;
        try
        {
            if (adapter != null)
            {
                ret = initCXXCliWrapper(adapter, getString((NHandle*)((nint)m + 12)));
            }
            else
            {
                ret = null;
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete((void*)adapter, 28);
            }
        }
        return (BoxerAdapterBase*)ret;
    }

    /// <summary>
    /// Always reports that the managed adapter is supported.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool isManagedBoxerAdapterSupported(slClassFxCCBoxerAdapterManaged* m)
    {
        return true;
    }

    /// <summary>
    /// Besides the name at offset 12, passes the int at byte offset 16 and treats the byte at
    /// offset 20 as a bool (any non-zero value is true). The construction guard is the same as in
    /// createBoxerAdapter.
    /// </summary>
    internal static unsafe BoxerAdapterBase* createManagedBoxerAdapter(slClassFxCCBoxerAdapterManaged* m)
    {
        FxCCBoxerAdapterManaged* adapter = (FxCCBoxerAdapterManaged*)@new(28);
        bool constructed = false;
        FxCCBoxerAdapterManaged* ret;
        try
        {
            if (adapter != null)
            {
                ret = initBoxerAdapterManaged(adapter, getString((NHandle*)((nint)m + 12)), *((int*)m + 4), *(byte*)((nint)m + 20) != 0);
            }
            else
            {
                ret = null;
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete((void*)adapter, 28);
            }
        }
        return (BoxerAdapterBase*)ret;
    }

    /// <summary>
    /// Initializes the progress model held at offset 16 first. The result comes from
    /// hasListenerAndProgressModel, not from the initialization.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool initializeListenerCallbackAdapter(slClassFxCCBoxerListenerCallbackAdapter* m)
    {
        getProgressModel((ProgressModelHandle*)((nint)m + 16)).initialize();
        return hasListenerAndProgressModel(m);
    }

    /// <summary>
    /// Frees the GCHandle for the string list at offset 4 and zeroes that slot.
    /// </summary>
    internal static unsafe void disposeStringListListener(FxCCStringListListener* m)
    {
        freeStringList((NListListener*)((nint)m + 4));
    }

    /// <summary>
    /// getProgressModel and getProgressModelConst do the same thing: both read the slot and cast
    /// its target.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe FxCCBoxerProgressModel getProgressModel(ProgressModelHandle* m)
    {
        IntPtr ip = new IntPtr(*(int*)m);
        GCHandle gch = (GCHandle)ip;
        return (FxCCBoxerProgressModel)gch.Target;
    }

    [SecuritySafeCritical]
    internal static unsafe FxCCBoxerProgressModel getProgressModelConst(ProgressModelHandle* m)
    {
        IntPtr ip = new IntPtr(*(int*)m);
        GCHandle gch = (GCHandle)ip;
        return (FxCCBoxerProgressModel)gch.Target;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe ProgressModelHandle* setProgressModel(ProgressModelHandle* m, FxCCBoxerProgressModel t)
    {
        IntPtr ip = new IntPtr(*(int*)m);
        GCHandle gch = (GCHandle)ip;
        gch.Target = t;
        return m;
    }

    /// <summary>
    /// Every free helper releases the GCHandle and writes 0 into the slot, so the slot no longer
    /// refers to a released handle.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void freeProgressModel(ProgressModelHandle* m)
    {
        IntPtr ip = new IntPtr(*(int*)m);
        GCHandle gch = (GCHandle)ip;
        gch.Free();
        *(int*)m = 0;
    }

    /// <summary>
    /// Every alloc helper creates a normal handle with a null target and stores it through ToInt32.
    /// This is why all slots are 4 bytes and read back with *(int*).
    /// </summary>
    [SecuritySafeCritical]
    [DebuggerStepThrough]
    internal static unsafe ProgressModelHandle* allocProgressModel(ProgressModelHandle* m)
    {
        IntPtr ip = (IntPtr)GCHandle.Alloc(null);
        *(int*)m = ip.ToInt32();
        return m;
    }

    /// <summary>
    /// Delegates to tidyCellElementBinders, which releases the vector's storage.
    /// </summary>
    internal static unsafe void destroyCellElementBinderVector(CellElementBinderVector* m)
    {
        tidyCellElementBinders(m);
    }

    /// <summary>
    /// Casts the handle target to DirectoryInfo. A null target gives null.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe DirectoryInfo getDirectory(DirectoryHandle* m)
    {
        IntPtr ip = new IntPtr(*(int*)m);
        GCHandle gch = (GCHandle)ip;
        return (DirectoryInfo)gch.Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void freeDirectory(DirectoryHandle* m)
    {
        IntPtr ip = new IntPtr(*(int*)m);
        GCHandle gch = (GCHandle)ip;
        gch.Free();
        *(int*)m = 0;
    }

    /// <summary>
    /// Delegates to tidyAdapters for the adapter pointer vector.
    /// </summary>
    internal static unsafe void destroyAdapterVector(AdapterVector* m)
    {
        tidyAdapters(m);
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe CppBool* setBool(CppBool* m, [MarshalAs(UnmanagedType.U1)] bool t)
    {
        IntPtr ip = new IntPtr(*(int*)m);
        GCHandle gch = (GCHandle)ip;
        gch.Target = t;
        return m;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void freeBool(CppBool* m)
    {
        IntPtr ip = new IntPtr(*(int*)m);
        GCHandle gch = (GCHandle)ip;
        gch.Free();
        *(int*)m = 0;
    }

    [SecuritySafeCritical]
    [DebuggerStepThrough]
    internal static unsafe CppBool* allocBool(CppBool* m)
    {
        IntPtr ip = (IntPtr)GCHandle.Alloc(null);
        *(int*)m = ip.ToInt32();
        return m;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe CppInt* setInt(CppInt* m, int t)
    {
        IntPtr ip = new IntPtr(*(int*)m);
        GCHandle gch = (GCHandle)ip;
        gch.Target = t;
        return m;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void freeInt(CppInt* m)
    {
        IntPtr ip = new IntPtr(*(int*)m);
        GCHandle gch = (GCHandle)ip;
        gch.Free();
        *(int*)m = 0;
    }

    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static unsafe CppInt* allocInt(CppInt* m)
    {
        IntPtr ip = (IntPtr)GCHandle.Alloc(null);
        *(int*)m = ip.ToInt32();
        return m;
    }

    /// <summary>
    /// Reads the receiver object through the handle slot. A null target gives null.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe FxCCBoxerAdapterNativeReceiver getReceiver(NativeReference* m)
    {
        IntPtr ip = new IntPtr(*(int*)m);
        GCHandle gch = (GCHandle)ip;
        return (FxCCBoxerAdapterNativeReceiver)gch.Target;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe NativeReference* setReceiver(NativeReference* m, FxCCBoxerAdapterNativeReceiver t)
    {
        IntPtr ip = new IntPtr(*(int*)m);
        GCHandle gch = (GCHandle)ip;
        gch.Target = t;
        return m;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void freeReceiver(NativeReference* m)
    {
        IntPtr ip = new IntPtr(*(int*)m);
        GCHandle gch = (GCHandle)ip;
        gch.Free();
        *(int*)m = 0;
    }

    [SecuritySafeCritical]
    [DebuggerStepThrough]
    internal static unsafe NativeReference* allocReceiver(NativeReference* m)
    {
        IntPtr ip = (IntPtr)GCHandle.Alloc(null);
        *(int*)m = ip.ToInt32();
        return m;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe PackingHandle* setPackingWrapper(PackingHandle* m, PackingWrapper t)
    {
        IntPtr ip = new IntPtr(*(int*)m);
        GCHandle gch = (GCHandle)ip;
        gch.Target = t;
        return m;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void freePackingWrapper(PackingHandle* m)
    {
        IntPtr ip = new IntPtr(*(int*)m);
        GCHandle gch = (GCHandle)ip;
        gch.Free();
        *(int*)m = 0;
    }

    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static unsafe PackingHandle* allocPackingWrapper(PackingHandle* m)
    {
        IntPtr ip = (IntPtr)GCHandle.Alloc(null);
        *(int*)m = ip.ToInt32();
        return m;
    }

    /// <summary>
    /// Releases the string handle. DestructLanguageSupport uses this for the message slot of
    /// LanguageSupport.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void freeString(NHandle* m)
    {
        IntPtr ip = new IntPtr(*(int*)m);
        GCHandle gch = (GCHandle)ip;
        gch.Free();
        *(int*)m = 0;
    }

    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static unsafe NHandle* allocString(NHandle* m)
    {
        IntPtr ip = (IntPtr)GCHandle.Alloc(null);
        *(int*)m = ip.ToInt32();
        return m;
    }

    /// <summary>
    /// getStringList and getStringListConst read the same slot. A null target gives null.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe List<string> getStringList(NListListener* m)
    {
        IntPtr ip = new IntPtr(*(int*)m);
        GCHandle gch = (GCHandle)ip;
        return (List<string>)gch.Target;
    }

    [SecuritySafeCritical]
    internal static unsafe List<string> getStringListConst(NListListener* m)
    {
        IntPtr ip = new IntPtr(*(int*)m);
        GCHandle gch = (GCHandle)ip;
        return (List<string>)gch.Target;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe NListListener* setStringList(NListListener* m, List<string> t)
    {
        IntPtr ip = new IntPtr(*(int*)m);
        GCHandle gch = (GCHandle)ip;
        gch.Target = t;
        return m;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void freeStringList(NListListener* m)
    {
        IntPtr ip = new IntPtr(*(int*)m);
        GCHandle gch = (GCHandle)ip;
        gch.Free();
        *(int*)m = 0;
    }

    [SecuritySafeCritical]
    [DebuggerStepThrough]
    internal static unsafe NListListener* allocStringList(NListListener* m)
    {
        IntPtr ip = (IntPtr)GCHandle.Alloc(null);
        *(int*)m = ip.ToInt32();
        return m;
    }

    /// <summary>
    /// Casts the target to IFxCallbackMessageListener. onProgress calls through this with no null
    /// check.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe IFxCallbackMessageListener getCallbackListener(CListenerCallback* m)
    {
        IntPtr ip = new IntPtr(*(int*)m);
        GCHandle gch = (GCHandle)ip;
        return (IFxCallbackMessageListener)gch.Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe CListenerCallback* setCallbackListener(CListenerCallback* m, IFxCallbackMessageListener t)
    {
        IntPtr ip = new IntPtr(*(int*)m);
        GCHandle gch = (GCHandle)ip;
        gch.Target = t;
        return m;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void freeCallbackListener(CListenerCallback* m)
    {
        IntPtr ip = new IntPtr(*(int*)m);
        GCHandle gch = (GCHandle)ip;
        gch.Free();
        *(int*)m = 0;
    }

    [SecuritySafeCritical]
    [DebuggerStepThrough]
    internal static unsafe CListenerCallback* allocCallbackListener(CListenerCallback* m)
    {
        IntPtr ip = (IntPtr)GCHandle.Alloc(null);
        *(int*)m = ip.ToInt32();
        return m;
    }

    /// <summary>
    /// Returns the Windows Forms form held in the slot, or null if none was set.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe System.Windows.Forms.Form getForm(NWindowsForm* m)
    {
        IntPtr ip = new IntPtr(*(int*)m);
        GCHandle gch = (GCHandle)ip;
        return (System.Windows.Forms.Form)gch.Target;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe NWindowsForm* setForm(NWindowsForm* m, System.Windows.Forms.Form t)
    {
        IntPtr ip = new IntPtr(*(int*)m);
        GCHandle gch = (GCHandle)ip;
        gch.Target = t;
        return m;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void freeForm(NWindowsForm* m)
    {
        IntPtr ip = new IntPtr(*(int*)m);
        GCHandle gch = (GCHandle)ip;
        gch.Free();
        *(int*)m = 0;
    }

    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static unsafe NWindowsForm* allocForm(NWindowsForm* m)
    {
        IntPtr ip = (IntPtr)GCHandle.Alloc(null);
        *(int*)m = ip.ToInt32();
        return m;
    }

    /// <summary>
    /// The request and response helpers below use the same slot layout. The response slot is what
    /// the response adapter methods reach at offset 4.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe FxHttpRequest getHttpRequest(native_http_request* m)
    {
        IntPtr ip = new IntPtr(*(int*)m);
        GCHandle gch = (GCHandle)ip;
        return (FxHttpRequest)gch.Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe native_http_request* setHttpRequest(native_http_request* m, FxHttpRequest t)
    {
        IntPtr ip = new IntPtr(*(int*)m);
        GCHandle gch = (GCHandle)ip;
        gch.Target = t;
        return m;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void freeHttpRequest(native_http_request* m)
    {
        IntPtr ip = new IntPtr(*(int*)m);
        GCHandle gch = (GCHandle)ip;
        gch.Free();
        *(int*)m = 0;
    }

    [SecuritySafeCritical]
    [DebuggerStepThrough]
    internal static unsafe native_http_request* allocHttpRequest(native_http_request* m)
    {
        IntPtr ip = (IntPtr)GCHandle.Alloc(null);
        *(int*)m = ip.ToInt32();
        return m;
    }

    /// <summary>
    /// Reads the managed response that responseDataLength, responseData, responseJson and
    /// responseHtml rely on.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe FxHttpResponse getHttpResponse(native_http_response* m)
    {
        IntPtr ip = new IntPtr(*(int*)m);
        GCHandle gch = (GCHandle)ip;
        return (FxHttpResponse)gch.Target;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe native_http_response* setHttpResponse(native_http_response* m, FxHttpResponse t)
    {
        IntPtr ip = new IntPtr(*(int*)m);
        GCHandle gch = (GCHandle)ip;
        gch.Target = t;
        return m;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void freeHttpResponse(native_http_response* m)
    {
        IntPtr ip = new IntPtr(*(int*)m);
        GCHandle gch = (GCHandle)ip;
        gch.Free();
        *(int*)m = 0;
    }

    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static unsafe native_http_response* allocHttpResponse(native_http_response* m)
    {
        IntPtr ip = (IntPtr)GCHandle.Alloc(null);
        *(int*)m = ip.ToInt32();
        return m;
    }

    /// <summary>
    /// Delegates to tidyHtmlNodes for the native HTML node vector.
    /// </summary>
    internal static unsafe void destroyHtmlNodeVector(HtmlNodeVector* m)
    {
        tidyHtmlNodes(m);
    }

    /// <summary>
    /// The innerText and innerHtml converters read this slot at offset 4 of a nativeHtmlNode.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe HtmlNode getHtmlNode(CMethodCallResult* m)
    {
        IntPtr ip = new IntPtr(*(int*)m);
        GCHandle gch = (GCHandle)ip;
        return (HtmlNode)gch.Target;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe CMethodCallResult* setHtmlNode(CMethodCallResult* m, HtmlNode t)
    {
        IntPtr ip = new IntPtr(*(int*)m);
        GCHandle gch = (GCHandle)ip;
        gch.Target = t;
        return m;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void freeHtmlNode(CMethodCallResult* m)
    {
        IntPtr ip = new IntPtr(*(int*)m);
        GCHandle gch = (GCHandle)ip;
        gch.Free();
        *(int*)m = 0;
    }

    [SecuritySafeCritical]
    [DebuggerStepThrough]
    internal static unsafe CMethodCallResult* allocHtmlNode(CMethodCallResult* m)
    {
        IntPtr ip = (IntPtr)GCHandle.Alloc(null);
        *(int*)m = ip.ToInt32();
        return m;
    }

    /// <summary>
    /// Delegates to tidyJTokens for the native JSON token vector.
    /// </summary>
    internal static unsafe void destroyJTokenVector(JTokenVector* m)
    {
        tidyJTokens(m);
    }

    /// <summary>
    /// getJToken and getJTokenConst both cast the handle target to JToken.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe JToken getJToken(FxCCJTokenListener* m)
    {
        IntPtr ip = new IntPtr(*(int*)m);
        GCHandle gch = (GCHandle)ip;
        return (JToken)gch.Target;
    }

    [SecuritySafeCritical]
    internal static unsafe JToken getJTokenConst(FxCCJTokenListener* m)
    {
        IntPtr ip = new IntPtr(*(int*)m);
        GCHandle gch = (GCHandle)ip;
        return (JToken)gch.Target;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe FxCCJTokenListener* setJToken(FxCCJTokenListener* m, JToken t)
    {
        IntPtr ip = new IntPtr(*(int*)m);
        GCHandle gch = (GCHandle)ip;
        gch.Target = t;
        return m;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void freeJToken(FxCCJTokenListener* m)
    {
        IntPtr ip = new IntPtr(*(int*)m);
        GCHandle gch = (GCHandle)ip;
        gch.Free();
        *(int*)m = 0;
    }

    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static unsafe FxCCJTokenListener* allocJToken(FxCCJTokenListener* m)
    {
        IntPtr ip = (IntPtr)GCHandle.Alloc(null);
        *(int*)m = ip.ToInt32();
        return m;
    }

    /// <summary>
    /// Casts the handle target to a managed byte array. A null target gives null.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe byte[] getBytes(CBytes* m)
    {
        IntPtr ip = new IntPtr(*(int*)m);
        GCHandle gch = (GCHandle)ip;
        return (byte[])gch.Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void freeBytes(CBytes* m)
    {
        IntPtr ip = new IntPtr(*(int*)m);
        GCHandle gch = (GCHandle)ip;
        gch.Free();
        *(int*)m = 0;
    }

    /// <summary>
    /// Passes the pointer held in the first 4 bytes of the vector to deleteObject, which releases
    /// its storage.
    /// </summary>
    internal static unsafe void destroyBoolVector(BoolVector* m)
    {
        deleteObject((void*)*(int*)m);
    }

    /// <summary>
    /// The vector stores three pointers: first at offset 0, last at offset 4 and end of storage at
    /// offset 8. When last equals the end there is no spare slot, so the vector is reallocated with
    /// the insertion point at last. Otherwise the string is built in place.
    /// </summary>
    internal static unsafe void pushBackCString(CStringVector* m, cstring* s)
    {
        uint num = (uint)*(int*)((nint)m + 4);
        int num2;
        if (*(int*)((nint)m + 8) == (int)num)
        {
            num2 = 0;
        }
        else
        {
            num2 = 1;
        }
        if ((byte)num2 != 0)
        {
            emplaceBackCString(m, s);
        }
        else
        {
            emplaceReallocateCString(m, num, s);
        }
    }

    /// <summary>
    /// A string slot points 16 bytes past the start of its data header. The source header is
    /// cloned, the new slot points 16 bytes into the clone, and last moves forward by one 4-byte
    /// slot.
    /// </summary>
    internal static unsafe void emplaceBackCString(CStringVector* m, cstring* s)
    {
        sBinData* data;
        cstring* ptr = (cstring*)*(int*)((nint)m + 4);
        data = cloneCStringData((sBinData*)(*(int*)s - 16));
        *(int*)ptr = (int)((nint)data + 16);
        *(int*)((nint)m + 4) = *(int*)((nint)m + 4) + 4;
    }

    /// <summary>
    /// Releases the string's data through releaseCString.
    /// </summary>
    internal static unsafe void destroyCString(cstring* m)
    {
        releaseCString((SimpleString*)m);
    }

    /// <summary>
    /// Points m at a clone of the source's data. The previous contents of m are overwritten without
    /// a release call in this method.
    /// </summary>
    [SpecialName]
    internal static unsafe cstring* assignCString(cstring* m, cstring* strSrc)
    {
        sBinData* data = cloneCStringData((sBinData*)(*(int*)strSrc - 16));
        *(int*)m = (int)((nint)data + 16);
        return m;
    }

    /// <summary>
    /// Performs no work: the elements in the range are raw pointers, and the vector's tidy routine
    /// handles its storage. The same holds for the three empty destroyers below.
    /// </summary>
    internal static unsafe void destroyCellElementBinders(CellElementBinderVector* m, CellElementBinder** _First, CellElementBinder** _Last)
    {
    }

    internal static unsafe void destroyAdapters(AdapterVector* m, BoxerAdapterBase** _First, BoxerAdapterBase** _Last)
    {
    }

    internal static unsafe void destroyHtmlNodes(HtmlNodeVector* m, nativeHtmlNode** _First, nativeHtmlNode** _Last)
    {
    }

    internal static unsafe void destroyJTokens(JTokenVector* m, FxCCJToken** _First, FxCCJToken** _Last)
    {
    }

    /// <summary>
    /// Releases each string in [first, last), stepping one 4-byte slot at a time. An empty range
    /// does nothing.
    /// </summary>
    internal static unsafe void destroyCStrings(CStringVector* m, cstring* _First, cstring* _Last)
    {
        cstring* ptr = _First;
        if (ptr != _Last)
        {
            do
            {
                releaseCString((SimpleString*)ptr);
                ptr = (cstring*)((nint)ptr + 4);
            }
            while (ptr != _Last);
        }
    }

    /// <summary>
    /// Treats pv as a resource id only when it is non-zero and its upper 16 bits are clear. For
    /// example, pv 0x65 loads string id 101. Such an id returns true even when no module holds the
    /// string. Any other pointer returns false without touching m.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool loadStringFromResource(cstring* m, void* pv)
    {
        HINSTANCE__* hinst;
        uint id;
        bool ret = false;
        if (pv != null && ((nint)pv & -65536) == 0)
        {
            id = (ushort)(nint)pv;
            hinst = findResourceInstance(id, 0);
            if (hinst != null)
            {
                loadString(m, hinst, id);
            }
            ret = true;
        }
        return ret;
    }

    /// <summary>
    /// Returns a writable character pointer, first making the buffer unshared and at least nLength
    /// characters long if needed. A negative length throws an HRESULT.
    /// </summary>
    internal static unsafe char* getBuffer(SimpleString* m, int nLength)
    {
        if (nLength < 0)
        {
            throwHResult(-2147024809);
        }
        sBinData* data = (sBinData*)(*(int*)m - 16);
        // The header at data-16 holds the length at +4, the capacity at +8 and the share count at
        // +12. The expression goes negative when the share count is above 1 or nLength exceeds the
        // capacity. For example, capacity 10, one reference and nLength 12 gives -2, so
        // prepareWrite runs.
        if ((1 - *((int*)data + 3) | *((int*)data + 2) - nLength) < 0)
        {
            prepareWrite(m, nLength);
        }
        return (char*)*(int*)m;
    }

    /// <summary>
    /// Throws the out-of-memory HRESULT that copyChars also uses for wmemcpy_s result 12.
    /// </summary>
    internal static void throwOutOfMemory()
    {
        throwHResult(-2147024882);
    }

    /// <summary>
    /// Stores only the node pointer. The list argument is not kept.
    /// </summary>
    internal static unsafe ListIterator* initListIterator(ListIterator* m, ListNode* _Pnode, ListData* _Plist)
    {
        *(ListNode**)m = _Pnode;
        return m;
    }

    /// <summary>
    /// Raises the requested length to at least the current length. A shared buffer is forked into a
    /// private copy. An unshared buffer is reallocated only when its capacity is below the request.
    /// </summary>
    internal static unsafe void prepareWrite(SimpleString* m, int nLength)
    {
        int num;
        sBinData* data = (sBinData*)(*(int*)m - 16);
        int num2 = *((int*)data + 1);
        int num3;
        if (num2 <= nLength)
        {
            num3 = nLength;
        }
        else
        {
            num3 = num2;
        }
        nLength = num3;
        // A share count above 1 means another string uses this buffer, so writing requires a
        // private copy.
        if ((byte)((*((int*)data + 3) > 1) ? 1 : 0) != 0)
        {
            forkCString(m, nLength);
        }
        else
        {
            num3 = *((int*)data + 2);
            if (num3 < nLength)
            {
                num = num3;
                // Growth is a fixed 1 MiB above 1 GiB of capacity, and half of the current
                // capacity otherwise. The request wins if it is larger. For example, capacity 100
                // and request 120 give 150, while capacity 100 and request 200 give 200.
                if (num > 1073741824)
                {
                    num += 1048576;
                }
                else
                {
                    num = num / 2 + num;
                }
                int num4;
                if (num >= nLength)
                {
                    num4 = num;
                }
                else
                {
                    num4 = nLength;
                }
                num = num4;
                reallocateCString(m, num);
            }
        }
    }

    /// <summary>
    /// Capacity in elements is (end of storage - first) / 4, since each element is a 4-byte
    /// pointer. The new capacity is capacity * 1.5, or _Newsize if that is larger. For example,
    /// capacity 10 and _Newsize 11 give 15.
    /// </summary>
    internal static unsafe uint calculateCellElementBinderGrowth(CellElementBinderVector* m, uint _Newsize)
    {
        uint num = (uint)(*((int*)m + 2) - *(int*)m >> 2);
        uint num2 = num >> 1;
        // When adding half would exceed 1073741823, the largest element count whose byte size fits
        // in 32 bits, the bare request is returned instead.
        if (num > 1073741823U - num2)
        {
            return _Newsize;
        }
        uint num3 = num2 + num;
        uint num4;
        if (num3 >= _Newsize)
        {
            num4 = num3;
        }
        else
        {
            num4 = _Newsize;
        }
        return num4;
    }

    /// <summary>
    /// Pointer elements are moved as raw bytes by copyCellElementBinders. Here the vector itself
    /// serves as the allocator argument.
    /// </summary>
    internal static unsafe void moveCellElementBinders(CellElementBinderVector* m, CellElementBinder** _First, CellElementBinder** _Last, CellElementBinder** _Dest)
    {
        copyCellElementBinders(_First, _Last, _Dest, (CellElementBinderAllocator*)m);
    }

    internal static unsafe CellElementBinder** allocateCellElementBinders(CellElementBinderAllocator* m, uint _Count)
    {
        uint num = _Count << 2;
        if (1073741823U < _Count)
        {
            num = uint.MaxValue;
        }
        void* ret;
        if (num >= 4096)
        {
            ret = allocateAligned(num);
        }
        else if (num != 0)
        {
            ret = @new(num);
        }
        else
        {
            ret = null;
        }
        return (CellElementBinder**)ret;
    }

    /// <summary>
    /// Same growth rule and overflow fallback as calculateCellElementBinderGrowth, applied to the
    /// adapter pointer vector.
    /// </summary>
    internal static unsafe uint calculateAdapterGrowth(AdapterVector* m, uint _Newsize)
    {
        uint num = (uint)(*((int*)m + 2) - *(int*)m >> 2);
        uint num2 = num >> 1;
        if (num > 1073741823U - num2)
        {
            return _Newsize;
        }
        uint num3 = num2 + num;
        uint num4;
        if (num3 >= _Newsize)
        {
            num4 = num3;
        }
        else
        {
            num4 = _Newsize;
        }
        return num4;
    }

    internal static unsafe void moveAdapters(AdapterVector* m, BoxerAdapterBase** _First, BoxerAdapterBase** _Last, BoxerAdapterBase** _Dest)
    {
        copyAdapters(_First, _Last, _Dest, (AdapterAllocator*)m);
    }

    /// <summary>
    /// Same size, saturation and 4096-byte threshold as allocateCellElementBinders, for adapter
    /// pointers.
    /// </summary>
    internal static unsafe BoxerAdapterBase** allocateAdapters(AdapterAllocator* m, uint _Count)
    {
        uint num = _Count << 2;
        if (1073741823U < _Count)
        {
            num = uint.MaxValue;
        }
        void* ret;
        if (num >= 4096)
        {
            ret = allocateAligned(num);
        }
        else if (num != 0)
        {
            ret = @new(num);
        }
        else
        {
            ret = null;
        }
        return (BoxerAdapterBase**)ret;
    }

    /// <summary>
    /// Growth rule identical to the other pointer vectors, with the result in elements.
    /// </summary>
    internal static unsafe uint calculateHtmlNodeGrowth(HtmlNodeVector* m, uint _Newsize)
    {
        uint num = (uint)(*((int*)m + 2) - *(int*)m >> 2);
        uint num2 = num >> 1;
        if (num > 1073741823U - num2)
        {
            return _Newsize;
        }
        uint num3 = num2 + num;
        uint num4;
        if (num3 >= _Newsize)
        {
            num4 = num3;
        }
        else
        {
            num4 = _Newsize;
        }
        return num4;
    }

    internal static unsafe void moveHtmlNodes(HtmlNodeVector* m, nativeHtmlNode** _First, nativeHtmlNode** _Last, nativeHtmlNode** _Dest)
    {
        copyHtmlNodes(_First, _Last, _Dest, (HtmlNodeAllocator*)m);
    }

    /// <summary>
    /// Same allocation policy as the other pointer vectors, for HTML node pointers.
    /// </summary>
    internal static unsafe nativeHtmlNode** allocateHtmlNodes(HtmlNodeAllocator* m, uint _Count)
    {
        uint num = _Count << 2;
        if (1073741823U < _Count)
        {
            num = uint.MaxValue;
        }
        void* ret;
        if (num >= 4096)
        {
            ret = allocateAligned(num);
        }
        else if (num != 0)
        {
            ret = @new(num);
        }
        else
        {
            ret = null;
        }
        return (nativeHtmlNode**)ret;
    }

    /// <summary>
    /// Growth for the JSON token vector: capacity plus half, bounded as in the others.
    /// </summary>
    internal static unsafe uint calculateJTokenGrowth(JTokenVector* m, uint _Newsize)
    {
        uint num = (uint)(*((int*)m + 2) - *(int*)m >> 2);
        uint num2 = num >> 1;
        if (num > 1073741823U - num2)
        {
            return _Newsize;
        }
        uint num3 = num2 + num;
        uint num4;
        if (num3 >= _Newsize)
        {
            num4 = num3;
        }
        else
        {
            num4 = _Newsize;
        }
        return num4;
    }

    internal static unsafe void moveJTokens(JTokenVector* m, FxCCJToken** _First, FxCCJToken** _Last, FxCCJToken** _Dest)
    {
        copyJTokens(_First, _Last, _Dest, (JTokenAllocator*)m);
    }

    /// <summary>
    /// Same allocation policy, for FxCCJToken pointers.
    /// </summary>
    internal static unsafe FxCCJToken** allocateJTokens(JTokenAllocator* m, uint _Count)
    {
        uint num = _Count << 2;
        if (1073741823U < _Count)
        {
            num = uint.MaxValue;
        }
        void* ret;
        if (num >= 4096)
        {
            ret = allocateAligned(num);
        }
        else if (num != 0)
        {
            ret = @new(num);
        }
        else
        {
            ret = null;
        }
        return (FxCCJToken**)ret;
    }

    /// <summary>
    /// Growth for the string vector. Each cstring is a single 4-byte pointer, so the element
    /// arithmetic matches the pointer vectors.
    /// </summary>
    internal static unsafe uint calculateCStringGrowth(CStringVector* m, uint _Newsize)
    {
        uint num = (uint)(*((int*)m + 2) - *(int*)m >> 2);
        uint num2 = num >> 1;
        if (num > 1073741823U - num2)
        {
            return _Newsize;
        }
        uint num3 = num2 + num;
        uint num4;
        if (num3 >= _Newsize)
        {
            num4 = num3;
        }
        else
        {
            num4 = _Newsize;
        }
        return num4;
    }

    /// <summary>
    /// Same allocation policy. The returned block holds 4-byte string slots.
    /// </summary>
    internal static unsafe cstring* allocateCStrings(CStringAllocator* m, uint _Count)
    {
        uint num = _Count << 2;
        if (1073741823U < _Count)
        {
            num = uint.MaxValue;
        }
        void* ret;
        if (num >= 4096)
        {
            ret = allocateAligned(num);
        }
        else if (num != 0)
        {
            ret = @new(num);
        }
        else
        {
            ret = null;
        }
        return (cstring*)ret;
    }

    /// <summary>
    /// Same growth rule, for JTokenBase pointers.
    /// </summary>
    internal static unsafe uint calculateJTokenBaseGrowth(JTokenBaseVector* m, uint _Newsize)
    {
        uint num = (uint)(*((int*)m + 2) - *(int*)m >> 2);
        uint num2 = num >> 1;
        if (num > 1073741823U - num2)
        {
            return _Newsize;
        }
        uint num3 = num2 + num;
        uint num4;
        if (num3 >= _Newsize)
        {
            num4 = num3;
        }
        else
        {
            num4 = _Newsize;
        }
        return num4;
    }

    internal static unsafe void destroyJTokenBases(JTokenBaseVector* m, JTokenBase** _First, JTokenBase** _Last)
    {
    }

    internal static unsafe void moveJTokenBases(JTokenBaseVector* m, JTokenBase** _First, JTokenBase** _Last, JTokenBase** _Dest)
    {
        copyJTokenBases(_First, _Last, _Dest, (JTokenBaseAllocator*)m);
    }

    /// <summary>
    /// Same allocation policy, for JTokenBase pointers.
    /// </summary>
    internal static unsafe JTokenBase** allocateJTokenBases(JTokenBaseAllocator* m, uint _Count)
    {
        uint num = _Count << 2;
        if (1073741823U < _Count)
        {
            num = uint.MaxValue;
        }
        void* ret;
        if (num >= 4096)
        {
            ret = allocateAligned(num);
        }
        else if (num != 0)
        {
            ret = @new(num);
        }
        else
        {
            ret = null;
        }
        return (JTokenBase**)ret;
    }

    /// <summary>
    /// Same growth rule, for HtmlNodeBase pointers.
    /// </summary>
    internal static unsafe uint calculateHtmlNodeBaseGrowth(HtmlNodeBaseVector* m, uint _Newsize)
    {
        uint num = (uint)(*((int*)m + 2) - *(int*)m >> 2);
        uint num2 = num >> 1;
        if (num > 1073741823U - num2)
        {
            return _Newsize;
        }
        uint num3 = num2 + num;
        uint num4;
        if (num3 >= _Newsize)
        {
            num4 = num3;
        }
        else
        {
            num4 = _Newsize;
        }
        return num4;
    }

    internal static unsafe void destroyHtmlNodeBases(HtmlNodeBaseVector* m, HtmlNodeBase** _First, HtmlNodeBase** _Last)
    {
    }

    internal static unsafe void moveHtmlNodeBases(HtmlNodeBaseVector* m, HtmlNodeBase** _First, HtmlNodeBase** _Last, HtmlNodeBase** _Dest)
    {
        copyHtmlNodeBases(_First, _Last, _Dest, (HtmlNodeBaseAllocator*)m);
    }

    /// <summary>
    /// Same allocation policy, for HtmlNodeBase pointers.
    /// </summary>
    internal static unsafe HtmlNodeBase** allocateHtmlNodeBases(HtmlNodeBaseAllocator* m, uint _Count)
    {
        uint num = _Count << 2;
        if (1073741823U < _Count)
        {
            num = uint.MaxValue;
        }
        void* ret;
        if (num >= 4096)
        {
            ret = allocateAligned(num);
        }
        else if (num != 0)
        {
            ret = @new(num);
        }
        else
        {
            ret = null;
        }
        return (HtmlNodeBase**)ret;
    }

    /// <summary>
    /// Over-allocates by 35 bytes, rounds the address up to a 32-byte boundary, and stores the raw
    /// pointer in the 4 bytes just before the aligned block. For example, a raw block at 0x1004
    /// gives 0x1027, which masks to 0x1020, and 0x1004 is stored at 0x101C. Adding 35 to a size
    /// near the maximum would wrap, so such sizes saturate to uint.MaxValue.
    /// </summary>
    internal static unsafe void* allocateAligned(uint _Bytes)
    {
        uint num = _Bytes + 35;
        uint num2;
        if (num > _Bytes)
        {
            num2 = num;
        }
        else
        {
            num2 = uint.MaxValue;
        }
        num = num2;
        uint num3 = (uint)@new(num);
        if (num3 != 0)
        {
            void* num4 = (void*)((num3 + 35) & 0xFFFFFFE0);
            *(int*)((nint)num4 - 4) = (int)num3;
            return num4;
        }
        // A null result from @new is reported through _invalid_parameter_noinfo_noreturn. The
        // return after it is reached only if that call returns.
        _invalid_parameter_noinfo_noreturn();
        return null;
    }

    /// <summary>
    /// Copies the [first, last) pointer range as raw bytes with memmove and returns _Dest advanced
    /// by the same byte count. The allocator argument is not used. The other copy helpers below
    /// work the same way.
    /// </summary>
    internal static unsafe CellElementBinder** copyCellElementBinders(CellElementBinder** _First, CellElementBinder** _Last, CellElementBinder** _Dest, CellElementBinderAllocator* _Al)
    {
        uint num = (uint)(int)((nint)_Last - (nint)_First);
        memmove(_Dest, _First, num);
        return (CellElementBinder**)((int)num + (nint)_Dest);
    }

    internal static unsafe BoxerAdapterBase** copyAdapters(BoxerAdapterBase** _First, BoxerAdapterBase** _Last, BoxerAdapterBase** _Dest, AdapterAllocator* _Al)
    {
        uint num = (uint)(int)((nint)_Last - (nint)_First);
        memmove(_Dest, _First, num);
        return (BoxerAdapterBase**)((int)num + (nint)_Dest);
    }

    internal static unsafe nativeHtmlNode** copyHtmlNodes(nativeHtmlNode** _First, nativeHtmlNode** _Last, nativeHtmlNode** _Dest, HtmlNodeAllocator* _Al)
    {
        uint num = (uint)(int)((nint)_Last - (nint)_First);
        memmove(_Dest, _First, num);
        return (nativeHtmlNode**)((int)num + (nint)_Dest);
    }

    internal static unsafe FxCCJToken** copyJTokens(FxCCJToken** _First, FxCCJToken** _Last, FxCCJToken** _Dest, JTokenAllocator* _Al)
    {
        uint num = (uint)(int)((nint)_Last - (nint)_First);
        memmove(_Dest, _First, num);
        return (FxCCJToken**)((int)num + (nint)_Dest);
    }

    internal static unsafe JTokenBase** copyJTokenBases(JTokenBase** _First, JTokenBase** _Last, JTokenBase** _Dest, JTokenBaseAllocator* _Al)
    {
        uint num = (uint)(int)((nint)_Last - (nint)_First);
        memmove(_Dest, _First, num);
        return (JTokenBase**)((int)num + (nint)_Dest);
    }

    internal static unsafe HtmlNodeBase** copyHtmlNodeBases(HtmlNodeBase** _First, HtmlNodeBase** _Last, HtmlNodeBase** _Dest, HtmlNodeBaseAllocator* _Al)
    {
        uint num = (uint)(int)((nint)_Last - (nint)_First);
        memmove(_Dest, _First, num);
        return (HtmlNodeBase**)((int)num + (nint)_Dest);
    }

    /// <summary>
    /// Performs no work. The locale is not released here.
    /// </summary>
    internal static unsafe void releaseLocale(LocaleHolder* m, LocaleInfo locale)
    {
    }

    internal static unsafe nativeHtmlNode** copyHtmlNodePointers(nativeHtmlNode** _First, nativeHtmlNode** _Last, nativeHtmlNode** _Dest)
    {
        uint num = (uint)(int)((nint)_Last - (nint)_First);
        memmove(_Dest, _First, num);
        return (nativeHtmlNode**)((int)num + (nint)_Dest);
    }

    internal static unsafe FxCCJToken** copyJTokenPointers(FxCCJToken** _First, FxCCJToken** _Last, FxCCJToken** _Dest)
    {
        uint num = (uint)(int)((nint)_Last - (nint)_First);
        memmove(_Dest, _First, num);
        return (FxCCJToken**)((int)num + (nint)_Dest);
    }

    /// <summary>
    /// The range stores its begin at offset 0 and its current end at offset 4. Each string between
    /// them is released.
    /// </summary>
    internal static unsafe void destroyCStringRange(CStringRange* m)
    {
        cstring* ptr;
        cstring* end = (cstring*)*(int*)((nint)m + 4);
        ptr = (cstring*)*(int*)m;
        if (ptr != end)
        {
            do
            {
                releaseCString((SimpleString*)ptr);
                ptr = (cstring*)((nint)ptr + 4);
            }
            while (ptr != end);
        }
    }

    internal static unsafe CellElementBinder** copyCellElementBinderPointers(CellElementBinder** _First, CellElementBinder** _Last, CellElementBinder** _Dest)
    {
        uint num = (uint)(int)((nint)_Last - (nint)_First);
        memmove(_Dest, _First, num);
        return (CellElementBinder**)((int)num + (nint)_Dest);
    }

    internal static unsafe BoxerAdapterBase** copyAdapterPointers(BoxerAdapterBase** _First, BoxerAdapterBase** _Last, BoxerAdapterBase** _Dest)
    {
        uint num = (uint)(int)((nint)_Last - (nint)_First);
        memmove(_Dest, _First, num);
        return (BoxerAdapterBase**)((int)num + (nint)_Dest);
    }

    /// <summary>
    /// Clones the source string into the slot at the range's current end, then advances that end by
    /// 4 bytes. No capacity check is made, so the caller must provide space.
    /// </summary>
    internal static unsafe void pushCString(CStringRange* m, cstring* s)
    {
        sBinData* data;
        cstring* ptr = (cstring*)*(int*)((nint)m + 4);
        data = cloneCStringData((sBinData*)(*(int*)s - 16));
        *(int*)ptr = (int)((nint)data + 16);
        *(int*)((nint)m + 4) = *(int*)((nint)m + 4) + 4;
    }

    internal static unsafe JTokenBase** copyJTokenBasePointers(JTokenBase** _First, JTokenBase** _Last, JTokenBase** _Dest)
    {
        uint num = (uint)(int)((nint)_Last - (nint)_First);
        memmove(_Dest, _First, num);
        return (JTokenBase**)((int)num + (nint)_Dest);
    }

    internal static unsafe HtmlNodeBase** copyHtmlNodeBasePointers(HtmlNodeBase** _First, HtmlNodeBase** _Last, HtmlNodeBase** _Dest)
    {
        uint num = (uint)(int)((nint)_Last - (nint)_First);
        memmove(_Dest, _First, num);
        return (HtmlNodeBase**)((int)num + (nint)_Dest);
    }

    /// <summary>
    /// Same steps as pushCString: clone the data, store the pointer 16 bytes past the header,
    /// advance the end slot.
    /// </summary>
    internal static unsafe void emplaceCString(CStringRange* m, cstring* s)
    {
        sBinData* data;
        cstring* ptr = (cstring*)*(int*)((nint)m + 4);
        data = cloneCStringData((sBinData*)(*(int*)s - 16));
        *(int*)ptr = (int)((nint)data + 16);
        *(int*)((nint)m + 4) = *(int*)((nint)m + 4) + 4;
    }

    /// <summary>
    /// Hands the node to deallocateListNode through the list's allocator.
    /// </summary>
    internal static unsafe void freeListNode(NodeList* m, ListNode* _Pnode)
    {
        deallocateListNode((ListNodeAllocator*)m, _Pnode);
    }

    /// <summary>
    /// Each list node takes 24 bytes. Counts above 178956970, which is uint.MaxValue / 24, saturate
    /// the size so the allocation fails instead of wrapping. The 4096-byte threshold and the zero
    /// case match the pointer allocators.
    /// </summary>
    internal static unsafe ListNode* allocateListNodes(ListNodeAllocator* m, uint _Count)
    {
        uint num = _Count * 24;
        if (178956970U < _Count)
        {
            num = uint.MaxValue;
        }
        void* ret;
        if (num >= 4096)
        {
            ret = allocateAligned(num);
        }
        else if (num != 0)
        {
            ret = @new(num);
        }
        else
        {
            ret = null;
        }
        return (ListNode*)ret;
    }

    /// <summary>
    /// Deletes one node with the 24-byte size used by allocateListNodes.
    /// </summary>
    internal static unsafe void deallocateListNode(ListNodeAllocator* _Al, ListNode* _Ptr)
    {
        delete((void*)_Ptr, 24);
    }

    /// <summary>
    /// Used when cleanup after a failed module load throws as well. Both exceptions are kept in one
    /// ModuleLoadExceptionHandlerException.
    /// </summary>
    internal static void ThrowNestedModuleLoadException(Exception innerException, Exception nestedException)
    {
        throw new ModuleLoadExceptionHandlerException(
            "A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n",
            innerException, nestedException);
    }

    internal static void ThrowModuleLoadException(string errorMessage)
    {
        throw new ModuleLoadException(errorMessage);
    }

    internal static void ThrowModuleLoadException(string errorMessage, Exception innerException)
    {
        throw new ModuleLoadException(errorMessage, innerException);
    }

    /// <summary>
    /// Adds the handler to the module uninitializer's list. InitializeUninitializer registers
    /// DomainUnload this way.
    /// </summary>
    internal static void RegisterModuleUninitializer(EventHandler handler)
    {
        ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
    }

    /// <summary>
    /// Builds a Guid from the 16-byte native layout: a 32-bit field, two 16-bit fields, then eight
    /// single bytes at offsets 8 through 15.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe Guid FromGUID(_GUID* guid)
    {
        Guid ret = new Guid(*(int*)guid, *(short*)((nint)guid + 4), *(short*)((nint)guid + 6), *(byte*)((nint)guid + 8),
            *(byte*)((nint)guid + 9), *(byte*)((nint)guid + 10), *(byte*)((nint)guid + 11), *(byte*)((nint)guid + 12),
            *(byte*)((nint)guid + 13), *(byte*)((nint)guid + 14), *(byte*)((nint)guid + 15));
        return ret;
    }

    /// <summary>
    /// Returns true only when the recorded DllMain reason is above 1. Reasons 0 and 1 give false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool __scrt_is_safe_for_managed_code()
    {
        byte flag;
        if (__scrt_native_dllmain_reason > 1)
        {
            flag = 1;
        }
        else
        {
            flag = 0;
        }

        return (byte)flag != 0;
    }

    /// <summary>
    /// Keeps a constant alive and returns 0. The cookie is not read.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe int DoNothing(void* cookie)
    {
        GC.KeepAlive(2147483647);
        return 0;
    }

    /// <summary>
    /// Needs work when this is the default domain and per-process setup has not run. It also needs
    /// work when native code exists, native setup was not done for the default domain, and native
    /// start-up state is still Uninitialized.
    /// </summary>
    [SecuritySafeCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool NeedsInitialization()
    {
        int flag;
        if ((IsDefaultDomain() && !defaultDomainInitializedPerProcess) || (HasNative() && !defaultDomainInitializedNative && __scrt_current_native_startup_state == NativeStartupState.Uninitialized))
        {
            flag = 1;
        }
        else
        {
            flag = 0;
        }

        return (byte)flag != 0;
    }

    /// <summary>
    /// Reports whether the default domain was entered.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool NeedsUninitialization()
    {
        return defaultDomainEntered;
    }

    /// <summary>
    /// Each reset method sets one flag back to its starting value, so a later load can run that
    /// phase again.
    /// </summary>
    internal static void ResetInitialized()
    {
        initialized = 0;
    }

    internal static void ResetUninitialized()
    {
        uninitialized = 0;
    }

    internal static void ResetEntered()
    {
        isEntered = false;
    }

    internal static void ResetInitializedPerAppDomain()
    {
        initializedPerAppDomain = ProgressState.NotStarted;
    }

    internal static void ResetInitializedPerProcess()
    {
        initializedPerProcess = ProgressState.NotStarted;
    }

    internal static void ResetInitializedVtables()
    {
        initializedVtables = ProgressState.NotStarted;
    }

    internal static void ResetInitializedNative()
    {
        initializedNative = ProgressState.NotStarted;
    }

    /// <summary>
    /// Writes the phase message into the LanguageSupport slot before running the process
    /// initializers. If they throw, Initialize reports this message.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe void InitializeDefaultAppDomain(LanguageSupport* m)
    {
        setString((NHandle*)m, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
        RunProcessInitializers();
    }

    /// <summary>
    /// The failure message is updated first for the same reason. DomainUnload is then added as an
    /// unload handler.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void InitializeUninitializer(LanguageSupport* m)
    {
        setString((NHandle*)m, "The C++ module failed to load during registration for the unload events.\n");
        RegisterModuleUninitializer(DomainUnload);
    }

    /// <summary>
    /// Runs the exit callbacks registered for the app domain.
    /// </summary>
    [SecurityCritical]
    internal static void UninitializeAppDomain()
    {
        _app_exit_callback();
    }

    /// <summary>
    /// Runs the process exit callbacks and clears the per-process flag. Native CRT exit runs only
    /// when native setup happened from the static constructor, and in that case the native start-up
    /// state is reset. Always returns 0.
    /// </summary>
    [SecurityCritical]
    internal static unsafe int UninitializeDefaultDomain(void* cookie)
    {
        _exit_callback();
        defaultDomainInitializedPerProcess = false;
        if (defaultDomainInitializedNativeFromCctor)
        {
            _cexit();
            __scrt_current_native_startup_state = NativeStartupState.Uninitialized;
            defaultDomainInitializedNativeFromCctor = false;
        }

        defaultDomainInitializedNative = false;
        return 0;
    }

    /// <summary>
    /// Runs only when initialization completed and this is the first unload call, because
    /// Interlocked.Exchange returns the previous value. The domain count is decremented, and the
    /// domain that takes it to 0 also tears down the default domain.
    /// </summary>
    [PrePrepareMethod]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SecurityCritical]
    internal static void DomainUnload(object sender, EventArgs e)
    {
        if (initialized != 0 && Interlocked.Exchange(ref uninitialized, 1) == 0)
        {
            bool flag = Interlocked.Decrement(ref domainCount) == 0;
            UninitializeAppDomain();
            if (flag)
            {
                UninitializeInDefaultDomain();
            }
        }
    }

    /// <summary>
    /// Undoes the increment done in Initialize after a failed load. If the cleanup itself throws,
    /// both that exception and the original failure are wrapped in one nested module-load
    /// exception.
    /// </summary>
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void Cleanup(LanguageSupport* m, Exception innerException)
    {
        bool flag;
        try
        {
            flag = Interlocked.Decrement(ref domainCount) == 0;
            UninitializeAppDomain();
            if (flag)
            {
                UninitializeInDefaultDomain();
            }
        }
        catch (Exception nestedException)
        {
            ThrowNestedModuleLoadException(innerException, nestedException);
        }
        catch
        {
            ThrowNestedModuleLoadException(innerException, null);
        }
    }

    /// <summary>
    /// Allocates the message handle stored in the first slot of LanguageSupport. Initialize and the
    /// phase methods write failure text into it.
    /// </summary>
    [SecurityCritical]
    internal static unsafe LanguageSupport* ConstructLanguageSupport(LanguageSupport* m)
    {
        allocString((NHandle*)m);
        return m;
    }

    /// <summary>
    /// Frees the message handle allocated by ConstructLanguageSupport.
    /// </summary>
    [SecurityCritical]
    internal static unsafe void DestructLanguageSupport(LanguageSupport* m)
    {
        freeString((NHandle*)m);
    }

    /// <summary>
    /// Loads the module in phases. The message slot always holds the text for the current phase, so
    /// a failure is reported as a ModuleLoadException with that text. Cleanup runs only if the
    /// domain count was already incremented.
    /// </summary>
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void Initialize(LanguageSupport* m)
    {
        bool flag = false;
        RuntimeHelpers.PrepareConstrainedRegions();
        try
        {
            setString((NHandle*)m, "The C++ module failed to load.\n");
            // The increment sits in the finally of an empty try inside a constrained region. This
            // means it is not cut short by a thread abort, and the flag reliably records whether
            // Cleanup must decrement.
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
            }
            finally
            {
                Interlocked.Increment(ref domainCount);
                flag = true;
            }

            _Initialize(m);
        }
        catch (Exception innerException)
        {
            if (flag)
            {
                Cleanup(m, innerException);
            }

            ThrowModuleLoadException(getString((NHandle*)m), innerException);
        }
        catch
        {
            if (flag)
            {
                Cleanup(m, null);
            }

            ThrowModuleLoadException(getString((NHandle*)m), null);
        }
    }

    /// <summary>
    /// Rebuilds the GCHandle from lockHandle and returns it boxed. Returns null when no handle is
    /// stored.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe ValueType GetLock()
    {
        if (lockHandle != null)
        {
            IntPtr intPtr = new IntPtr(lockHandle);
            return (ValueType)GCHandle.FromIntPtr(intPtr);
        }

        return null;
    }

    /// <summary>
    /// Clears the stored pointer before AllocLockHandle creates a handle for the new lock object.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void SetLock(object value)
    {
        lockHandle = null;
        AllocLockHandle(value);
    }

    /// <summary>
    /// True when GetLockObject returns an object, false otherwise.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsLockAllocated()
    {
        int flag;
        if (GetLockObject() == null)
        {
            flag = 0;
        }
        else
        {
            flag = 1;
        }

        return (byte)flag != 0;
    }

    /// <summary>
    /// The first caller creates the lock object and resets the count to 0. Every call then adds
    /// one. For example, two calls give a count of 2 with one lock object.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void AllocGlobalLock()
    {
        if (!IsLockAllocated())
        {
            SetLock(new object());
            lockRefCount = 0;
        }

        lockRefCount = lockRefCount + 1;
    }

    /// <summary>
    /// Drops the reference count. The call that brings it to exactly 0 frees the lock handle.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void DeallocGlobalLock()
    {
        lockRefCount = lockRefCount - 1;
        if (lockRefCount == 0)
        {
            FreeLockHandle();
        }
    }

    /// <summary>
    /// Enters the monitor of the shared lock object. It must be paired with LockExit on the same
    /// thread.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void LockEnter()
    {
        Monitor.Enter(GetLockObject());
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void LockExit()
    {
        Monitor.Exit(GetLockObject());
    }

    /// <summary>
    /// Enters the lock only if it exists. The result tells the caller whether GlobalUnlock is owed.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GlobalLock()
    {
        bool flag = false;
        if (IsLockAllocated())
        {
            LockEnter();
            flag = true;
        }

        return flag;
    }

    /// <summary>
    /// Exits the lock only if it still exists, returning whether it did.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GlobalUnlock()
    {
        bool flag = false;
        if (IsLockAllocated())
        {
            LockExit();
            flag = true;
        }

        return flag;
    }

    /// <summary>
    /// Takes a reference on the global lock and reports whether the lock exists afterwards.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool AllocLock()
    {
        AllocGlobalLock();
        return IsLockAllocated();
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void DeallocLock()
    {
        DeallocGlobalLock();
    }

    /// <summary>
    /// Appends func to an exit-callback list whose begin and end pointers are stored encoded.
    /// Returns 0 on success, and -1 when func is null, when no lock exists, or when memory runs
    /// out. The list is changed only while the global lock is held.
    /// </summary>
    [SecurityCritical]
    internal static unsafe int _atexit_helper(delegate*<void> func, uint* __pexit_list_size, void*** __ponexitend_e, void*** __ponexitbegin_e)
    {
        bool flag = true;
        delegate*<void> registered = null;
        if (func == null)
        {
            return -1;
        }

        if (GlobalLock() == flag)
        {
            try
            {
                try
                {
                    void** ptr = (void**)DecodePointer(*__ponexitbegin_e);
                    void** ptr_1 = (void**)DecodePointer(*__ponexitend_e);
                    // Byte distance between the decoded pointers. Dividing by 4 gives the number
                    // of entries already registered.
                    int num = (int)((nint)ptr_1 - (nint)ptr);
                    // Grows once the count reaches the capacity. For example, with capacity 32
                    // this happens at 32 entries, not at 31.
                    if (*__pexit_list_size - 1 < (uint)num >> 2)
                    {
                        try
                        {
                            // The new byte size is the current size plus the current size again,
                            // capped at 2048 extra bytes. For example, capacity 32 grows from 128
                            // to 256 bytes, and capacity 1000 grows by 2048 bytes.
                            uint num_2 = *__pexit_list_size * 4;
                            uint num_1;
                            if (num_2 < 2048)
                            {
                                num_1 = num_2;
                            }
                            else
                            {
                                num_1 = 2048U;
                            }

                            IntPtr intPtr = new IntPtr((int)(num_2 + num_1));
                            IntPtr intPtr_1 = new IntPtr(ptr);
                            IntPtr ip = Marshal.ReAllocHGlobal(intPtr_1, intPtr);
                            ptr_1 = (void**)((nint)ip.ToPointer() + num);
                            ptr = (void**)ip.ToPointer();
                            uint num_3 = *__pexit_list_size;
                            uint num_4;
                            // The capacity gain matches the byte growth: it doubles until 512
                            // entries are added at a time. Capacity 32 becomes 64, and capacity
                            // 1000 becomes 1512.
                            if (512U < num_3)
                            {
                                num_4 = 512U;
                            }
                            else
                            {
                                num_4 = num_3;
                            }

                            *__pexit_list_size = num_3 + num_4;
                        }
                        catch (OutOfMemoryException)
                        {
                            // If the larger reallocation fails, one more try adds only 16 bytes,
                            // which is room for 4 entries.
                            IntPtr intPtr = new IntPtr((int)(*__pexit_list_size * 4 + 16));
                            IntPtr intPtr_1 = new IntPtr(ptr);
                            IntPtr ip = Marshal.ReAllocHGlobal(intPtr_1, intPtr);
                            // The end pointer is moved by the same distance as the block, so it
                            // stays at the same entry offset.
                            ptr_1 = (void**)((nint)ip.ToPointer() - (nint)ptr + (nint)ptr_1);
                            ptr = (void**)ip.ToPointer();
                            *__pexit_list_size = *__pexit_list_size + 4;
                        }
                    }

                    *ptr_1 = func;
                    // The new pointers are encoded and stored only after func is written. If an
                    // OutOfMemoryException occurs, registered stays null and the method returns
                    // -1.
                    ptr_1++;
                    registered = func;
                    *__ponexitbegin_e = (void**)EncodePointer(ptr);
                    *__ponexitend_e = (void**)EncodePointer(ptr_1);
                }
                catch (OutOfMemoryException)
                {
                }
            }
            finally
            {
                GlobalUnlock();
            }

            if (registered != null)
            {
                return 0;
            }
        }

        return -1;
    }

    /// <summary>
    /// Allocates 128 bytes, room for 32 entries, for the module exit list. Both ends start at the
    /// same encoded pointer. Returns 1 only when the lock could be allocated.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe int _initatexit_m()
    {
        bool flag = true;
        int num = 0;
        if (AllocLock() == flag)
        {
            IntPtr intPtr = Marshal.AllocHGlobal(128);
            __onexitbegin_m = (void**)EncodePointer(intPtr.ToPointer());
            __onexitend_m = __onexitbegin_m;
            __exit_list_size = 32;
            num = 1;
        }

        return num;
    }

    /// <summary>
    /// Same setup for the app-domain exit list. This method returns 1 even when the lock was not
    /// allocated.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe int _initatexit_app_domain()
    {
        bool flag = true;
        if (AllocLock() == flag)
        {
            IntPtr intPtr = Marshal.AllocHGlobal(128);
            __onexitbegin_app_domain = (void**)EncodePointer(intPtr.ToPointer());
            __onexitend_app_domain = __onexitbegin_app_domain;
            __exit_list_size_app_domain = 32U;
        }

        return 1;
    }

    /// <summary>
    /// Handle of the module that contains Module1. GetFunctionPointer uses it to resolve method
    /// tokens.
    /// </summary>
    [DebuggerStepThrough]
    internal static ModuleHandle GetCurrentModuleHandle()
    {
        return typeof(Module1).Module.ModuleHandle;
    }

    /// <summary>
    /// Treats the argument as a metadata token, resolves it to a method in this module, and returns
    /// that method's native entry point.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe delegate*<void*> GetFunctionPointer(delegate*<void*> methodToken)
    {
        ModuleHandle moduleHandle = GetCurrentModuleHandle();
        RuntimeMethodHandle runtimeMethodHandle = moduleHandle.ResolveMethodHandle((int)methodToken);
        IntPtr functionPointer = runtimeMethodHandle.GetFunctionPointer();
        return (delegate*<void*>)functionPointer.ToPointer();
    }

    [DllImport("vcruntime140.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int _purecall();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void deleteArray(void* p0, uint p1);

    [DllImport("ucrtbase.dll", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void delete(void* p0, uint p1);

    [DllImport("vcruntime140.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void __std_exception_destroy(std__exception_data* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void destroyNativeBuffer(NativeBuffer* p0);

    /// <summary>
    /// Native ByteBuffer routines exported by the connector core library, called with the thiscall
    /// convention.
    /// </summary>
    [DllImport("fxcc-connector-core.dll", CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe ByteBuffer* createByteBuffer(ByteBuffer* p0, byte* p1, uint p2, [MarshalAs(UnmanagedType.U1)] bool p3);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe ByteBuffer* createByteBuffer(ByteBuffer* p0, uint p1);

    [DllImport("fxcc-connector-core.dll", CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe byte* getByteBufferData(ByteBuffer* p0);

    [DllImport("fxcc-connector-core.dll", CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe uint getByteBufferLength(ByteBuffer* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void setUrl(HttpResponseAdapter* p0, NativeHttpUrl* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void setResponse(HttpResponseAdapter* p0, NativeHttpResponse* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void setRequest(HttpResponseAdapter* p0, NativeHttpRequest* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void setContent(HttpResponseAdapter* p0, NativeHttpContent* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void setCookies(HttpResponseAdapter* p0, NativeHttpCookies* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void setHeaders(HttpResponseAdapter* p0, NativeHttpHeaders* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void setParameters(HttpResponseAdapter* p0, NativeHttpParameters* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void setFormData(HttpResponseAdapter* p0, NativeHttpForm* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void setProxy(HttpResponseAdapter* p0, NativeHttpProxy* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void setSettings(HttpResponseAdapter* p0, NativeHttpSettings* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe NativeHttpResponse* getResponse(HttpResponseAdapter* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe sbyte* getCookieText(NativeCookie* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void destroyCookie(NativeCookie* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe NativeCookie* copyCookie(NativeCookie* p0, _NativeCookieState* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe sbyte* getCookiesText(NativeCookies* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void destroyCookies(NativeCookies* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe NativeCookies* copyCookies(NativeCookies* p0, _NativeCookiesState* p1);

    /// <summary>
    /// Native release routine for text buffers such as the ones returned by the cookie text
    /// functions.
    /// </summary>
    [DllImport("ucrtbase.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void freeText(sbyte* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void destroyHttpAdapter(HttpResponseAdapter* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool isHttpAdapterReady(HttpResponseAdapter* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool execute(HttpResponseAdapter* p0, dll_method* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool executeWithResponse(HttpResponseAdapter* p0, dll_method* p1, dll_response* p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool executeWithMessenger(HttpResponseAdapter* p0, dll_method* p1, dll_messenger* p2, dll_response* p3);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void resetHttpAdapter(HttpResponseAdapter* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int getStatusCode(HttpResponseAdapter* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe HttpResponseAdapter* createHttpAdapter(HttpResponseAdapter* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* allocate(uint p0);

    [DllImport("KERNEL32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* GetProcessHeap();

    [DllImport("KERNEL32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int HeapDestroy(void* p0);

    [DllImport("ucrtbase.dll", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void deleteObject(void* p0);

    [DllImport("vcruntime140.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void __CxxUnregisterExceptionObject(void* p0, int p1);

    [DllImport("vcruntime140.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int __CxxQueryExceptionSize();

    [DllImport("vcruntime140.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int __CxxDetectRethrow(void* p0);

    [DllImport("vcruntime140.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int __CxxRegisterExceptionObject(void* p0, void* p1);

    [DllImport("vcruntime140.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe HINSTANCE__* findStringResourceInstance(_INTERNAL_IMAGE_RUNTIME_FUNCTION_ENTRY* p0, int p1);

    [DllImport("KERNEL32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe HRSRC__* FindResourceExW(HINSTANCE__* p0, char* p1, char* p2, ushort p3);

    [DllImport("KERNEL32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe HRSRC__* FindResourceW(HINSTANCE__* p0, char* p1, char* p2);

    [DllImport("KERNEL32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe uint SizeofResource(HINSTANCE__* p0, HRSRC__* p1);

    [DllImport("KERNEL32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* LockResource(void* p0);

    [DllImport("KERNEL32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* LoadResource(HINSTANCE__* p0, HRSRC__* p1);

    /// <summary>
    /// Bounded wide-character copy. copyChars turns its result codes into HRESULT exceptions.
    /// </summary>
    [DllImport("ucrtbase.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int wmemcpy_s(char* p0, uint p1, char* p2, uint p3);

    [DllImport("vcruntime140.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void _CxxThrowException(void* pExceptionObject, _ThrowInfo* pThrowInfo);

    [DllImport("KERNEL32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int WideCharToMultiByte(uint p0, uint p1, char* p2, int p3, sbyte* p4, int p5, sbyte* p6, int* p7);

    [DllImport("KERNEL32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int MultiByteToWideChar(uint p0, uint p1, sbyte* p2, int p3, char* p4, int p5);

    /// <summary>
    /// Native allocator used for wrapper blocks and small vector storage. A null result is checked
    /// by each caller.
    /// </summary>
    [DllImport("ucrtbase.dll", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* @new(uint p0);

    [DllImport("ucrtbase.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _invalid_parameter_noinfo_noreturn();

    /// <summary>
    /// Byte copy that allows overlapping ranges. The pointer-range copy helpers and memmove_s use
    /// it.
    /// </summary>
    [DllImport("vcruntime140.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* memmove(void* p0, void* p1, uint p2);

    [DllImport("ucrtbase.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _invalid_parameter_noinfo();

    /// <summary>
    /// Returns the address of the calling thread's errno, which memmove_s writes before reporting
    /// an invalid parameter.
    /// </summary>
    [DllImport("ucrtbase.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int* _errno();

    [DllImport("ucrtbase.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void free(void* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* _getFiberPtrId();

    [DllImport("ucrtbase.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _cexit();

    [DllImport("KERNEL32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void Sleep(uint p0);

    [DllImport("ucrtbase.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void abort();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void __security_init_cookie();

    [DllImport("ucrtbase.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void terminate();

    [DllImport("vcruntime140.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int __FrameUnwindFilter(_s_FuncInfo* p0);

    /// <summary>
    /// Native thread-wait, notify, unlock and lock routines, declared for guarding initialization
    /// of local statics.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _Init_thread_wait(uint p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _Init_thread_notify();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _Init_thread_unlock();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _Init_thread_lock();
}
