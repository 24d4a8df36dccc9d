// Stand-in for Unity's UnityEngine.Material (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class Material : Object
    {
        public Material(Shader shader) { }
        public Color color { get; set; }
        public Texture mainTexture { get; set; }
        public Shader shader { get; set; }
        public Texture GetTexture(string propertyName) { return default; }
        public void SetColor(string propertyName, Color color) { }
        public void SetFloat(string propertyName, float value) { }
        public bool SetPass(int pass) { return default; }
        public void SetTexture(string propertyName, Texture texture) { }
    }
}
