using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Singleton that tracks the item on the cursor, the highlighted cells and the player's currency,
/// and moves items between storage grids.
/// </summary>
public class Inventory : MonoBehaviour
{
    public static Inventory manager;
    static Currency currentCurrency;

    [Header("Debug")]
    public GridElement cursorItem;
    public GameObject cursorItemLayer;
    public Vector3 itemPlaceLocation;
    public GridElement cursorHoveredItem;
    int x_highlighted;
    int y_highlighted;
    bool isBlockedByMultiple;

    public Vector3 lastPosition;
    public int[] lastCoords;
    public bool isMouseInInventory;
    public bool isMouseInEquipment;
    public GameObject hoveredEquipmentContainer;

    public static GridContainer hoveredGridContainer;
    /// <summary>
    /// Recreated in every Inventory Awake, so grids register in their own Awake only after this one
    /// has run; script order matters.
    /// </summary>
    public static IDictionary<StorageID, StorageGrid> storageGrids; // (StorageElementGrid, StorageGameObject)
    Stack highlightedStack;

    private void Awake()
    {
        // Runs before the singleton check, so a duplicate Inventory still wipes the registry
        // before destroying itself.
        storageGrids = new Dictionary<StorageID, StorageGrid>();
        if (manager == null)
        {
            manager = this; 
        }
        else if (manager != null) Destroy(gameObject);
        highlightedStack = new Stack();
    }

    private void Start()
    {
        // Adds to whatever balance exists, so each Start adds the starting amount again; with a
        // null balance it starts from a default Currency.
        ModifyCurrentCurrency(new Currency(800, 80, 80));
    }

    public static void ModifyCurrentCurrency(Currency amount)
    {
        // Lazily creates the balance so currency can be added or checked before Start has run.
        if (currentCurrency == null) currentCurrency = new Currency();
        currentCurrency += amount;
        // for testing currency window
        HUDManager.manager.currencyDisplayController.UpdateCurrencyDisplay(currentCurrency);
    }

    public static bool CheckEnoughCurrentCurrency(Currency amount)
    {
        if (currentCurrency == null) currentCurrency = new Currency();
        // Return false if amount exceeds current currency, otherwise true
        return amount <= currentCurrency;
    }

    /// <summary>
    /// Clears an item's links to its grid cells and storage. For a cursor item, only cells still
    /// owned by cursorItem are released, so cells already taken over by another item keep their
    /// owner.
    /// </summary>
    public void DeleteItemRecords(GridElement itemElement, bool isCursorItem)
    {
        // Read before any records are cleared; the item's storage reference itself is left in
        // place.
        StorageGrid storage = itemElement.GetComponent<GridElement>().storage;
        itemElement.equippedAt = null;
        itemElement.itemData.storageID = StorageID.None;
        // Items with no occupied cells, such as shop or equipment items, are not removed from
        // itemList by this method.
        if (itemElement.occupied.Count != 0)
        {
            foreach (GridContainer gc in itemElement.occupied)
            {
                if (storage.occupiedGridContainers.Contains(gc))
                {
                    storage.occupiedGridContainers.Remove(gc);
                }
                // Deletes from cursor item
                if (!isCursorItem || isCursorItem && gc.occupiedBy == cursorItem)
                {
                    // Nullify ownership of container by item object
                    gc.occupiedBy = null;
                }
            }
            // Delete references from item element
            itemElement.occupied.Clear();
            // Delete item from specific grid item list record
            storage.itemList.Remove(itemElement);
        }
    }

    public void SetCursorItem(GridElement item)
    {
        cursorItem = item;
        // Records are cleared after cursorItem is assigned, because the ownership test in
        // DeleteItemRecords compares against cursorItem.
        DeleteItemRecords(cursorItem, true);
        cursorItem.transform.SetParent(cursorItemLayer.transform);
        // Turns off raycasts so the held item does not block pointer events to the cells
        // underneath it.
        item.GetComponent<Image>().raycastTarget = false;
        item.transform.SetAsLastSibling(); // may not be needed
    }

    public void RemoveItemFromUserStorage(GridElement itemInUserStorage)
    {
        DeleteItemRecords(itemInUserStorage, false);
        Destroy(itemInUserStorage.gameObject); 
    }

    /// <summary>
    /// Places an item with its top-left cell at column _x and row _y. Size is [rows, columns]. No
    /// bounds check, so the item must fit inside the grid.
    /// </summary>
    public void PlaceInCoordinates(GridElement itemGridElement, int _x, int _y, StorageGrid storage)
    {
        int gridContainerSize = storage.gridContainerSize;
        int[] itemSize = itemGridElement.ItemRef.size;
        itemPlaceLocation = storage.gridContainerArray[_y, _x].transform.localPosition;
        itemGridElement.itemData.coordinates = new int[] { _y, _x };
        // Moves from the cell centre to its top-left corner, then to the item's centre. With size
        // 64 and a 2-row by 3-column item: x goes -32 + 96 = +64, y goes +32 - 64 = -32.
        float loc_x = itemPlaceLocation[0] - gridContainerSize / 2;
        float loc_y = itemPlaceLocation[1] + gridContainerSize / 2;
        loc_x += gridContainerSize * itemSize[1] / 2f;
        loc_y -= gridContainerSize * itemSize[0] / 2f;
        itemPlaceLocation = new Vector3(loc_x, loc_y, 0); // shift 64/2 + (64 * i)
        itemGridElement.transform.localPosition = itemPlaceLocation;

        if (itemGridElement.occupied == null)
        {
            itemGridElement.occupied = new List<GridContainer>();
        }
        // Place onto grid container spots
        // Start with top-left corner at start x, y and iterate for item size and specific container
        for (int i = _x; i < _x + itemSize[1]; i++)
        {
            for (int j = _y; j < _y + itemSize[0]; j++)
            {
                // Appends without checking for duplicates, so overlapping placements can list a
                // cell twice; DeleteItemRecords removes only one entry per cell.
                storage.occupiedGridContainers.Add(storage.gridContainerArray[j, i]);
                itemGridElement.occupied.Add(storage.gridContainerArray[j, i]);
                // Declare full ownership of container by item object
                storage.gridContainerArray[j, i].occupiedBy = itemGridElement;
            }
        }
    }

    public void MoveItemInstanceToEquipmentContainer(GridElement itemInstance, Vector3 containerLocation)
    {
        itemInstance.transform.position = containerLocation;
    }

    /// <summary>
    /// Drops the item into newStorage at the last highlighted coordinates. If another item sits
    /// under it, that item is swapped onto the cursor.
    /// </summary>
    public void PlaceItem(StorageGrid newStorage, GridElement itemToPlace)
    {
        // Failsafe in case not initialized
        if (!itemToPlace)
        {
            Debug.Log("ERROR: Attempted to place null item.");
            return;
        }
        // Placing across two or more items is refused once, and the flag is cleared so the next
        // Highlight decides again.
        if (isBlockedByMultiple)
        {
            isBlockedByMultiple = false;
            return;
        }
        // Return early if not hovering anywhere over interactive areas
        if (!isMouseInInventory && !isMouseInEquipment)
        {
            Debug.Log("Not on grid.");
            return;
        }
        // Reparent item continuer to storage grid location
        if (newStorage)
        {
            itemToPlace.transform.SetParent(newStorage.inventoryItems.transform);
            itemToPlace.storage = newStorage;
        }
        else
        {
            Debug.Log("ERROR: Attempted to place item in invalid storage grid.");
            return;
        }

        // Placement into specific grid
        if (isMouseInEquipment)
        {
            itemToPlace.transform.position = itemPlaceLocation;
        }
        else if (isMouseInInventory)
        {
            // Handling for shop contianer
            if (newStorage is ShopContainer)
            {
                itemToPlace.transform.position = newStorage.inventoryItems.transform.position;
            }
            else PlaceInCoordinates(itemToPlace, x_highlighted, y_highlighted, newStorage);
            
        }
        newStorage.itemList.Add(itemToPlace);
        // Compares against the old storageID, so quest icons refresh only when an item first
        // enters user storage in town, before the field is overwritten.
        if (GameManager.IsInTown && newStorage.storageID == StorageID.UserStorage && 
            itemToPlace.itemData.storageID != StorageID.UserStorage)
        {
            TownManager.UpdateAllNPCQuestIcons();
        }
        itemToPlace.itemData.storageID = newStorage.storageID;
        if (cursorHoveredItem == null)
        {
            if (itemToPlace == cursorItem)
            {
                ToolTipManager.manager.AssignItemToolTip(itemToPlace, false);
                itemToPlace.GetComponent<GridElement>().HighlightItem();
                cursorItem = null;
            }
        }
        else
        {
            ToolTipManager.manager.CloseToolTip();
            ToolTipManager.manager.AssignItemToolTip(itemToPlace, false);
            // Swap: the item found by Highlight under the placed item moves onto the cursor and
            // gives up its cells.
            SetCursorItem(cursorHoveredItem);
        }
    }

    public void OpenItemDestroyPrompt()
    {
        ModalData data = new ModalData();
        data.title = "Destroy item on cursor?";
        // Needs cursorItem to be set; it is dereferenced here with no null check.
        data.prompt = cursorItem.itemData.itemName;
        ButtonData btnData1 = new ButtonData();
        btnData1.title = "Yes";
        btnData1.function = ModalWindowController.controller.ClosePanel;
        // Both handlers run on Yes: the panel closes, then the item is destroyed.
        btnData1.function += DestroyCursorItem;
        data.buttonData1 = btnData1;
        ButtonData btnData2 = new ButtonData();
        btnData2.title = "No";
        btnData2.function = ModalWindowController.controller.ClosePanel;
        data.buttonData2 = btnData2;
        ModalWindowController.controller.ShowModal(data);
    }

    public void DestroyCursorItem()
    {
        Destroy(cursorItem.gameObject);
        cursorItem = null;
    }

    public void ResetHighlighted()
    {
        if (highlightedStack == null)
        {
            return;
        }
        cursorHoveredItem = null;
        isBlockedByMultiple = false;
        // Pops cells in reverse push order, reverting each cell's highlight until the stack is
        // empty.
        while (highlightedStack.Count != 0)
        {
            // cast to grid container type
            ((GridContainer)highlightedStack.Peek()).RevertHighlight();
            highlightedStack.Pop();
        }
    }

    /// <summary>
    /// Highlights the cells the cursor item would cover from (_x, _y). It records the target
    /// coordinates, the single item under it to swap, and whether two or more items block
    /// placement.
    /// </summary>
    public void Highlight(int _x, int _y, StorageGrid storage)
    {
        x_highlighted = _x; // record for later placement
        y_highlighted = _y; // record for later placement

        isBlockedByMultiple = false; // record for later placement

        List<GridElement> itemsInPathOfCursor = new List<GridElement>(); // check if there are two or more items

        int[] itemSize = cursorItem.ItemRef.size; // get dimensions of item on cursor
        // Start with top-left corner of item and iterate over the dimensions of item grid size
        for (int j = y_highlighted; j < y_highlighted + itemSize[0]; j++)
        {
            // No bounds check: the caller must keep the item's footprint inside the grid or the
            // array index throws.
            for (int i = x_highlighted; i < x_highlighted + itemSize[1]; i++)
            {
                GridContainer gc = storage.gridContainerArray[j, i];
                // push container to stack to record highlighted cells
                highlightedStack.Push(gc);
                // Check if container is already in use (has some item occupying it)
                if (storage.occupiedGridContainers.Contains(gc))
                {
                    // Collect multiple items that gap across in path of cursor 
                    if (!itemsInPathOfCursor.Contains(gc.occupiedBy) && gc.occupiedBy != null)
                        itemsInPathOfCursor.Add(gc.occupiedBy);

                    gc.HighlightInvalidCell();
                    // Means mouse is to the left or up of item on grid container
                    if (cursorHoveredItem != cursorItem)
                    {
                        cursorHoveredItem = gc.occupiedBy;
                    }
                }
                else gc.HighlightCell();
            }
        }

        // If more than 1 items found in path of cursor, then we turn off placement
        if (itemsInPathOfCursor.Count > 1)
        {
            isBlockedByMultiple = true;
        }
    }

    // return true if moved to other side, false if not
    public bool QuickMoveOccupanceSearchAndMove(GridElement itemObject, StorageGrid oppositeSideStorage)
    {
        GridContainer[,] gridContainerArray = oppositeSideStorage.gridContainerArray;
        int[] itemObjectDimensions = itemObject.ItemRef.size;

        // Start with top-left corner and check all dimensions of item in corresponding double for-loop
        for (int i_base = 0; i_base < gridContainerArray.GetLength(/*ROW COUNT*/0); i_base++)
        {
            for (int j_base = 0; j_base < gridContainerArray.GetLength(/*COL COUNT*/1); j_base++)
            {
                bool fits = true;
                // The fits test ends the outer loop; break only leaves the inner loop.
                for (int j = i_base; j < i_base + itemObjectDimensions[0] && fits; j++)
                {
                    for (int i = j_base; i < j_base + itemObjectDimensions[1]; i++)
                    {
                        // Break out of double-nested loop entirely if iterating outside OR container occupied
                        if (j >= gridContainerArray.GetLength(0) ||
                            i >= gridContainerArray.GetLength(1) ||
                            oppositeSideStorage.occupiedGridContainers.Contains(gridContainerArray[j, i]))
                        {
                            fits = false;
                            break;
                        }
                    }
                }
                if (!fits) continue;
                // Records are cleared before placing so the old grid's cells are freed. PlaceItem
                // can still return early, for example when the mouse is outside both areas,
                // leaving the item without records.
                DeleteItemRecords(itemObject, false); 
                // Correct global variables from base case indices
                x_highlighted = j_base; 
                y_highlighted = i_base;
                // The found cells are free, so the refusal or swap left by the cursor's last
                // highlight does not apply.
                ResetHighlighted();
                // If not broken out upon, we can place the item
                PlaceItem(oppositeSideStorage, itemObject);
                // UN-highlight items of old location
                itemObject.GetComponent<GridElement>().ResetHighlighted();
                return true; // signal we move to other side
            }
        }
        return false;
    }

    public void SetCursorLayer(bool isPanelOpen, StorageGrid storage)
    {
        if (isPanelOpen)
        {
            // Set to DimensionsPanel to fix interactability/hovering issue
            if (cursorItem)
            {
                // Set to relevant child grid (user/shop) layer
                cursorItem.transform.SetParent(storage.inventoryItems.transform);
            }
        }
        // Conditions for closing inventory panel
        else
        {
            // Set back to CursorItemLayer
            if (cursorItem)
            {
                cursorItem.transform.SetParent(cursorItemLayer.transform);
            }
        }
    }

    // Reset everything if not inside inventory canvas
    void Update()
    {
        // While the mouse is outside the inventory and an item is held, highlights are cleared
        // every frame so stale cells do not stay lit.
        if (!isMouseInInventory && cursorItem)
        {
            ResetHighlighted(); // reset instead of clear as it doesn't reset empties
        }
        if (!isMouseInInventory && !isMouseInEquipment && Input.GetMouseButtonDown(0) && cursorItem)
            Debug.Log("Not on grid.");
    }
}
