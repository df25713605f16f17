/*
 * Shows one layout box from a list and hides all the others.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Timers;


public class LayoutBoxManager : MonoBehaviour
{
    [SerializeField]
    public List<GameObject> LayoutBox;

    // Use this for initialization
    void Start()
    {
    }

    public void ActivateLayoutBox(int index)
    {
        // An index equal to Count passes this check and, matching no entry, hides every box;
        // negative or larger indices leave all boxes as they are.
        if (index > -1 && index <= LayoutBox.Count)
        {
            for (int i = 0; i < LayoutBox.Count; i++)
            {
                if (index == i)
                {
                    LayoutBox[i].SetActive(true);
                }
                else
                {
                    LayoutBox[i].SetActive(false);
                }
            }
        }
    }
}
