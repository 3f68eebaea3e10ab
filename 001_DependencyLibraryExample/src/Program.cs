/*
 * Loads an assembly file named on the command line, then prints two lists for the Greeter type
 * declared here: the interfaces it implements and the interface-typed properties marked
 * [Dependency]. Both lists come from reflection over Greeter itself, so the loaded file does not
 * change what is printed; it only has to load.
 */
using System;
using DependencyParse.Library;
using Unity;

namespace DependencyParse.Example
{
    public interface IGreeter
    {
        string Greet(string name);
    }

    public interface ILogger
    {
        void Log(string text);
    }

    /// <summary>
    /// Implements IGreeter and takes an ILogger from Unity through a [Dependency] property.
    /// </summary>
    public class Greeter : IGreeter
    {
        [Dependency]
        public ILogger Logger { get; set; }

        public string Greet(string name)
        {
            return "Hello, " + name;
        }
    }

    public static class Program
    {
        public static int Main(string[] args)
        {
            // Exactly one argument is required; any other count prints the usage line and exits
            // with code 1.
            if (args.Length != 1)
            {
                Console.WriteLine("usage: DependencyLibraryExample.exe <assembly file>");
                return 1;
            }

            // The returned helper is not used, so a file that cannot be loaded throws here, before
            // any listing is printed.
            AssemblyHelper.Load(args[0]);
            Console.WriteLine("Loaded " + args[0]);

            Console.WriteLine(typeof(Greeter).Name + " implements:");
            // Prints IGreeter, the only interface Greeter declares.
            foreach (InterfaceEntity entity in AssemblyHelper.LoadImplementInterfaces(typeof(Greeter)))
                Console.WriteLine("  " + entity.Type.FullName);

            Console.WriteLine(typeof(Greeter).Name + " takes through [Dependency]:");
            // Prints ILogger, because Logger is the one property that has [Dependency] and an
            // interface type.
            foreach (InterfaceEntity entity in AssemblyHelper.LoadReferencedDependencyInterfaces(typeof(Greeter)))
                Console.WriteLine("  " + entity.Type.FullName);
            return 0;
        }
    }
}
