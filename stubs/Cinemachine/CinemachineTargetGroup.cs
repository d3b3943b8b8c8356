// Stand-in for the Cinemachine package (target group), written from the game's calls: the members are kept,
// and while enabled the group's transform sits at the centre of the box around its weighted members.
using System;
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineTargetGroup : MonoBehaviour
    {
        [Serializable]
        public struct Target
        {
            public Transform target;
            public float weight;
        }

        public Target[] m_Targets = new Target[0];

        void LateUpdate()
        {
            bool found = false;
            Vector3 min = Vector3.zero;
            Vector3 max = Vector3.zero;
            foreach (Target member in m_Targets)
            {
                if (member.target == null || member.weight <= 0f)
                {
                    continue;
                }
                Vector3 p = member.target.position;
                min = found ? new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z)) : p;
                max = found ? new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z)) : p;
                found = true;
            }
            if (found)
            {
                transform.position = (min + max) * 0.5f;
            }
        }
    }
}
