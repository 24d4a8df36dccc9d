/*
 * Reflection helpers that gather fields and properties across a type and all of its base types,
 * walking BaseType until it reaches null. The encoder and decoder use them to list a type's
 * members and to find a member by name. This also reaches members declared private on a base
 * class, which GetField and GetFields on the derived type alone do not return.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using UnityEngine;

public static class ITypeExtension
{
    public static FieldInfo[] GetFieldsFromInheritanceChain(this Type type, BindingFlags flags)
    {
        // A type with no base type, such as object or an interface, is queried directly. Otherwise
        // each level, from the type itself upward, is queried with the same flags, so derived
        // members come before base ones in the result.
        if(type.BaseType != null)
        {
            List<FieldInfo> fieldList = new List<FieldInfo>();
            while(type != null)
            {
                FieldInfo[] fields = type.GetFields(flags);
                for(int i = 0; i < fields.Length; i++)
                {
                    // A member already collected from a more derived level is not added again; the
                    // repeat is reported as a warning instead.
                    if(!fieldList.Contains(fields[i]))
                    {
                        fieldList.Add(fields[i]);
                    }
                    else
                    {
                        Jets.LogWarning("Warning: Fieldname " + fields[i].Name + " was already found at a higher level within the Inheritance-hierarchy!");
                    }
                }
                type = type.BaseType;
            }
            return fieldList.ToArray();
        }
        else
        {
            return type.GetFields(flags);
        }
    }

    public static FieldInfo GetFieldFromInheritanceChain(this Type type, string fieldName, BindingFlags flags)
    {
        if(type.BaseType != null)
        {
            // The match nearest the derived type is returned, so a name declared on both a class
            // and its base resolves to the derived one. The result is null when no level has the
            // name.
            while(type != null)
            {
                FieldInfo fieldInfo = type.GetField(fieldName, flags);
                if(fieldInfo != null)
                {
                    return fieldInfo;
                }
                type = type.BaseType;
            }
            return null;
        }
        else
        {
            return type.GetField(fieldName, flags);
        }
    }

    public static PropertyInfo[] GetPropertiesFromInheritanceChain(this Type type, BindingFlags flags)
    {
        if(type.BaseType != null)
        {
            List<PropertyInfo> propList = new List<PropertyInfo>();
            while(type != null)
            {
                PropertyInfo[] props = type.GetProperties(flags);
                for(int i = 0; i < props.Length; i++)
                {
                    if(!propList.Contains(props[i]))
                    {
                        propList.Add(props[i]);
                    }
                    else
                    {
                        Jets.LogWarning("Warning: Propertyname " + props[i].Name + " was already found at a higher level within the Inheritance-hierarchy!");
                    }
                }
                type = type.BaseType;
            }
            return propList.ToArray();
        }
        else
        {
            return type.GetProperties(flags);
        }
    }

    public static PropertyInfo GetPropertyFromInheritanceChain(this Type type, string fieldName, BindingFlags flags)
    {
        if(type.BaseType != null)
        {
            while(type != null)
            {
                // GetProperty throws AmbiguousMatchException when one level has several properties
                // with this name, which is why the callers in the encoder and decoder wrap this
                // call in try/catch.
                PropertyInfo fieldInfo = type.GetProperty(fieldName, flags);
                if(fieldInfo != null)
                {
                    return fieldInfo;
                }
                type = type.BaseType;
            }
            return null;
        }
        else
        {
            return type.GetProperty(fieldName, flags);
        }
    }
}
