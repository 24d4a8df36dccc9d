// Stand-in for Unity's Java bridge, AndroidJavaObject and AndroidJavaClass (the engine is not available here): calls go to a
// stand-in registered for the Java class name (EngineHost.RegisterJavaClass); an unknown class throws as JNI would.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        private readonly string className;
        private readonly Func<string, object[], object> handler;

        internal AndroidJavaObject(string className, Func<string, object[], object> handler)
        {
            this.className = className;
            this.handler = handler;
        }

        private object Reach(string member, object[] args)
        {
            if (handler == null)
                throw new Exception("java.lang.NoSuchMethodError: no static member " + member + " in " + className);
            return handler(member, args);
        }

        public void CallStatic(string methodName, params object[] args) { Reach(methodName, args ?? new object[0]); }

        public FieldType GetStatic<FieldType>(string fieldName) { return (FieldType)Reach(fieldName, null); }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, EngineHost.JavaClass(className)) { }
    }
}
