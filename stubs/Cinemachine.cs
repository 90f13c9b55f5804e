// Stand-in for Cinemachine, not Cinemachine: a virtual camera that only holds its priority; nothing
// picks a live camera or moves one.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public int Priority { get; set; } = 10;
    }
}
