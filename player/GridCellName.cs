// The scene's stand-in for seeing where a grid cell is: each storage cell is named by its grid and its
// row,column (e.g. "User Storage 0,0"), so that `click` and `drag` commands can point at one cell.
using UnityEngine;

public class GridCellName : MonoBehaviour
{
    void Start()
    {
        GridContainer cell = GetComponent<GridContainer>();
        gameObject.name = cell.storage.name + " " + cell.position[0] + "," + cell.position[1];
    }
}
