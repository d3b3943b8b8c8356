using UnityEngine;

﻿public class DissolveController : MonoBehaviour
{
    private float randomNum;
    void Awake()
    {
        randomNum = Random.Range(0f, 0.5f);
        GetComponent<SpriteRenderer>().material = Instantiate(GetComponent<SpriteRenderer>().sharedMaterial);
    }

    void OnDestroy()
    {
        Destroy(GetComponent<SpriteRenderer>().sharedMaterial);
    }

    // Update is called once per frame
    void Update()
    {
        GetComponent<SpriteRenderer>().material.SetFloat("_Edges", Mathf.PingPong(Time.time * randomNum, 0.8f));
    }
}
