using System;
namespace JalteVex.Garvavik
{
    /// <summary>
    /// An Attribute whose determines if a Componenet or GameObject can be
    /// saved using the AJLobserver persistence system.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class Savable : Attribute
    {

    }
}
