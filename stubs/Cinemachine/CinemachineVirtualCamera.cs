// Stand-in for the Cinemachine package (virtual camera and lens), written from the game's calls: after each frame
// it moves the main camera toward the follow target (x and y) with damping and gives it the lens' orthographic size.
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
        // The share of the way to the follow target that is left after each frame (0 puts the camera on the target).
        public float damping = 0.8f;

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
                Vector3 position = camera.transform.position;
                camera.transform.position = new Vector3(Mathf.Lerp(target.x, position.x, damping), Mathf.Lerp(target.y, position.y, damping), position.z);
            }
        }
    }
}
