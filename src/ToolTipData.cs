/*
 * Holds one tooltip's title, subtitle, title color, info lines, optional location and floor-effect
 * flag.
 */
using System.Collections.Generic;
using UnityEngine;

public class ToolTipData
{
    public string title;
    public string subTitle = "";
    public Color titleColor = Color.white;
    public List<string> info;
    public GameObject location = null;
    public bool isFloorEffect = false;
}
