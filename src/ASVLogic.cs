/*
 * Works out a minute-volume target and tidal-volume safety limits from the startup IBW and the
 * active mode's minute-volume percent control, and keeps them current. The constructor reads IBW,
 * subscribes to the IBW and active-mode startup parameters, and binds the current mode's percent
 * control. Value events then reach updateIBW or updateMVPercent, which call updateMVTarget only
 * when their input changed. The finalizer removes the subscriptions.
 */
using System;

internal class ASVLogic
{
	#region CLASS CONSTANTS

	public const float C_VDS_PER_KG = 2.2f;
	public const float C_VT_KG_MAX = 22;
	public const float C_FREQ_MIN = 5f;
	public const float C_FREQ_MAXMAX = 60f;

	#endregion

	#region FIELDS
	ParameterLogic m_ParameterLogic;
	Parameter m_PercentMinVol;

	float m_IBW;
	float m_MV_Factor;      // given by control 19
	float m_MV_Target;      // the basic MV calculated from IBW and MV_Factor	
	float m_Vt_Target;
	float m_Rate_Target;

	float m_Vt_Actual;
	float m_Rate_Actual;

	float m_Vt_Axis;
	float m_Rate_Axis;
	float m_Vt_SafetyMax;
	float m_Vt_SafetyMin;
	float m_Rate_SafetyMax;
	float m_Rate_SafetyMin = C_FREQ_MIN;

	#endregion

	#region CONSTRUCTOR / DESTRUCTOR

	public ASVLogic(ParameterLogic parameterLogic, MonitorLogic monitorLogic)
	{
		m_ParameterLogic = parameterLogic;

		// IBW of starup control
		Parameter startup = m_ParameterLogic.GetStartupParam(VentBackend.StartupControlID.IBW);
		m_IBW = startup.GetCurrentValueFloat();
		// The lower limit is twice the per-kg constant times IBW, so IBW 70 gives 2 * 2.2 * 70 =
		// 308.
		m_Vt_SafetyMin = 2 * C_VDS_PER_KG * m_IBW;
		startup.registerEventHandler(onStartupValueChanged);

		// Changes to startup control ActiveMode
		startup = m_ParameterLogic.GetStartupParam(VentBackend.StartupControlID.ACTIVEMODE);
		startup.registerEventHandler(onStartupValueChanged);

		// Let us see if we have a mode control MINVOL_PCT and register ourselves...
		setParam_PercentMinVol(m_ParameterLogic.ActiveVentilationMode.getControl(VentBackend.UnityID.CTL_UID[(int)VentBackend.ModeControlID.MINVOL_PC]));

		// m_MV_Factor starts at 0, so updateMVPercent recomputes only when the control is present
		// and nonzero; the next line computes the target in every case.
		updateMVPercent();
		updateMVTarget();
	}

	/// <summary>
	/// Keeps at most one percent-control subscription. The old handler is removed before the new
	/// one is added, and passing the same parameter again does nothing.
	/// </summary>
	void setParam_PercentMinVol(Parameter param)
	{
		if (m_PercentMinVol != param)
		{
			// remove event handler
			if (m_PercentMinVol != null)
			{
				m_PercentMinVol.removeEventHandler(onModeControlChanged);
			}

			m_PercentMinVol = param;

			// add event handler
			if (m_PercentMinVol != null)
			{
				m_PercentMinVol.registerEventHandler(onModeControlChanged);
			}
		}
	}

	void updateMVTarget()
	{
		// The volume per kg falls linearly from about 322.2 at 0 kg to 100 at 30 kg, where it
		// meets the flat value used from 30 kg up. For example, IBW 10 gives 322.22 - 74.07 =
		// 248.15.
		float MV_exp_weight = (float)(322.22222222);
		if (m_IBW < 30)
		{
			MV_exp_weight -= (float)(200 * m_IBW / 27.00);
		}
		else
		{
			MV_exp_weight = 100; // 100ml/kg
		}
		m_MV_Target = (MV_exp_weight * m_IBW * m_MV_Factor / 100f);

		// With IBW 70 and factor 100, the target is 100 * 70 * 100 / 100 = 7000, so this limit is
		// min(1400, 22 * 70 = 1540) = 1400.
		m_Vt_SafetyMax = Math.Min(m_MV_Target / 5, C_VT_KG_MAX * m_IBW);
	}

	void updateMVPercent()
	{
		ControlledParameter mvPercent = m_ParameterLogic.ActiveVentilationMode.getControl(VentBackend.UnityID.CTL_UID[(int)VentBackend.ModeControlID.MINVOL_PC]);
		if (mvPercent != null)
		{
			float val = mvPercent.GetCurrentValueFloat();
			if (val != m_MV_Factor)
			{
				m_MV_Factor = val;

				updateMVTarget();
			}
		}
	}

	void updateIBW()
	{
		float ibw_value = m_ParameterLogic.getStartupValueFloat(VentBackend.StartupControlID.IBW);

		if (ibw_value != m_IBW)
		{
			m_IBW = ibw_value;
			m_Vt_SafetyMin = 2 * C_VDS_PER_KG * m_IBW;

			updateMVTarget();
		}

	}

	void onStartupValueChanged(Parameter sender, ParameterEvents events)
	{
		if (events.contains(ParameterEvents.VALUE))
		{
			switch ((VentBackend.StartupControlID)sender.ID)
			{
				case VentBackend.StartupControlID.IBW:
					updateIBW();
					break;

				case VentBackend.StartupControlID.ACTIVEMODE:
					// A mode switch can change which percent control exists, so the code rebinds
					// before reading the value.
					setParam_PercentMinVol(m_ParameterLogic.ActiveVentilationMode.getControl(VentBackend.UnityID.CTL_UID[(int)VentBackend.ModeControlID.MINVOL_PC]));
					updateMVPercent();
					break;
			}
		}
	}

	void onModeControlChanged(Parameter sender, ParameterEvents events)
	{
		if (events.contains(ParameterEvents.VALUE) && sender.ID == (int)(VentBackend.ModeControlID.MINVOL_PC))
			updateMVPercent();
	}

	~ASVLogic()
	{
		setParam_PercentMinVol(null);

		m_ParameterLogic.GetStartupParam(VentBackend.StartupControlID.IBW).removeEventHandler(onStartupValueChanged);
		m_ParameterLogic.GetStartupParam(VentBackend.StartupControlID.ACTIVEMODE).removeEventHandler(onStartupValueChanged);
	}

	#endregion


}
