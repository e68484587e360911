// Stand-in for the maker's reflection helpers (Core.ReflectionUtils.ReflectionUtilsModule): a
// constructor of a class found in an assembly file beside the program, checked by the caller's
// validator. Written from the callers (008).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Core.ReflectionUtils
{
    public delegate bool ConstructorValidator(ConstructorInfo constructorInfo, ParameterInfo[] parameters, string assembly, string @class, List<string> loadingLog);

    public static class ReflectionUtilsModule
    {
        /// <summary>The constructor of the class taking the parameter types, when the assembly file exists and the validator accepts it; else null, with the reason in the log.</summary>
        public static ConstructorInfo GetConstructorByReflectionFromAssemblyNameAndClassName(string assemblyName, string className, Type[] parameterTypes, ConstructorValidator validator, object context, ref string log)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, assemblyName);
            if (!File.Exists(path))
            {
                log += "Assembly not found: " + path + Environment.NewLine;
                return null;
            }
            Type type = Assembly.LoadFrom(path).GetTypes().FirstOrDefault(t => t.Name == className || t.FullName == className);
            ConstructorInfo constructor = type?.GetConstructor(parameterTypes);
            var loadingLog = new List<string>();
            if (constructor == null || (validator != null && !validator(constructor, constructor.GetParameters(), assemblyName, className, loadingLog)))
            {
                log += "No valid constructor of " + className + " in " + assemblyName + Environment.NewLine + string.Join(Environment.NewLine, loadingLog);
                return null;
            }
            return constructor;
        }

        /// <summary>Whether the constructor builds a baseType and takes the parameters given.</summary>
        public static bool ValidateConstructor(ConstructorInfo constructorInfo, Type[] expectedTypes, bool[] optionalParameters, Type baseType, ParameterInfo[] parameters, string assembly, string @class, List<string> loadingLog)
        {
            bool valid = constructorInfo != null && (baseType == null || baseType.IsAssignableFrom(constructorInfo.DeclaringType))
                && (expectedTypes == null || parameters.Select(p => p.ParameterType).SequenceEqual(expectedTypes));
            if (!valid)
                loadingLog?.Add(@class + " of " + assembly + " is not a " + baseType?.Name);
            return valid;
        }
    }
}
