/*
 * Runtime support for module start and shutdown: state enums, load exceptions, and one
 * process-wide stack of cleanup handlers. The stack's single instance hooks domain unload and
 * process exit, and when either fires it runs every handler registered through AddHandler, newest
 * first.
 */
using System;
using System.Collections.Generic;

// The C++/CLI runtime's own types that the module start and shutdown use.
internal enum ProgressState
{
    NotStarted,
    Started,
    Finished
}

internal enum NativeStartupState
{
    Uninitialized,
    Initializing,
    Initialized
}

internal class ModuleLoadException : Exception
{
    internal ModuleLoadException(string message)
        : base(message)
    {
    }

    internal ModuleLoadException(string message, Exception innerException)
        : base(message, innerException)
    {
    }
}

internal class ModuleLoadExceptionHandlerException : ModuleLoadException
{
    /// <summary>
    /// Keeps the exception raised while handling another one, beside the original inner exception.
    /// </summary>
    internal ModuleLoadExceptionHandlerException(string message, Exception innerException, Exception nestedException)
        : base(message, innerException)
    {
        NestedException = nestedException;
    }

    internal Exception NestedException { get; }
}

internal sealed class ModuleUninitializer : Stack<EventHandler>
{
    internal static readonly ModuleUninitializer _ModuleUninitializer = new ModuleUninitializer();

    private ModuleUninitializer()
    {
        // Both events are hooked; whichever fires first empties the stack, so the other finds
        // nothing to run.
        AppDomain.CurrentDomain.DomainUnload += SingletonDomainUnload;
        AppDomain.CurrentDomain.ProcessExit += SingletonDomainUnload;
    }

    internal void AddHandler(EventHandler handler)
    {
        // The lock keeps a registration from interleaving with draining.
        lock (this)
        {
            Push(handler);
        }
    }

    private void SingletonDomainUnload(object source, EventArgs arguments)
    {
        lock (this)
        {
            while (Count != 0)
            {
                // Each handler is popped before it runs, so it runs once; adding A then B runs B,
                // then A.
                Pop()(source, arguments);
            }
        }
    }
}
