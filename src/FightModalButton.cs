/*
 * Forwards a click to AlphaCanvas.ToggleSelection with this button's Image, its index and whether
 * it lists a player.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
public class FightModalButton : MonoBehaviour
{
    public AlphaCanvas fightModal;
    public int index;
    public bool isPlayer;
    public void OnClick()
    {
        fightModal.ToggleSelection(GetComponent<Image>(), index, isPlayer);
    }

}
