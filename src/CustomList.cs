/*
 * Holds an inspector-editable list of serializable records, each with an object, numbers, a vector
 * and an int array. The two private helpers add a blank record or remove one by index.
 */
using UnityEngine;
using System.Collections.Generic;

// Experimental
// https://pressstart.vip/tutorials/2018/07/17/74/unity-inspector-list.html
public class CustomList : MonoBehaviour 
{
    [System.Serializable]
    public class MyClass
    {
        public GameObject AnGO;
        public int AnInt;
        public float AnFloat;
        public Vector3 AnVector3;
        public int[] AnIntArray = new int[0];
    }

    public List<MyClass>MyList = new List<MyClass>(1);
	
    void AddNew()
    {
        MyList.Add(new MyClass());
    }

    void Remove(int index)
    {
        MyList.RemoveAt(index);
    }
}
