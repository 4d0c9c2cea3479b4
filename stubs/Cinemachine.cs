// Stand-in for the Cinemachine package: a plain virtual camera component with the members the game sets.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineVirtualCamera : Behaviour
    {
        public Transform m_Follow;

        /// <summary>
        /// Only stores the transform; Cinemachine's camera then tracks it.
        /// </summary>
        public Transform Follow
        {
            get => m_Follow;
            set => m_Follow = value;
        }
    }
}
