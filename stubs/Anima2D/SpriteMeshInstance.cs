// Stand-in for the Anima2D package (SpriteMeshInstance), written from the game's calls: colour, materials and
// sorting are kept and handed to the object's renderer when it is about to render; nothing is drawn.
using System;
using UnityEngine;

namespace Anima2D
{
    public class SpriteMeshInstance : MonoBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private Material[] m_Materials = new Material[0];
        [SerializeField] private string m_SortingLayerName = "Default";
        [SerializeField] private int m_SortingOrder = 0;

        [NonSerialized] private Renderer m_CachedRenderer;

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public Material sharedMaterial
        {
            get { return m_Materials != null && m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { m_Materials = new Material[] { value }; }
        }

        public Material[] sharedMaterials
        {
            get { return m_Materials; }
            set { m_Materials = value; }
        }

        public string sortingLayerName
        {
            get { return m_SortingLayerName; }
            set { m_SortingLayerName = value; }
        }

        public int sortingOrder
        {
            get { return m_SortingOrder; }
            set { m_SortingOrder = value; }
        }

        public Renderer cachedRenderer
        {
            get
            {
                if (!m_CachedRenderer)
                {
                    m_CachedRenderer = GetComponent<Renderer>();
                }
                return m_CachedRenderer;
            }
        }

        public void OnWillRenderObject()
        {
            Renderer renderer = cachedRenderer;
            if (!renderer)
            {
                return;
            }
            renderer.sortingLayerName = m_SortingLayerName;
            renderer.sortingOrder = m_SortingOrder;
            renderer.sharedMaterial = sharedMaterial;
        }
    }
}
