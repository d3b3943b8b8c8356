/*
 * Keeps a UI line's two end points on the anchored positions of the rect transforms its
 * GUILineController names, both in the editor and in play mode.
 */
using UnityEngine;
using UnityEngine.UI.Extensions;

[ExecuteInEditMode]
public class LineEditorUpdate : MonoBehaviour
{
    GUILineController controller;
    UILineRenderer uiline;
    void OnEnable()
    {
        controller = GetComponent<GUILineController>();
        uiline = GetComponent<UILineRenderer>();
    }

    void Update()
    {
        if(controller)
        {
            if (controller.from && controller.to)
            {
                if (controller.from.hasChanged || controller.to.hasChanged)
                {
                    // Points needs at least two entries; only the first two are overwritten.
                    uiline.Points[0] = controller.from.anchoredPosition;
                    uiline.Points[1] = controller.to.anchoredPosition;
                    uiline.SetAllDirty();
                }
            }
        }
        
    }
}
