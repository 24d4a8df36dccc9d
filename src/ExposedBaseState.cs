/*
 * Stores a type name as a serializable string and resolves it to a Type on demand; the subclasses
 * fix the generic argument.
 */
using System;
using UnityEngine;

[System.Serializable]
public class ExposedType<T>
{
    public int Index;
    public string TypeString;

    public ExposedType()
    {

    }

    public ExposedType(string typeString)
    {
        TypeString = typeString;
    }

    /// <summary>
    /// Type.GetType returns null when no type matches.
    /// </summary>
    public Type GetType()
    {
        return Type.GetType(TypeString);
    }
}

[System.Serializable]
public class BaseStateType : ExposedType<BaseState>
{

}

[System.Serializable]
public class TransitionTypeExposedType : ExposedType<TransitionType<TransitionArgs>>
{

}
[System.Serializable]
public class TransitionArgsExposedType : ExposedType<TransitionArgs>
{
}
