/*
 * Instantiates under root every car prefab from Resources whose name contains any key of
 * Player.carList, once per matching key. It then enables CarGeneratorManager, after those cars
 * exist.
 */
using System;
using UnityEngine;

public class PrefabsLoadManager : MonoBehaviour
{
    private const string CAR_PREFABS_PATH = "Prefabs/Cars";

    public Transform root;

    private void Start()
    {
        foreach (var prefab in Resources.LoadAll<GameObject>(CAR_PREFABS_PATH))
        {
            foreach (var item in Player.carList.Keys)
            {
                if (prefab.name.Contains(item))
                {
                    Instantiate(prefab, root);
                }
            }
        }
        GetComponent<CarGeneratorManager>().enabled = true;
    }
}
