/*
 * One cell of a storage grid. It turns pointer events into placing, picking up and quick-moving
 * items, and it draws a placement highlight for the held item. While the pointer is in a cell and
 * an item is held, Update maps the pointer to a half-cell index. HighlightCalc turns that index
 * into the top-left cell the item would cover, and the inventory highlights from there. The static
 * Inventory.hoveredGridContainer and isPointerInContainer track the hovered cell, and the handlers
 * read storage and position.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GridContainer : MonoBehaviour, IPointerDownHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerEnterHandler, IPointerExitHandler
{
    private Inventory inventory;
    [HideInInspector] public StorageGrid storage;


    private Image image;
    private Color defaultColor;


    /// <summary>
    /// Item size in rows, then columns, taken from the held or occupying item on enter.
    /// </summary>
    public int[] itemSize;
    private int x;
    private int y;

    [Header("Debug Only")]
    public bool isPointerInContainer;
    public int[] position;
    public GridElement occupiedBy;

    public Color highlightColor;
    public Color invalidHighlightColor = Color.red;

    void Start()
    {
        occupiedBy = null;
        inventory = Inventory.manager;
        image = GetComponent<Image>();
        defaultColor = image.color;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
    }

    public void OnDrag(PointerEventData data)
    {
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        Inventory.hoveredGridContainer = this;
        inventory.isMouseInInventory = true;

        if (inventory.cursorItem)
        {
            // Pointing the held item at this grid lets its drag end place it here.
            inventory.cursorItem.storage = storage;
            itemSize = inventory.cursorItem.ItemRef.size;
            if (occupiedBy && ToolTipManager.manager.toolTipObject != occupiedBy)
            {
                ToolTipManager.manager.AssignItemToolTip(occupiedBy);
            }
        }
        else if (occupiedBy)
        {
            itemSize = occupiedBy.ItemRef.size;
            if(ToolTipManager.manager.toolTipObject != occupiedBy)
            {
                // With nothing held, the occupant's own enter logic lights all its cells and shows
                // its tooltip.
                occupiedBy.OnPointerEnter_();
            }
        }
        isPointerInContainer = true;
    }


    public void OnPointerExit(PointerEventData eventData)
    {
        Inventory.hoveredGridContainer = null;
        // Raycasts the HUD to find any grid cell now under the pointer. The occupant's exit runs
        // only when that cell holds a different item or no cell was hit, so moving across the
        // cells of one item keeps its highlight.
        List<RaycastResult> results = new List<RaycastResult>();
        HUDManager.manager.GetComponent<GraphicRaycaster>().Raycast(eventData, results);

        //get first grid container hit if any
        RaycastResult firstHit = results.Find(x => x.gameObject.GetComponent<GridContainer>());

        //get other grid container if any (for raycasting cretion)
        if (firstHit.isValid)
        {
            if(firstHit.gameObject.GetComponent<GridContainer>().occupiedBy != occupiedBy && occupiedBy)
            {
                occupiedBy.OnPointerExit_();
            }
        }
        else
        {
            if(occupiedBy)
            {
                occupiedBy.OnPointerExit_();
            }
        }


        if (inventory.cursorItem)
        {
            inventory.cursorItem.storage = null;
        }

        isPointerInContainer = false;
        inventory.isMouseInInventory = false;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        isPointerInContainer = true;
        if (inventory.cursorItem)
        {
            // Places the held item here. If an item is still held afterwards, such as one that was
            // swapped out, its size becomes the size used for highlighting.
            inventory.PlaceItem(storage, Inventory.manager.cursorItem);
            if (inventory.cursorItem)
            {
                itemSize = inventory.cursorItem.ItemRef.size;
            }
        }
        else if (occupiedBy)
        {
            ToolTipManager.manager.CloseToolTip();
            // With Shift held, the occupant moves straight to the opposite grid; otherwise it is
            // picked up.
            if (KeyBinder.GetKey(KeyCode.LeftShift))
            {
                Inventory.manager.QuickMoveOccupanceSearchAndMove(occupiedBy, HUDManager.FindOppositeStorageGrid(storage));
            }
            else
            {
                Inventory.manager.SetCursorItem(occupiedBy);
            }
        }
    }
    public void OnEndDrag(PointerEventData eventData)
    {
        if (inventory.cursorItem)
        {
            inventory.cursorItem.OnEndDrag(null);

            if (Inventory.hoveredGridContainer)
            {
                Inventory.hoveredGridContainer.isPointerInContainer = true;
                if (inventory.cursorItem)
                {
                    Inventory.hoveredGridContainer.itemSize = inventory.cursorItem.ItemRef.size;
                }
            }
        }
    }

    public void HighlightCell()
    {
        image.color = highlightColor;
    }

    public void HighlightInvalidCell()
    {
        image.color = invalidHighlightColor;
    }

    public void RevertHighlight()
    {
        image.color = defaultColor;
    }

    /// <summary>
    /// Picks the top-left cell for the held item so the item centres on the pointer, one axis at a
    /// time, using half-cell indices; a grid 6 wide has indices 0 to 11. An item of width 1 simply
    /// uses this cell. For width 2 with the pointer in the right half of column 2, the index is 5.
    /// That is past the low edge and below the high threshold 2*5+1-2=9, so 5-2=3 rounds up to 4
    /// and halves to x=2, covering columns 2 and 3. The left half gives index 4, so x=1. Near an
    /// edge the start clamps to 0 or to size minus width, and high wins if both apply.
    /// </summary>
    void HighlightCalc(int[] halfSquareIndex)
    {
        int[] inventorySize = new int[2];

        inventorySize[0] = storage.inventorySize[0] - 1;
        inventorySize[1] = storage.inventorySize[1] - 1;

        if (itemSize[0] == 1)
        {
            y = (position[0]);
        }
        else
        {
            bool lowEdge = (halfSquareIndex[0] <= itemSize[0]);
            bool highEdge = (halfSquareIndex[0] >= inventorySize[0] * 2 + 1 - itemSize[0]);
            if (lowEdge || highEdge)
            {
                if (lowEdge)
                {
                    y = (0);
                }
                if (highEdge)
                {
                    y = (inventorySize[0] - itemSize[0] + 1);
                }
            }
            else
            {
                y = FindNearestMultipleOfTwo(halfSquareIndex[0] - itemSize[0]) / 2;
            }
        }

        if (itemSize[1] == 1)
        {
            x = (position[1]);
        }
        else
        {
            bool lowEdge = (halfSquareIndex[1] <= itemSize[1]);
            bool highEdge = (halfSquareIndex[1] >= inventorySize[1] * 2 + 1 - itemSize[1]);

            if (lowEdge || highEdge)
            {
                if (lowEdge)
                {
                    x = (0);
                }
                if (highEdge)
                {
                    x = (inventorySize[1] - itemSize[1] + 1);
                }
            }
            else
            {
                x = FindNearestMultipleOfTwo(halfSquareIndex[1] - itemSize[1]) / 2;
            }
        }

        inventory.Highlight(x, y, storage);
    }
    /// <summary>
    /// Rounds an odd value up to the next even one, for example 3 to 4 and -1 to 0, and returns
    /// even values unchanged.
    /// </summary>
    int FindNearestMultipleOfTwo(int value)
    {
        int remainder = value % 2;
        int integerMultiple = value - remainder;
        if (remainder >= 1)
        {
            integerMultiple += 2;
        }
        return integerMultiple;
    }
    void UpdateHighlightData()
    {
        if (isPointerInContainer && inventory.cursorItem)
        {
            Vector2 positionOnLayout;
            // The null camera suits a screen space overlay canvas. The signs relative to the
            // cell's pivot pick the half: below it is the lower half of the row, and right of it
            // is the right half of the column.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(transform as RectTransform, Input.mousePosition, null, out positionOnLayout);

            int[] result = new int[2];
            if (positionOnLayout.y < 0)
            {
                result[0] = (2 * position[0] + 1);
            }
            if (positionOnLayout.y >= 0)
            {
                result[0] = (2 * position[0]);
            }
            if (positionOnLayout.x > 0)
            {
                result[1] = (2 * position[1] + 1);
            }
            if (positionOnLayout.x <= 0)
            {
                result[1] = (2 * position[1]);
            }

            // Both the item's and the inventory's old highlights are cleared so that only the
            // current placement stays lit.
            inventory.cursorItem.ResetHighlighted();

            inventory.ResetHighlighted();

            HighlightCalc(result);
        }
    }
    private void Update()
    {
        // Every cell runs this, but UpdateHighlightData acts only in cells whose
        // isPointerInContainer is set while an item is held.
        if (inventory.isMouseInInventory)
        {
            UpdateHighlightData();
        }
    }
}
