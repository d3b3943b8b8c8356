// Stand-in for the Cinemachine package (impulse source), written from the game's calls: no camera is shaken.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineImpulseSource : MonoBehaviour
    {
        public void GenerateImpulse()
        {
        }
    }
}
