/*
 * Builds one inventory grid of GridContainer cells at Awake and registers it in
 * Inventory.storageGrids under its storageID. Inventory reads gridContainerArray,
 * occupiedGridContainers and itemList when placing and moving items, and indexes cells as [row,
 * column].
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class StorageGrid : MonoBehaviour
{

    [Header("Debug Only")]
    public List<GridContainer> occupiedGridContainers;
    /// <summary>
    /// The array is inventorySize[0] rows by inventorySize[1] columns. For example, {4, 6} gives 24
    /// cells, with [3, 5] as the last one.
    /// </summary>
    public GridContainer[,] gridContainerArray;
    /// <summary>
    /// This is a HashSet, so adding an item that is already listed has no effect.
    /// </summary>
    public HashSet<GridElement> itemList;
    
    [Header("Inventory Grid")]
    public StorageID storageID;
    public GameObject inventoryGrid; // Background Panel
    public int[] inventorySize = new int[2];

    [Header("Grid Container Data")]
    public GameObject gridContainer; // Graphical grid spot
    public Sprite containerImage;   // Optional image for container
    public int gridContainerSize;
    [Header("Grid Element Panel Layer Refs")]
    public GameObject inventoryItems;

    private void Awake()
    {
        occupiedGridContainers = new List<GridContainer>();
        itemList = new HashSet<GridElement>();
        gridContainerArray = new GridContainer[inventorySize[0], inventorySize[1]];
        for (int i = 0; i < inventorySize[0]; i++)
        {
            for(int j = 0; j < inventorySize[1]; j++)
            {
                // Create and store references to game objects
                GameObject gridContainerInstance = Instantiate(gridContainer, inventoryGrid.transform);
                GridContainer gridContainerComponent = gridContainerInstance.GetComponent<GridContainer>();
                gridContainerComponent.storage = this;
                // Cells are created row by row, so child order under inventoryGrid matches the
                // [row, column] order stored here.
                gridContainerComponent.position = new int[] {i, j};
                gridContainerComponent.GetComponent<Image>().sprite = containerImage;
                gridContainerArray[i, j] = gridContainerComponent;
            }
        }

        // Inventory.Awake assigns a new dictionary, so this registration relies on that Awake
        // having run first. A second grid with the same storageID is logged and not registered.
        if (!Inventory.storageGrids.ContainsKey(storageID))
        {
            Inventory.storageGrids.Add(storageID, this);
        }
        else Debug.LogError("ERROR: Multiple of the same storage grid.");

    }

    public void ToggleCanvas()
    {
        if (gameObject.activeSelf)
        {
            gameObject.SetActive(false);
        }
        else gameObject.SetActive(true);
    }
}
