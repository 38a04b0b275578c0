using System;

// The tests run this assembly as a child process for what ends a process:
// "exit" registers two exit handlers and returns, "kill" ends itself through the module.
internal static unsafe class ChildProgram
{
    private static void firstHandler()
    {
        Console.WriteLine("first handler");
    }

    private static void secondHandler()
    {
        Console.WriteLine("second handler");
    }

    private static void Main(string[] args)
    {
        if (args[0] == "exit")
        {
            // Handlers run newest first at shutdown, so "second handler" prints before "first
            // handler".
            Module1._atexit_m(&firstHandler);
            Module1._atexit_m(&secondHandler);
            Console.WriteLine("lock allocated: " + Module1.IsLockAllocated());
            // ModuleLifetimeTests expects False here, because by this point the module's exit
            // callback has freed the lock.
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => Console.WriteLine("lock allocated: " + Module1.IsLockAllocated());
        }
        else if (args[0] == "kill")
        {
            Module1.killCurrentObject(null);
            // This line prints only if killCurrentObject returns.
            Console.WriteLine("still running");
        }
    }
}
