// Stand-in for the Cinemachine package (target group), written from the game's calls: the members are kept,
// and while enabled the group's transform sits at the centre of its weighted members, as Cinemachine places it.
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
            public float radius;
        }

        public enum PositionMode
        {
            GroupCenter,
            GroupAverage
        }

        public PositionMode m_PositionMode = PositionMode.GroupCenter;
        public Target[] m_Targets = new Target[0];

        public bool IsEmpty
        {
            get
            {
                foreach (Target t in m_Targets)
                {
                    if (t.target != null && t.weight > 0f)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public void AddMember(Transform t, float weight, float radius)
        {
            if (FindMember(t) >= 0)
            {
                return;
            }
            Target[] targets = new Target[m_Targets.Length + 1];
            Array.Copy(m_Targets, targets, m_Targets.Length);
            targets[m_Targets.Length] = new Target { target = t, weight = weight, radius = radius };
            m_Targets = targets;
        }

        public void RemoveMember(Transform t)
        {
            int index = FindMember(t);
            if (index < 0)
            {
                return;
            }
            Target[] targets = new Target[m_Targets.Length - 1];
            Array.Copy(m_Targets, 0, targets, 0, index);
            Array.Copy(m_Targets, index + 1, targets, index, m_Targets.Length - index - 1);
            m_Targets = targets;
        }

        public int FindMember(Transform t)
        {
            for (int i = 0; i < m_Targets.Length; i++)
            {
                if (m_Targets[i].target == t)
                {
                    return i;
                }
            }
            return -1;
        }

        void LateUpdate()
        {
            if (IsEmpty)
            {
                return;
            }
            if (m_PositionMode == PositionMode.GroupAverage)
            {
                Vector3 sum = Vector3.zero;
                float weights = 0f;
                foreach (Target t in m_Targets)
                {
                    if (t.target != null && t.weight > 0f)
                    {
                        sum = sum + t.target.position * t.weight;
                        weights += t.weight;
                    }
                }
                transform.position = sum / weights;
                return;
            }
            bool first = true;
            Vector3 min = Vector3.zero;
            Vector3 max = Vector3.zero;
            foreach (Target t in m_Targets)
            {
                if (t.target == null || t.weight <= 0f)
                {
                    continue;
                }
                Vector3 p = t.target.position;
                Vector3 low = new Vector3(p.x - t.radius, p.y - t.radius, p.z - t.radius);
                Vector3 high = new Vector3(p.x + t.radius, p.y + t.radius, p.z + t.radius);
                if (first)
                {
                    min = low;
                    max = high;
                    first = false;
                }
                else
                {
                    min = new Vector3(Mathf.Min(min.x, low.x), Mathf.Min(min.y, low.y), Mathf.Min(min.z, low.z));
                    max = new Vector3(Mathf.Max(max.x, high.x), Mathf.Max(max.y, high.y), Mathf.Max(max.z, high.z));
                }
            }
            transform.position = (min + max) * 0.5f;
        }
    }
}
