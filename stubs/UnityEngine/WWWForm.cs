// Stand-in for Unity's UnityEngine.WWWForm (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class WWWForm
    {
        public WWWForm() { }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType) { }
        public void AddField(string fieldName, string value) { }
    }
}
