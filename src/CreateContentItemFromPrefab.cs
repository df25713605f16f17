/*
 * Instantiates childPrefab under Parent at sibling position SetSiblingIndex (second by default).
 * Passing false to SetParent keeps the prefab's local layout rather than its world position.
 */
using UnityEngine;

public class CreateContentItemFromPrefab : MonoBehaviour
{
    public Transform Parent;
    public GameObject childPrefab;
    public int SetSiblingIndex = 1;

    public void InstantiateChild()
    {
        if (Parent != null && childPrefab != null)
        {
            GameObject instantiatedChild = GameObject.Instantiate(childPrefab) as GameObject;
            instantiatedChild.transform.SetParent(Parent, false);
            instantiatedChild.transform.SetSiblingIndex(SetSiblingIndex);
        }
    }
}
