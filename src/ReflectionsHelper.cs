/*
 * Reflection utilities: one builds an instance of a type, logging and returning null on failure,
 * and the other lists the types in one assembly that can be assigned to a given type.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

public static class ReflectionsHelper
{
   
    public static object CreateInstance(Type type)
    {
        // Falls back to Activator.CreateInstance when no constructor is found; any exception from
        // either path is logged with its stack trace and null is returned.
        try
        {
            ConstructorInfo[] ctors = type.GetConstructors(BindingFlags.Public);
            if (ctors == null || ctors.Length == 0) return Activator.CreateInstance(type);
            return ctors[0].Invoke(new object[0]);
        }
        catch (Exception ex)
        {
            Jets.LogError(ex.Message + ex.StackTrace);
            return null;
        }
    }

    public static List<Type> FindAllDerivedTypes<T>()
    {
        Type derivedType = typeof(T);
        // Only the assembly that declares T is searched, so derived types in other assemblies are
        // not found; T itself is left out, but qualifying interfaces and abstract types are kept.
        Assembly assembly = Assembly.GetAssembly(derivedType);
        if (assembly == null)
        {
            return null;
        }
        List<Type> scriptType = new List<Type>(assembly.GetTypes());
        return scriptType.FindAll(delegate(Type t)
        {
            return t != derivedType && derivedType.IsAssignableFrom(t);
        });
    }


}
