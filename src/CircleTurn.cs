using UnityEngine;

public class CircleTurn : MonoBehaviour
{
	public float speed;
    // Start is called before the first frame update
    void Start()
    {
        
    }

	void OnGUI()
    {
		if (Event.current.type == EventType.Repaint)
			transform.Rotate(Vector3.forward * Time.deltaTime * speed);
    }
}
