// Stand-in for the .NET Framework's RegAsm tool (REGASM.EXE), which belongs to Windows: Paquete runs
// it on the licensing client. It loads the assembly that it is given (the first argument) and, unless
// /silent, prints the COM-visible classes that it would register. No registry, no COM. Exit code 0
// when the assembly loads, 1 when not.
using System;
using System.Reflection;
using System.Runtime.InteropServices;

static class Program
{
    static int Main(string[] args)
    {
        Assembly assembly;
        try
        {
            assembly = Assembly.LoadFrom(args[0]);
        }
        catch (Exception ex)
        {
            Console.Error.WriteLine("RegAsm: error: " + ex.Message);
            return 1;
        }
        if (Array.Exists(args, a => a.Equals("/silent", StringComparison.OrdinalIgnoreCase)))
        {
            return 0;
        }
        foreach (Type type in assembly.GetExportedTypes())
        {
            ComVisibleAttribute visible = (ComVisibleAttribute)Attribute.GetCustomAttribute(type, typeof(ComVisibleAttribute))
                ?? (ComVisibleAttribute)Attribute.GetCustomAttribute(assembly, typeof(ComVisibleAttribute));
            if (type.IsClass && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null && (visible == null || visible.Value))
            {
                Console.WriteLine("Would register " + type.FullName);
            }
        }
        return 0;
    }
}
