// Stand-in for the Anima2D package (SpriteMeshInstance), written from the game's calls: colour, materials and
// sorting order are kept and handed to the object's renderer when it is about to render; nothing is drawn.
using UnityEngine;

namespace Anima2D
{
    public class SpriteMeshInstance : MonoBehaviour
    {
        public Color color = Color.white;
        public Material[] sharedMaterials = new Material[0];
        public int sortingOrder;

        public Renderer cachedRenderer
        {
            get { return GetComponent<Renderer>(); }
        }

        public void OnWillRenderObject()
        {
            Renderer renderer = cachedRenderer;
            if (renderer == null)
            {
                return;
            }
            renderer.sortingOrder = sortingOrder;
            if (sharedMaterials != null && sharedMaterials.Length > 0)
            {
                renderer.sharedMaterials = sharedMaterials;
                renderer.sharedMaterial = sharedMaterials[0];
            }
        }
    }
}
