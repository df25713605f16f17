/*
 * Sets an Image's sprite to the array entry chosen by an enum value.
 */
using UnityEngine;
using UnityEngine.UI;

public class IconEnumerator : MonoBehaviour
{
    public Image myImage;
    public Sprite[] mySprites;
    
    private void Start()
    {
        if(myImage == null) {
            myImage = gameObject.GetComponent<Image>();
        }
    }

    public void ConvertEnumToValue(int valFromEnum) {
        if(myImage != null && mySprites.Length != 0) {
            // The value indexes mySprites directly, so it must be within the array's range.
            myImage.sprite = mySprites[valFromEnum];
        }
    }
}
