// Stand-in for Cinemachine: a virtual camera with its lens settings, nothing drawn.
using UnityEngine;

namespace Cinemachine
{
    public struct LensSettings
    {
        public float FieldOfView;
    }
    public class CinemachineVirtualCamera : Behaviour
    {
        public LensSettings m_Lens = new LensSettings { FieldOfView = 60f };
    }
}
