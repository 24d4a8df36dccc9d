using System;
using System.Reflection;

/// <summary>
/// Reads and writes a field or a property through its MemberInfo.
/// </summary>
public static class MemberInfoExtension
{
    public static object GetValue(this MemberInfo member, object target)
    {
        FieldInfo field = member as FieldInfo;
        if (field != null)
            return field.GetValue(target);
        return ((PropertyInfo)member).GetValue(target, null);
    }

    /// <summary>
    /// A value that does not fit is not set; the reason is added to errorLog.
    /// </summary>
    public static void SetValue(this MemberInfo member, object target, object value, ref string errorLog)
    {
        try
        {
            FieldInfo field = member as FieldInfo;
            if (field != null)
                field.SetValue(target, value);
            else
                ((PropertyInfo)member).SetValue(target, value, null);
        }
        catch (Exception e)
        {
            errorLog += "SetValue ERROR: " + member.Name + " on " + target.GetType().FullName + ": " + e.Message + "\n";
        }
    }

    public static Type GetFieldPropertyType(this MemberInfo member)
    {
        FieldInfo field = member as FieldInfo;
        return field != null ? field.FieldType : ((PropertyInfo)member).PropertyType;
    }
}
