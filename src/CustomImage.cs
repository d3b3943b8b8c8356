/*
 * Image subclass whose material override returns the base result unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomImage : UnityEngine.UI.Image
{
    public override Material GetModifiedMaterial(Material baseMaterial)
    {
        var result = base.GetModifiedMaterial(baseMaterial);


        return result;
    }


}
