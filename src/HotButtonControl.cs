using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The hot-control editor. A click on a parameter button (ParamControl.OnPointerClick leaves it in
/// GlobalVariables.clickedParamControl) makes that control hot: its parameter goes into editing and
/// the value is turned with the +/- buttons (Increase / Decrease) or the slider. A second click on the hot control or the confirm button (Confirm) keeps the new
/// value; Cancel, a click on another control, or the control going off screen drops it.
/// Sits on the editor panel, parent of the confirm button (ConfirmHotBControl).
/// </summary>
public class HotButtonControl : MonoBehaviour
{
	[SerializeField]
	private Slider sld_hotValue;
	[Tooltip("Parameter steps per frame while the value runs to where the slider was put.")]
	[SerializeField]
	private int i_stepsPerFrame = 10;

	private DummyParamSingletonsModeManager m_sceneDM;
	private ParamControl m_hotControl;

	private bool b_sliderFinalizing = false;
	private float f_sliderTarget;

	/// <summary>
	/// True while the value is still running to the position the slider was put at: the value
	/// is not final yet, so it cannot be confirmed.
	/// </summary>
	public bool SliderFinalizing()
	{
		return b_sliderFinalizing;
	}

	void OnEnable()
	{
		if (sld_hotValue != null)
			sld_hotValue.onValueChanged.AddListener(OnSliderValueChanged);
		SyncSlider();
	}

	void OnDisable()
	{
		if (sld_hotValue != null)
			sld_hotValue.onValueChanged.RemoveListener(OnSliderValueChanged);
		Cancel();
	}

	void Update()
	{
		// the hot control went off screen (ParamControl.OnDisable dropped its edit) or was ended elsewhere
		if (!ReferenceEquals(m_hotControl, null) && (m_hotControl == null || GlobalVariables.hotParamControl != m_hotControl))
			Release();

		ParamControl clicked = GlobalVariables.clickedParamControl;
		GlobalVariables.clickedParamControl = null;
		if (clicked != null)
			OnParamControlClicked(clicked);

		if (m_hotControl == null)
			return;

		if (b_sliderFinalizing)
			FinalizeSlider();
	}

	private void OnParamControlClicked(ParamControl pc)
	{
		if (pc == m_hotControl)
		{
			// a second touch on the hot control confirms it
			Confirm();
			return;
		}

		Cancel();
		MakeHot(pc);
	}

	private void MakeHot(ParamControl pc)
	{
		if (m_sceneDM == null && VentilatorLogic.Instance != null)
			m_sceneDM = VentilatorLogic.Instance.SingletonsModeManager;

		ButtonRefHolder br = pc.myBRef;
		// a control that left the screen since it was clicked is not taken
		if (!pc.isActiveAndEnabled || m_sceneDM == null || br == null || string.IsNullOrEmpty(br.unity_ID) || !m_sceneDM.IsParamActive(br.unity_ID, br.bIsVirtual))
			return;

		m_hotControl = pc;
		GlobalVariables.hotParamControl = pc;
		GlobalVariables.activeControl = br;
		GlobalVariables.HotParamIsDirty = false;

		pc.BecameHotControl();
		SetActiveLook(br, true);
		SyncSlider();
	}

	/// <summary>Keeps the edited value (confirm button, second click on the hot control).</summary>
	public void Confirm()
	{
		if (m_hotControl == null || b_sliderFinalizing)
			return;

		// still hot: EndHotControl commits the edit value
		m_hotControl.EndHotControl();
		Release();
	}

	/// <summary>Drops the edited value.</summary>
	public void Cancel()
	{
		if (m_hotControl == null)
			return;

		ParamControl pc = m_hotControl;
		// no longer hot: EndHotControl discards the edit value
		GlobalVariables.hotParamControl = null;
		pc.EndHotControl();
		Release();
	}

	/// <summary>One step up (wheel, + button).</summary>
	public void Increase()
	{
		b_sliderFinalizing = false;
		Step(true);
		SyncSlider();
	}

	/// <summary>One step down (wheel, - button).</summary>
	public void Decrease()
	{
		b_sliderFinalizing = false;
		Step(false);
		SyncSlider();
	}

	private void Step(bool up)
	{
		if (up)
			m_sceneDM.Increase(m_hotControl.myBRef, m_hotControl);
		else
			m_sceneDM.Decrease(m_hotControl.myBRef, m_hotControl);
	}

	private void OnSliderValueChanged(float value)
	{
		if (m_hotControl == null)
		{
			SyncSlider();
			return;
		}

		f_sliderTarget = value;
		b_sliderFinalizing = true;
	}

	// Steps the parameter towards the slider's value, a few steps a frame, until it stands at the
	// nearest value it can take (a hard, dynamic or soft limit can stop it before).
	private void FinalizeSlider()
	{
		ButtonRefHolder br = m_hotControl.myBRef;
		bool b_done = false;

		for (int i = 0; i < i_stepsPerFrame && !b_done; i++)
		{
			float before = m_sceneDM.GetEditValueFloat(br.unity_ID, br.bIsVirtual);
			if (Mathf.Approximately(before, f_sliderTarget))
			{
				b_done = true;
				break;
			}

			bool up = f_sliderTarget > before;
			Step(up);
			float after = m_sceneDM.GetEditValueFloat(br.unity_ID, br.bIsVirtual);

			if (Mathf.Approximately(after, before))
			{
				b_done = true;
			}
			else if (up ? after >= f_sliderTarget : after <= f_sliderTarget)
			{
				if (Mathf.Abs(after - f_sliderTarget) > Mathf.Abs(before - f_sliderTarget))
					Step(!up);
				b_done = true;
			}
		}

		if (b_done)
		{
			b_sliderFinalizing = false;
			SyncSlider();
		}
	}

	// Shows the hot parameter's range and edit value on the slider.
	private void SyncSlider()
	{
		if (sld_hotValue == null)
			return;

		if (m_hotControl == null || m_sceneDM == null)
		{
			sld_hotValue.interactable = false;
			return;
		}

		ButtonRefHolder br = m_hotControl.myBRef;
		float min = m_sceneDM.GetMinValueFloatForSlider(br.unity_ID, br.bIsVirtual);
		float max = m_sceneDM.GetMaxValueFloatForSlider(br.unity_ID, br.bIsVirtual);
		if (max > min)
		{
			sld_hotValue.minValue = min;
			sld_hotValue.maxValue = max;
		}
		sld_hotValue.SetValueWithoutNotify(m_sceneDM.GetEditValueFloat(br.unity_ID, br.bIsVirtual));
		sld_hotValue.interactable = true;
	}

	private void Release()
	{
		if (m_hotControl != null && m_hotControl.myBRef != null)
			SetActiveLook(m_hotControl.myBRef, false);

		if (GlobalVariables.hotParamControl == m_hotControl)
			GlobalVariables.hotParamControl = null;
		GlobalVariables.activeControl = null;

		m_hotControl = null;
		b_sliderFinalizing = false;
		SyncSlider();
	}

	private void SetActiveLook(ButtonRefHolder br, bool active)
	{
		ActiveStateSpriteSwap aSSS = br.GetComponent<ActiveStateSpriteSwap>();
		if (aSSS != null && aSSS.IsActive != active)
			aSSS.ActiveStateToggle();
	}
}
