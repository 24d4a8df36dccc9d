// Stand-in for Unity's UnityEngine.Network (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class Network
    {
        public static ConnectionTesterStatus TestConnection(bool forceTest) { return default; }
        public static ConnectionTesterStatus TestConnectionNAT() { return default; }
    }
}
