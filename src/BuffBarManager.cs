/*
 * Places buff icons side by side in this object, each new copy shifted 45 units further along x
 * for every icon already added.
 */
using UnityEngine;

public class BuffBarManager : MonoBehaviour
{
   float nextBuffPos;
   int buffCount;

   void Awake()
   {
   }

   public void addBuffIcon(GameObject buff)
   {
      GameObject newBuff = Instantiate(buff, transform, false);
      // The offset is the copy's own local x plus 45 per earlier icon; the third icon gets its x
      // plus 90.
      nextBuffPos = newBuff.GetComponent<RectTransform>().localPosition.x + 45 * buffCount;
      newBuff.GetComponent<RectTransform>().anchoredPosition3D += new Vector3(nextBuffPos, 0);
      buffCount += 1;
   }

   public void clearBuffIcons()
   {

   }

   void Update()
   {

   }

}
