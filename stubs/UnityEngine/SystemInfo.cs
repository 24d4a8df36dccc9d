// Stand-in for Unity's UnityEngine.SystemInfo (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class SystemInfo
    {
        public static string deviceModel { get; set; }
        public static string graphicsDeviceName { get; set; }
        public static string graphicsDeviceVendor { get; set; }
        public static string graphicsDeviceVersion { get; set; }
        public static int graphicsMemorySize { get; set; }
        public static int graphicsShaderLevel { get; set; }
        public static string operatingSystem { get; set; }
        public static int processorCount { get; set; }
        public static int systemMemorySize { get; set; }
    }
}
