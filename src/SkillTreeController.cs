using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI.Extensions;

/// <summary>
/// Sits on the container of the chosen skill trees. Draws the transition lines that link a
/// transition node of one tree to one of another tree.
/// </summary>
public class SkillTreeController : MonoBehaviour
{
    public static SkillTreeController controller;

    /// <summary>
    /// The allocated transition node under the pointer, where a dragged line can end.
    /// </summary>
    public static GameObject hoveredTransitionNode;
    public static bool isTransitionSelectMode;

    public bool isRespecMode;

    [Header("Prefabs")]
    public GameObject transitionLinePrefab;

    [Header("Debug")]
    public GameObject activeTransitionLine;
    private GameObject transitionStartNode;

    /// <summary>
    /// The links between the chosen trees, built from the linked transition nodes, once per link.
    /// </summary>
    public List<TreeLink> treeLinks
    {
        get
        {
            List<TreeLink> links = new List<TreeLink>();
            foreach (GUINodeController node in GetComponentsInChildren<GUINodeController>(true))
            {
                if (!node.linkedNode)
                {
                    continue;
                }

                GUINodeController otherNode = node.linkedNode.GetComponent<GUINodeController>();
                if (node.treeRef.slotID < otherNode.treeRef.slotID)
                {
                    links.Add(new TreeLink(node.treeRef.slotID, otherNode.treeRef.slotID, node.nodeRef.ID, otherNode.nodeRef.ID));
                }
            }

            return links;
        }
    }

    void Awake()
    {
        controller = this;
    }

    /// <summary>
    /// Starts a line from a transition node; it follows the pointer until the drag ends.
    /// </summary>
    public void CreateTransitionLine(GameObject fromNode)
    {
        CancelActiveTransitionLine();

        transitionStartNode = fromNode;
        activeTransitionLine = Instantiate(transitionLinePrefab, transform);
        SetLinePoints(fromNode.transform.position, fromNode.transform.position);
        isTransitionSelectMode = true;
    }

    public void FollowMouse()
    {
        SetLinePoints(transitionStartNode.transform.position, Input.mousePosition);
    }

    /// <summary>
    /// Links the start node to the hovered transition node when that node is free and in another
    /// tree; otherwise the line is dropped.
    /// </summary>
    public void TransitionModeOnEndDrag()
    {
        GameObject endNode = hoveredTransitionNode;
        if (endNode && endNode != transitionStartNode)
        {
            GUINodeController fromNode = transitionStartNode.GetComponent<GUINodeController>();
            GUINodeController toNode = endNode.GetComponent<GUINodeController>();
            SkillGraph.TransitionNode fromTransition = (SkillGraph.TransitionNode)fromNode.nodeRef;
            SkillGraph.TransitionNode toTransition = (SkillGraph.TransitionNode)toNode.nodeRef;

            if (fromNode.treeRef != toNode.treeRef && !toTransition.isLinked)
            {
                SetLinePoints(transitionStartNode.transform.position, endNode.transform.position);

                fromNode.transitionLine = activeTransitionLine;
                toNode.transitionLine = activeTransitionLine;
                fromNode.SetLinkedNodeRef(endNode);
                toNode.SetLinkedNodeRef(transitionStartNode);
                fromTransition.isLinked = true;
                toTransition.isLinked = true;

                // The line now belongs to the two nodes.
                activeTransitionLine = null;
                transitionStartNode = null;
                isTransitionSelectMode = false;
                return;
            }
        }

        CancelActiveTransitionLine();
    }

    public void CancelActiveTransitionLine()
    {
        if (activeTransitionLine)
        {
            Destroy(activeTransitionLine);
        }

        activeTransitionLine = null;
        transitionStartNode = null;
        isTransitionSelectMode = false;
    }

    /// <summary>
    /// Sets the two ends of the active line from world positions; assumes its renderer holds at
    /// least two points.
    /// </summary>
    private void SetLinePoints(Vector3 start, Vector3 end)
    {
        Transform lineTransform = activeTransitionLine.transform;
        UILineRenderer uiline = activeTransitionLine.GetComponent<UILineRenderer>();
        uiline.Points[0] = lineTransform.InverseTransformPoint(start);
        uiline.Points[1] = lineTransform.InverseTransformPoint(end);
        uiline.SetAllDirty();
    }
}
