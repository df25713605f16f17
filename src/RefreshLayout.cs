/*
 * Forces a Vertical or Horizontal LayoutGroup on this object to rebuild by nudging its spacing by
 * a tiny amount. The nudge can be triggered at chosen lifecycle points, every frame, or by a
 * shared refresh event. On an active object it repeats each frame for 0.15 seconds; on an inactive
 * one it happens once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RefreshLayout : MonoBehaviour {
	private VerticalLayoutGroup vertGroup;
	private HorizontalLayoutGroup horiGroup;
	private bool recalculate = false;
	private float f_initDuration = 0.15f;
	[SerializeField] private bool b_onEnable;
	[SerializeField] private bool b_onAwake;
	[SerializeField] private bool b_onStart;
	[SerializeField] private bool b_onUpdate;
	[SerializeField] private bool b_receiveEvent;

	void OnEnable() {
		if(b_onEnable) CheckForLayouts();
		if (!vertGroup) vertGroup = GetComponent<VerticalLayoutGroup>();
		// Groups are cached after the check; the coroutine's first step runs immediately, but its
		// later steps on following frames see the cached groups.
		if (!horiGroup) horiGroup = GetComponent<HorizontalLayoutGroup>();
	}
	void Awake() {
		if(b_onAwake) CheckForLayouts();
	}

	void Start() {
		if(b_receiveEvent) EventSystemExtension.RefreshLayoutElements.AddListener(OnEventReceived);	
		if(b_onStart) CheckForLayouts();
	}

	void OnDestroy() {
		if(b_receiveEvent) EventSystemExtension.RefreshLayoutElements.RemoveListener(OnEventReceived);	
	}

	void Update() {
		if(b_onUpdate) UpdateLayouts();
	}

	public void OnEventReceived() {
		CheckForLayouts();
	}

	public void CheckForLayouts() {
		// Coroutines can only start on an active object, so an inactive one gets a single direct
		// update.
		if (gameObject.activeInHierarchy) {
			StartCoroutine(MyUpdate());
			return;
		}
		UpdateLayouts();
	}

	IEnumerator MyUpdate() {
		float _timer = 0f;
		while (_timer < f_initDuration) {
			_timer += Time.deltaTime;
			UpdateLayouts();
			yield return new WaitForEndOfFrame();
		}
		yield return null;
	}

	void UpdateLayouts() {
		// Changing spacing marks the group's layout for a rebuild; with a single group the flag
		// alternates, so two calls add and then remove the same 0.0001.
		if (vertGroup) { //add a small amount to the spacing to 'refresh'...
			if (recalculate) {
				vertGroup.spacing += 0.0001f;
				recalculate = false;
			} else {
				vertGroup.spacing -= 0.0001f;
				recalculate = true;
			}
		}

		if (horiGroup) {
			if (recalculate) {
				horiGroup.spacing += 0.0001f;
				recalculate = false;
			} else {
				horiGroup.spacing -= 0.0001f;
				recalculate = true;
			}
		}
	}
}
