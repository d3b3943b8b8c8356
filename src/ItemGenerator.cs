/*
 * Builds a random item object: picks a base item of any class, sizes, names and gives an icon to
 * its UI element, rolls a uniform rarity, then draws affixes from per-group ID pools. Awake must
 * run first, since it copies each affix group's keys into affixGroupIDLists and fills
 * rarityColors. GenerateItem reads affixCounts by affix group, so entry i asks for that many
 * affixes from group i.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ItemGenerator : MonoBehaviour
{
    public static ItemGenerator instance;

	public enum Rarity
	{
		Salvaged,
		Forged,
		Enchanted,
		Blessed,
		God, // "Highest-Tier"
		RARITY_NUM
	}

	public GameObject baseItemPrefab;
	public Color rarity0;
	public Color rarity1;
	public Color rarity2;
	public Color rarity3;
	public Color rarity4;
	[HideInInspector] public Color[] rarityColors;

	/// <summary>
	/// One list of affix IDs per affix group, indexed by the group's enum value.
	/// </summary>
	private List<string>[] affixGroupIDLists = new List<string>[(int)Affix.AffixGroup.NUM_AFFIXGROUP];

	private void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}
		else if (instance != null)
			Destroy(gameObject);
		for (int i = 0; i < (int)Affix.AffixGroup.NUM_AFFIXGROUP; i++)
		{
			affixGroupIDLists[i] = new List<string>(ItemAffixDatabase.affixGroupDictionaries[i].Keys);
		}
		rarityColors = new Color[] { rarity0, rarity1, rarity2, rarity3, rarity4 };
	}

	public GameObject GenerateItem(int[] affixCounts, StorageID storageID)
	{
		Item baseData = ItemDatabase.GetRandomItemRef(ItemDatabase.ItemClass.ANY);
		GameObject newItem = Instantiate(baseItemPrefab);
		GridElement itemComponent = newItem.GetComponent<GridElement>();

		RectTransform slotSize = newItem.GetComponent<RectTransform>();
		// Each size unit is 45 pixels, with size[1] setting width and size[0] height, so size {2,
		// 1} gives a slot 45 wide and 90 tall.
		slotSize.sizeDelta = new Vector2(baseData.size[1] * 45, baseData.size[0] * 45);

		// Integer Random.Range excludes its maximum, so rarity is uniform over the five tiers and
		// never RARITY_NUM.
		Rarity startingRarity = (Rarity)UnityEngine.Random.Range(0, (int)Rarity.RARITY_NUM);


		itemComponent.itemData = new ItemData(baseData.baseItemID, baseData.displayName, startingRarity, new List<AffixEntry>(), new int[] { 0, 0 }, storageID);
		
		newItem.name = itemComponent.itemData.itemName;
		newItem.GetComponent<UnityEngine.UI.Image>().sprite = baseData.icon;

		for (int i = 0; i < affixCounts.Length; i++)
		{
			for (int j = 0; j < affixCounts[i]; j++)
			{
				string affixGroupID = affixGroupIDLists[i][UnityEngine.Random.Range(0, affixGroupIDLists[i].Count)];
				// Re-rolls duplicate IDs. The Count check compares the item's affixes from this
				// pool against this pool's size, which keeps the loop from spinning forever once no
				// unused IDs can remain.
				while (itemComponent.itemData.affixes.Exists((x) => (x.affixID == affixGroupID)) && itemComponent.itemData.affixes.FindAll((x) => (x.affixGroup == i)).Count != affixGroupIDLists[i].Count)
				{
					affixGroupID = affixGroupIDLists[i][UnityEngine.Random.Range(0, affixGroupIDLists[i].Count)];
				}
				// If the pool ran out, the duplicate stays unused and the rest of this group is
				// skipped; later groups still roll.
				if (itemComponent.itemData.affixes.Exists((x) => (x.affixID == affixGroupID))) //in the rare case that it can't find one, just exit from affixes
					break;
				// Affix roll value is 1 to 99, since integer Random.Range excludes 100.
				int rng = UnityEngine.Random.Range(1, 100);

				AffixEntry newAffix = new AffixEntry(affixGroupID, i, rng);
				itemComponent.itemData.affixes.Add(newAffix);
			}
		}
		return newItem;
	}
}
