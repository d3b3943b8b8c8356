// Stand-in for the Cinemachine package (virtual camera and lens), written from the game's calls: after each frame
// it puts the main camera on the follow target (x and y) and gives it the lens' orthographic size.
using System;
using UnityEngine;

namespace Cinemachine
{
    [Serializable]
    public struct LensSettings
    {
        public float OrthographicSize;

        public float Aspect
        {
            get { return Screen.height > 0 ? (float)Screen.width / Screen.height : 1f; }
        }
    }

    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public LensSettings m_Lens = new LensSettings { OrthographicSize = 10f };
        public Transform Follow;

        void LateUpdate()
        {
            Camera camera = Camera.main;
            if (camera == null)
            {
                return;
            }
            camera.orthographicSize = m_Lens.OrthographicSize;
            if (Follow != null)
            {
                Vector3 target = Follow.position;
                camera.transform.position = new Vector3(target.x, target.y, camera.transform.position.z);
            }
        }
    }
}
