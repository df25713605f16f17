using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;

public class CreateScrollList : MonoBehaviour
{

    //This is a generic script that can populate any list


    public bool bHideFirstButton = false;
    public string ActivatedMode;

    public string key;

    private List<ElementButton> currentElements = new List<ElementButton>();


    public GameObject hiddenFirstElementButton;
    public GameObject sampleElementButton; //The Element Button is a dumb holder that can be used for all buttons in the scrollview for easy access

    public Sprite activeSprite;

    public List<Item> itemList;

    public Transform contentPanel;  //This is the game object whose vertical layout group will take care of the table structure    

    public bool bPopulateAtStart = false;

    void Start()
    {
        
        if (bPopulateAtStart)
        {
            PopulateElementList();
        }
    }

    //Fills the List with Elements
    public void PopulateElementList()
    {
        for (int i = 0; i < itemList.Count; i++)
        {
            Item item = itemList[i];

            GameObject newButton;

            //Instantiates the prefabs from the sample element list
            if (bHideFirstButton && hiddenFirstElementButton != null && i==0)
            {
                newButton = Instantiate(hiddenFirstElementButton) as GameObject;
            }
            else
            {
                newButton = Instantiate(sampleElementButton) as GameObject;
            }
            
            newButton.transform.SetParent(contentPanel, false);

            //fills in name
            ElementButton tempElementButton = newButton.GetComponent<ElementButton>();
            
            if (tempElementButton == null)
            {
                tempElementButton = newButton.GetComponentInChildren<ElementButton>();
            }
            Button button =  newButton.GetComponentInChildren<Button>(); //This is the actual button behind the list entry, it has a lister attached
            button.name = item.keyName;
            tempElementButton.readThisName.text = item.readableName;
            tempElementButton.readThisName.name = item.keyName;
            tempElementButton.name = item.keyName;
            tempElementButton.myScrollList = this;
            tempElementButton.myItem = item;
           
            //Update GameObject Sprite
            if (activeSprite != null)
            {
                button.GetComponent<Image>().sprite = activeSprite;
            }
           
            //Note that the default scrolllist doesn't need any sprites, as its just used as a text list
            if (tempElementButton.myImage != null && item.mySprite!=null)
            {
                tempElementButton.myImage.sprite = item.mySprite;
            }

            currentElements.Add(tempElementButton);

            newButton.transform.localScale = new Vector3(1, 1, 1);

        }
    }

    public void RemoveElementButton(ElementButton eb)
    {
        currentElements.Remove(eb);
    }

    //This is used when deleted the complete list;
    public void ClearElementList()
    {
        foreach (ElementButton eb in currentElements)
        {
            Transform row = eb.transform;
            while (row.parent != null && row.parent != contentPanel)
            {
                row = row.parent;
            }
            Destroy(row.parent == contentPanel ? row.gameObject : eb.gameObject);
        }

        currentElements.Clear();

        itemList.Clear();
    }


    //Input a new list
    public void FillList(List<Item> myItems)
    {
        itemList = myItems;
    }

    public void AddSingleCloneWithNewName(string name, int siblingIndex = 0)
    {
        Item item = new Item();
        item.readableName = name;
        //Copy the sprite from the first element in the list (This is horrific programming)
        if (itemList.Count > 0)
            item.mySprite = itemList[0].mySprite;
      
        GameObject newButton = Instantiate(sampleElementButton) as GameObject;
        item.keyName = name + newButton.GetInstanceID().ToString();
        newButton.transform.SetParent(contentPanel, false);

        ElementButton tempElementButton = newButton.GetComponent<ElementButton>();

        if (tempElementButton == null)
        {
            tempElementButton = newButton.GetComponentInChildren<ElementButton>();
        }

        Button button = newButton.GetComponentInChildren<Button>(); //This is the actual button behind the list entry, it has a lister attached
        button.name = item.keyName;
        tempElementButton.readThisName.text = item.readableName;
        tempElementButton.readThisName.name = item.keyName;
        tempElementButton.name = item.keyName;
        tempElementButton.myScrollList = this;
        tempElementButton.myItem = item;

        //Update GameObject Sprite
        if (activeSprite != null)
        {
            button.GetComponent<Image>().sprite = activeSprite;
        }

        //Note that the default scrolllist doesn't need any sprites, as its just used as a text list
        if (tempElementButton.myImage != null && item.mySprite != null)
        {
            tempElementButton.myImage.sprite = item.mySprite;
        }

        currentElements.Add(tempElementButton);
        newButton.transform.SetSiblingIndex(siblingIndex);
        newButton.transform.localScale = new Vector3(1, 1, 1);
        
    }

    public void AddSingleCloneWithNewName(Text name)
    {
        if(currentElements.Count > 0) //hotfix for weaning graph leftStop/RightStop etc...
        {
            AddSingleCloneWithNewName(name.text, 1);
        }
        else
        {
            AddSingleCloneWithNewName(name.text);
        }
    }

    public void RegisterScrollList()
    {
    }

    void OnDestroy()
    {
    }
}
