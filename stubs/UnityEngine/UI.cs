// Stand-in for UnityEngine.UI: the Slider's value, kept within its range.
using System;

namespace UnityEngine.UI
{
    public class Slider : Behaviour
    {
        public float minValue = 0f, maxValue = 1f;
        [SerializeField] float m_Value;
        public float value { get => m_Value; set => m_Value = Math.Clamp(value, minValue, maxValue); }
    }
}
