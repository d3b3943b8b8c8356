using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// One clickable node in a skill tree; allocation, respec and transition linking between trees are
/// driven from here.
/// </summary>
public class GUINodeController : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler, IDragHandler, IEndDragHandler, IBeginDragHandler
{
    [HideInInspector]
    public int ID;

    [HideInInspector]
    public List<GameObject> lines;

    [HideInInspector]
    public SkillGraph.PassiveNode nodeRef;

    [Header("Debug")]
    public GameObject transitionLine;
    public GameObject linkedNode;

    public bool highlighted;

    SkillTreeController GUISkillTree;

    [HideInInspector]
    public LocalSkillTreeReference treeRef;

    void Awake()
    {
        // The parent tree component must exist; nodeRef is looked up in its graph by ID.
        treeRef = GetComponentInParent<LocalSkillTreeReference>();

        lines = new List<GameObject>();
        // find the noderef in the correct tree by the ID
        foreach(SkillGraph.PassiveNode newNode in  treeRef.tree.nodes)
        {
            if(newNode.ID == this.ID)
            {
                nodeRef = newNode;
                break;
            }
        }

        // get a ref to the SkillTree to use its name in the next step
        SkillTree tree = nodeRef.graph as SkillTree;

        foreach (SkillGraph.PassiveNode newNode in nodeRef.adjacentNodes)
        {
            Transform line = null;
            // Lines are named "parent-a-b" in either order, so both orders are tried.
            line = transform.parent.Find(tree.treeParent.name + "-" + newNode.ID + "-" + ID);

            if (line == null)
            {
                line = transform.parent.Find(tree.treeParent.name + "-" + ID + "-" + newNode.ID);

                if(line)
                {
                    lines.Add(line.gameObject);
                }

                continue;
            }
            lines.Add(line.gameObject);
        }

        GUISkillTree = SkillTreeController.controller;
    }


    public void SetNodeState( bool allocate)
    {
        // skill slots spawned draw order
        if (treeRef == null)
        {
            Debug.Log("tree ref == null");
            Awake();
        }
        if (allocate)
        {
            // check if this is a transition node
            if(nodeRef is SkillGraph.TransitionNode tNode)
            {
                if(tNode.side == SkillTree.treeSide.A)
                {
                    treeRef.allocatedTransitionNodes_A.Add(this.gameObject);
                }
                else
                {
                    treeRef.allocatedTransitionNodes_B.Add(this.gameObject);
                }
            }

            nodeRef.isAllocated = true;
            treeRef.allocatedNodes.Add(this.gameObject);
        }
        else
        {
            if (nodeRef is SkillGraph.TransitionNode tNode)
            {
                if (tNode.side == SkillTree.treeSide.A)
                {
                    treeRef.allocatedTransitionNodes_A.Remove(this.gameObject);
                }
                else
                {
                    treeRef.allocatedTransitionNodes_B.Remove(this.gameObject);
                }
            }

            nodeRef.isAllocated = false;
            treeRef.allocatedNodes.Remove(this.gameObject);
        } 

        // update the colors of the canvas based on bool provided
        if(allocate == true)
        {
            gameObject.GetComponent<Image>().color = Color.white;
            highlighted = true;

            // Line highlighting reads isAllocated of neighbours, so the flag must be set above
            // first.
            HighlightLines();
        }
        else
        {
            gameObject.GetComponent<Image>().color = darkenedColor;
            highlighted = false;

            UnHighlightLines();
        }

        // Passives and skills are applied or removed once per call; calling twice with the same
        // state doubles the effect.
        foreach (PassiveEntry passive in nodeRef.passives)
        {
            if (allocate == true)
            {
                GameManager.manager.playerController_1.characterStatController.ApplyPassive(passive.stat, passive.statModifierType, passive.value);
            } else
            {
                GameManager.manager.playerController_1.characterStatController.RemovePassive(passive.stat, passive.statModifierType, passive.value);
            }
        }

        foreach (Skill skill in nodeRef.skillAquire)
        {
            if (allocate == true)
            {
                GameManager.manager.playerController_1.skillManager.AddSkill(skill);
            } else
            {
                GameManager.manager.playerController_1.skillManager.RemoveSkill(skill);
            }
        }
    }

    /// <summary>
    /// Both ends must be cleared together, or one transition node still points at the other.
    /// </summary>
    void UnlinkTransition(SkillGraph.TransitionNode tNode, GUINodeController otherNode)
    {
        // remove transition node bool for linked
        tNode.isLinked = false;
        ((SkillGraph.TransitionNode)otherNode.nodeRef).isLinked = false;

        // remove this as its linked node
        otherNode.SetLinkedNodeRef(null);
        SetLinkedNodeRef(null);

        // delete the lines
        Destroy(transitionLine);
        // The line object is shared, so after it is destroyed both nodes must drop the reference.
        transitionLine = null;
        otherNode.transitionLine = null;
    }

    #region Left Click

    public void OnPointerClick(PointerEventData eventData)
    {
        // only for transition nodes
        if (highlighted && nodeRef.GetType() == typeof(SkillGraph.TransitionNode))
        {
            SkillGraph.TransitionNode tNode = nodeRef as SkillGraph.TransitionNode;

            // Transition nodes only react to clicks in respec mode; linking is done by dragging.
            if (GUISkillTree.isRespecMode == false)
            {
                return;
            }

            // if the node is linked, check if unlinking will alter the paths of any other nodes and whether it will isolate the linked node
            if (tNode.isLinked)
            {
                // get the node its linked to
                GUINodeController otherNode = linkedNode.GetComponent<GUINodeController>();

                // if the last connection between this and the other node, the other node is hanging and its links wont allocate
                if (otherNode.nodeRef.CheckAdjacentNodesForPath(otherNode.nodeRef, otherNode.nodeRef))
                {
                    // dereference both skill trees visited states to avoid issues
                    (tNode.graph as SkillTree).ResetVisitedState();
                    (otherNode.nodeRef.graph as SkillTree).ResetVisitedState();

                    // if the unlinking of one transitionNode to another will remove the path of the other surrounding nodes in this tree
                    // ..or if the other node is the only one with dots highlighted

                    // checks if this node has any path at all out of itself
                    bool hasPath = false;
                    // An enabled outline means a highlighted line to an allocated neighbour.
                    foreach (GameObject link in lines)
                    {
                        if (link.GetComponent<Outline>().enabled)
                        {
                            hasPath = true;
                            break;
                        }
                    }
                    // if it has no path, unlink both transitions and turn off any dots
                    if (hasPath == false)
                    {
                        // unlink both transition nodes
                        UnlinkTransition(tNode, otherNode);
                        SetNodeState(false);

                    } else
                    {
                        // other wise check if this transition node has a path before removing its link
                        if (tNode.CheckAdjacentNodesForPath(tNode, tNode))
                        {
                            // clear the path states of both trees to allow for new trail
                            UnlinkTransition(tNode, otherNode);
                        }
                    }
                }

                // dereference both skill trees visited states to avoid issues for pathing the other node to the root if its in a differnet tree
                (tNode.graph as SkillTree).ResetVisitedState();
                (otherNode.nodeRef.graph as SkillTree).ResetVisitedState();

                return;
            }

            // if no more nodes - dealloc the node
            if (nodeRef.DeallocateNode())
            {
                SetNodeState(false);
            }

            

            return;
        }

        // if were in respec mode, deallocate the node
        if (highlighted && GUISkillTree.isRespecMode == true && nodeRef.DeallocateNode())
        {
            SetNodeState(false);
            return;
        }

        // if were not in respec mode, check if in a respec mode, check if we can allocate the node
        if (highlighted == false && GUISkillTree.isRespecMode == false && nodeRef.AllocateNode())
        {
            // check if we have enough skill points, this only applies if it is not the first node, meaning the node has adjacent nodes
            if (GameManager.manager.playerController_1.characterStatController.GetCurrentAttributeStat("Skill Point").attributeValue > 0.0f)
            {
                // update the nodes array values to reflect it is now allocated
                GameManager.manager.ModifySkillPointCount(-1);
                SetNodeState(true);
            } else
            {
                TextDisplayManager.manager.DisplayErrorText("Not enough skill points.");
            }
            
            return;
        }
    }

    #endregion

    /// <summary>
    /// A line is lit only when the node at its other end is allocated too, so both ends must be
    /// taken.
    /// </summary>
    private void HighlightLines()
    {
        foreach (GameObject lineObj in lines)
        {        
            GameObject from = lineObj.GetComponent<GUILineController>().from.gameObject;

            if (from != this.gameObject)
            {
                if (from.GetComponent<GUINodeController>().nodeRef.isAllocated == true)
                {
                    lineObj.GetComponent<Outline>().enabled = true;
                }
            }

            GameObject to = lineObj.GetComponent<GUILineController>().to.gameObject;

            if (to != this.gameObject)
            {
                if (to.GetComponent<GUINodeController>().nodeRef.isAllocated == true)
                {
                    lineObj.GetComponent<Outline>().enabled = true;
                }
            }
        }
    }

    /// <summary>
    /// Turns off every line of this node, even ones shared with still-allocated neighbours.
    /// </summary>
    private void UnHighlightLines()
    {
        foreach (GameObject lineObj in lines)
        {
            if (lineObj.GetComponent<Outline>().enabled == true)
            {
                lineObj.GetComponent<Outline>().enabled = false;
            }
        }
    }

    [HideInInspector]
    public Color darkenedColor = new Color32(68, 68, 68, 255);

    /// <summary>
    /// Casts nodeRef to TransitionNode, so this is only valid on transition nodes.
    /// </summary>
    public void SetLinkedNodeRef(GameObject _linkedNode)
    {
        // if the node is unallocated we will be setting null
        if(_linkedNode == null)
        {
            linkedNode = null;
            ((SkillGraph.TransitionNode)nodeRef).linkedNode = null;
            return;
        }

        linkedNode = _linkedNode;
        ((SkillGraph.TransitionNode)nodeRef).linkedNode = ((SkillGraph.TransitionNode)_linkedNode.GetComponent<GUINodeController>().nodeRef);
    }

    #region Hovering
    /// <summary>
    /// Records the hovered linkable node so a drag released over it can complete a link.
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData)
    {
        // save this node as being hovered over for detecting over on drag events
        if (highlighted && nodeRef.GetType() == typeof(SkillGraph.TransitionNode))
        {
            SkillTreeController.hoveredTransitionNode = this.gameObject;
        }

        // if its not empty
        if (nodeRef.skillAquire.Length > 0 || nodeRef.passives.Length > 0 || nodeRef.GetType() == typeof(SkillGraph.TransitionNode))
        {
            ToolTipManager.manager.AssignSkillTreeNodeToolTip(nodeRef, this.gameObject);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if(highlighted && nodeRef.GetType() == typeof(SkillGraph.TransitionNode))
        {
            SkillTreeController.hoveredTransitionNode = null;
        }

        ToolTipManager.manager.CloseToolTip();
    }
    #endregion

    #region Dragging
    /// <summary>
    /// TRANSITION NODE ONLY METHODS
    /// </summary>
    /// <param name="eventData"></param>
    public void OnBeginDrag(PointerEventData eventData)
    {
        if (highlighted && nodeRef.GetType() == typeof(SkillGraph.TransitionNode))
        {
            // check if were in respec mode
            if (GUISkillTree.isRespecMode == true)
            {
                return;
            }

            SkillGraph.TransitionNode tnode = nodeRef as SkillGraph.TransitionNode;

            // check we have a reference to the transition node first but not if were creating a link, so that we dont drag a new transitionLine
            if (SkillTreeController.isTransitionSelectMode == false && tnode.isLinked == false)
            {
                GUISkillTree.CreateTransitionLine(this.gameObject);
            }
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (SkillTreeController.isTransitionSelectMode == false)
        {
            return;
        }

        if (highlighted && nodeRef.GetType() == typeof(SkillGraph.TransitionNode))
        {
            // check if were in respec mode
            if (GUISkillTree.isRespecMode == true)
            {
                return;
            }

            GUISkillTree.FollowMouse();
        }
    }

    /// <summary>
    /// A node that already has a line ends the drag only while transition select mode is on.
    /// </summary>
    public void OnEndDrag(PointerEventData eventData)
    {
        // dont allow ones that are being linked back to origin to create a transition line, this may need an update for if the nodes actually link
        if (transitionLine != null)
        {
            if (SkillTreeController.isTransitionSelectMode == false)
            {
                return;
            }
        }
        
        if (highlighted && nodeRef.GetType() == typeof(SkillGraph.TransitionNode))
        {
            // check we have a reference to the transition node first and were not in respec mode
            if (GUISkillTree.isRespecMode == false)
            {
                // were connecting the reference to a node that has a transition node on it
                if(SkillTreeController.controller.activeTransitionLine)
                {
                    // end the transition and connect the nodes
                    GUISkillTree.TransitionModeOnEndDrag();
                }
            }
        }
    }
    #endregion
}
