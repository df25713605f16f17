/*
 * Destroys the VentilatorLogic instance, then passes scene index 1 to the first Startup found.
 */
using UnityEngine;



public class ConfigButton : MonoBehaviour
{
    public void LoadScene()
    {
        Destroy(VentilatorLogic.Instance);

        Startup _StartUp = FindObjectOfType<Startup>();
        _StartUp.LoadSceneAsyncCoroutine(1);
    }
}
