// Stand-in for Unity's UnityEngine.ParticleSystem (the engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public float emissionRate { get; set; }
        public bool enableEmission { get; set; }
        public float gravityModifier { get; set; }
        public bool isPlaying { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; }
        public Color startColor { get; set; }
        public float startLifetime { get; set; }
        public float startSize { get; set; }
        public float startSpeed { get; set; }
        public void Clear() { }
        public void Clear(bool withChildren) { }
        public void Emit(int count) { }
        public void Play() { }
        public void Play(bool withChildren) { }
        public void Simulate(float t) { }
        public void Stop() { }
        public void Stop(bool withChildren) { }
    }
}
