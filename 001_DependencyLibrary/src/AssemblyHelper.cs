using System;
using System.Collections.Generic;
using System.Reflection;
using Unity;

namespace DependencyParse.Library
{
    /// <summary>
    /// Reads the interfaces a type implements and the ones Unity injects into it.
    /// </summary>
    public class AssemblyHelper
    {
        private readonly Assembly mAssembly;

        private AssemblyHelper(Assembly assembly)
        {
            mAssembly = assembly;
        }

        /// <summary>
        /// Loads an assembly file; a file that is not there throws FileNotFoundException.
        /// </summary>
        public static AssemblyHelper Load(string fileName)
        {
            return new AssemblyHelper(Assembly.LoadFrom(fileName));
        }

        public static List<InterfaceEntity> LoadImplementInterfaces(Type type)
        {
            List<InterfaceEntity> result = new List<InterfaceEntity>();
            foreach (Type interfaceType in type.GetInterfaces())
                result.Add(new InterfaceEntity(interfaceType));
            return result;
        }

        /// <summary>
        /// One entry per property marked [Dependency] whose type is an interface.
        /// </summary>
        public static List<InterfaceEntity> LoadReferencedDependencyInterfaces(Type type)
        {
            List<InterfaceEntity> result = new List<InterfaceEntity>();
            foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
            {
                if (property.PropertyType.IsInterface && property.IsDefined(typeof(DependencyAttribute), true))
                    result.Add(new InterfaceEntity(property.PropertyType));
            }
            return result;
        }
    }
}
