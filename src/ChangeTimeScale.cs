/*
 * Broadcasts the inspector-set nTimeScale through EventSystemExtension when invoked.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChangeTimeScale : MonoBehaviour
{
	public float nTimeScale = 1.0f;

	public void ChangeToNewTimeScale()
	{
		EventSystemExtension.TriggerChangeTimeScale(nTimeScale);
	}
}
