/*
 * Finds a loaded type by its full name across all assemblies in the current domain, and checks
 * whether a type implements a given interface, logging Unity warnings on bad input.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Reflection;

namespace CYDAVIK.MasteryUtilities.SystemTypeUtilities
{
    public class SystemTypeUtilities
    {
        public static Type ConvertStringToType(string typeName)
        {
            Type type = null;
            var allTypesInUnity = AppDomain.CurrentDomain.GetAssemblies();
            foreach (Assembly currentAssembly in allTypesInUnity)
            {
                foreach (Type currentType in currentAssembly.GetTypes())
                {
                    if (currentType.FullName == typeName)
                    {
                        type = currentType;
                        // This break exits only the inner loop, so later assemblies are still
                        // scanned. If several define the same full name, the last match is
                        // returned; if none match, the result is null.
                        break;
                    }
                }
            }
            return type;
        }
        public static bool TypeImplementsInterface<TInterfaceType>(Type type)
        {
            bool implementsInterface = false;
            Type interfaceType = typeof(TInterfaceType);
            if (typeof(TInterfaceType).IsInterface)
            {
                if (type != null)
                {
                    // GetInterfaces also returns interfaces inherited from base types and other
                    // interfaces.
                    implementsInterface = type.GetInterfaces().Contains(interfaceType);
                }
                else
                {
                    Debug.LogWarning("Type or interface is null on TypeImplementsInterface");
                }
            }
            else Debug.LogWarningFormat("Class type {0} is not an interface", typeof(TInterfaceType));
            return implementsInterface;
        }
    }
}
