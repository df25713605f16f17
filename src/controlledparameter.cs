using VentBackend;

/// <summary>
/// Controlled parameters combine the common controlled machine parameter
/// attributes with user settings.
/// </summary>
public abstract class ControlledParameter : Parameter
{
    // VentModeID bitmask for each mode
    protected uint m_modes;
    protected ControlledParameter[] m_siblings;

    protected ControlledParameterState m_State = ControlledParameterState.Standby;
    protected float m_lastActiveValue = -1e+06f;


    protected ControlledParameter()
    {
    }

    public abstract string FormatValue(float value);
    public abstract string FormatValue(float value, bool convert);
    public abstract float LowerValue();
    public abstract float HigherValue();


    //  BOUNDS - DYNAMIC IN 'EDIT' AND 'PRESET' STATE
    public abstract float GetMinValue();
    public abstract float GetMaxValue();

    //  EDIT
    public abstract float GetCurrentEditValueFloat();
    public abstract int GetCurrentEditValueInt();
    public abstract string GetCurrentEditValueString();

    //  ACTIVE
    public abstract float GetActiveValueFloat();
    public abstract int GetActiveValueInt();

    public abstract void ChangeValue(float value);
    public abstract float GetCurrentValuePercent();


    public ControlledParameterState State { get { return m_State; } }


    public void SetHidden(bool hidden)
    {
        _setState(m_State.SetHidden(hidden));
    }

    public void SetStandby(bool stby)
    {
        if (m_State.IsStandby() != stby)
        {
            beginUpdate();
            try
            {
                _setState(m_State.SetStandby(stby));
                if (!stby && m_State.IsActive())
                {
                    if (m_State.containsAny(ControlledParameterState.DefaultActive | ControlledParameterState.Hidden))
                    {
                        m_lastActiveValue = GetCurrentValueFloat();
                    }
                    else
                    {
                        dispatchEvent(ParameterEvents.EVENTLOG);
                    }
                }
            }
            finally
            {
                endUpdate();
            }
        }
    }

    /// <summary>
    /// Force all state bits specified and notify the rest of the world
    /// of the change.
    /// </summary>
    /// <param name="state">New state</param>
    protected void _setState(ControlledParameterState state)
    {
        if (m_State != state)
        {
            m_State = state;
            dispatchEvent(ParameterEvents.STATE);
        }
    }

    public uint GetModesMask() { return m_modes; }
    public ControlledParameter[] GetSiblings() { return m_siblings; }

    /// <summary>
    /// Determines whether or not this parameter applies to the
    /// specified mode.
    /// </summary>
    /// <param name="mode">The mode to determine if this parameter applies to.</param>
    /// <returns>Whether this object is applicable for the specified mode.</returns>
    public virtual bool ControlsMode(VentConfigTimingPhilosophy vctp, VentModeID mode)
    {
        return (m_modes & (1 << (int)mode)) != 0;
    }

    /// <summary>
    /// Gets the default value for this parameter.
    /// </summary>
    /// <param name="mode">The mode to get the default value for.</param>
    public virtual float getDefaultValue(VentBackend.VentModeID mode, float IBW)
    {
        return 0f;
    }

    /// <summary>
    /// Reverts the parameter to its default value without changing mode (for endless knob.)
    /// Don't change the ~Active flag.
    /// </summary>
    public void InternalRevertToDefaultValue(VentBackend.VentModeID mode, float IBW)
    {
        _setState(m_State.SetDefault());
        SetValue(getDefaultValue(mode, IBW));
    }


    public void RevertToDefaultValue(VentBackend.VentModeID mode, float IBW)
    {
        if (m_State.IsActiveOrPreset())
        {
            beginUpdate();
            try
            {
                _setState(m_State.SetDefault());
                SetValue(getDefaultValue(mode, IBW));
            }
            finally
            {
                endUpdate();
            }
        }
    }

    protected bool TryGetOtherActiveValue(ModeControlID mcid, ref float val)
    {
        ControlledParameter c = m_siblings[(int)mcid];
        if (c.State.IsActiveOrPreset())
        {
            val = c.GetCurrentValueFloat();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Indicates whether or not this parameter can be configured
    /// to be 'off' (SiPAP p_peep_1 & SiPPV p_freq.)
    /// </summary>
    /// <returns>Whether this parameter can be off.</returns>
    public virtual bool CanSwitchOff()
    {
        return false;
    }

    /// <summary>
    /// Indicates whether or not the value of this parameter is off.
    /// Only applies to p_peep_1 and p_freq parameters.
    /// </summary>
    /// <returns>Whether or not this parameter is off.</returns>
    public virtual bool CurrentValueIsOff()
    {
        return false;
    }

    public virtual void SetValue(int value) { }
    public virtual void SetValue(float value) { }

    public void AssignValue(Parameter other)
    {
        this.SetValue(other.GetCurrentValueFloat());
    }

    public void SetValueIfValid(float value)
    {
        if (value > NEGATIVE_INVALID)
        {
            SetValue(value);
        }
    }

    public string FinalizeEventLog()
    {
        return FormatValue(m_lastActiveValue);
    }

    public virtual bool HasDynamicMax() { return false; }
    public virtual bool HasDynamicMin() { return false; }
    public virtual float GetDynamicMax() { return NEGATIVE_INVALID; }
    public virtual float GetDynamicMin() { return NEGATIVE_INVALID; }
    public virtual float GetDynamicMaxPercent() { return NEGATIVE_INVALID; }
    public virtual float GetDynamicMinPercent() { return NEGATIVE_INVALID; }
    public virtual float GetSoftLimitPercent(float val) { return NEGATIVE_INVALID; }

    public void ReloadDynamicLimits(VentBackend.VentConfigTimingPhilosophy vctp, VentBackend.VentModeID mode)
    {
        if (m_State.IsActiveOrPreset())
        {
            InternalReloadDynamicLimits(vctp, mode);
        }
    }

    protected virtual void InternalReloadDynamicLimits(VentBackend.VentConfigTimingPhilosophy vctp, VentBackend.VentModeID mode)
    {
    }

    public void StartEditing()
    {
        if (!m_State.IsEdit())
        {
            beginUpdate();
            try
            {
                _setState(m_State | ControlledParameterState.Edit);
                _startEditing();
            }
            finally
            {
                endUpdate();
            }
        }
    }

    /// <summary>
    /// Stop editing the controller parameter.
    /// </summary>
    /// <param name="keepChanges">
    /// If 'true', the current internal state is
    /// committed.  Otherwise the modified internal
    /// state is disregarded.
    /// </param>
    public void EndEditing(bool keepChanges)
    {
        if (m_State.IsEdit())
        {
            beginUpdate();
            try
            {
                _setState(m_State & ~ControlledParameterState.Edit);
                if (keepChanges)
                {
                    _confirmEditValue();
                }
            }
            finally
            {
                endUpdate();
            }
        }
    }
    protected abstract void _startEditing();

    public bool ChangeEditValue(int steps)
    {
        bool e = m_State.IsEdit();
        bool ret = _changeEditValue(steps);
        return e && ret;
    }

    public void ChangeEditValue(float change)
    {
        ChangeEditValue((int)(change*5f));
    }

    protected abstract bool _changeEditValue(int steps);

    public bool IncreaseEditValue()
    {
        return ChangeEditValue(1);
    }

    public bool DecreaseEditValue()
    {
        return ChangeEditValue(-1);
    }

    protected abstract void _confirmEditValue();

    public void BeginPreset(VentConfigTimingPhilosophy timingPhilosophy, VentModeID mode, float ibw)
    {
        if (ControlsMode(timingPhilosophy, mode))
        {
            beginUpdate();
            _setState(m_State.SetPreset(true));
            _beginPreset(mode, ibw);
        }
    }

    public void FinalizePreset(VentBackend.VentConfigTimingPhilosophy vctp, VentModeID mode)
    {
        if (m_State.IsPreset())
        {
            ReloadDynamicLimits(vctp, mode);
            endUpdate();
        }
    }

    /// <summary>
    /// Call abort for each parameter before sending the config command for a mode change to the backend.
    /// </summary>
    public void CancelPreset()
    {
        if (m_State.IsPreset())
        {
            beginUpdate();
            try
            {
                _setState(m_State.SetPreset(false));
                if (m_State.IsActive())
                {
                    _cancelPreset();
                }
            }
            finally
            {
                endUpdate();
            }
        }
    }

    /// <summary>
    /// Activates this mode
    /// </summary>
    public void ActivateMode()
    {
        bool h = m_State.IsPreset();
        beginUpdate();
        try
        {
            _setState(m_State.SetPreset(false).
                SetActive(h));
            if (h)
            {
                _activateMode();
            }
        }
        finally
        {
            endUpdate();
        }
    }

    protected abstract void _beginPreset(VentModeID mode, float ibw);
    protected abstract void _cancelPreset();
    protected abstract void _activateMode();

    protected override void dispatchEvents(ParameterEvents flags)
    {
        if (flags.contains(ParameterEvents.ACTIVEVALUE) && m_State.containsNot(ControlledParameterState.Standby | ControlledParameterState.DefaultActive | ControlledParameterState.Hidden))
        {
            flags |= ParameterEvents.EVENTLOG;
        }
        base.dispatchEvents(flags);
        if (flags.contains(ParameterEvents.EVENTLOG))
        {
            m_lastActiveValue = GetCurrentValueFloat();
        }
    }

    public ControlledParameter init(string uid, int id, uint modes, ControlledParameter[] siblings, string name, string labelId)
    {
        m_unityID = uid;
        m_ID  = id;
        m_modes = modes;
        m_siblings = siblings;
        m_name = name;
        m_labelID = labelId;

        // Set active standby to reasonable value.
        if ((m_modes & 0x80000000u) != 0)
        {
            m_State |= ControlledParameterState.Active;
        }
        return this;
    }
}
