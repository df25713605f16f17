/*
 * Instantiates the gLung prefab as a child of this object at Start; MakeLung does nothing without
 * a prefab or once a lung exists.
 */
using UnityEngine;

public class MakeLungTest : MonoBehaviour
{

    public GameObject gLung;
    GameObject currentLung;

    // Use this for initialization
    void Start()
    {
        MakeLung();
    }

    public void MakeLung()
    {
        if (gLung != null && currentLung == null)
        {
            currentLung = Instantiate(gLung) as GameObject;
            currentLung.transform.SetParent(this.gameObject.transform, false);
        }
    }
}
