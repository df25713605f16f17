/// <summary>
/// While 'Edit' and 'Preset' are reasonably explicit that any changes are only
/// temporary, 'Active' MUST imply that backends are aware of the new value.
///
/// State diagrams:
///
///                        (Edit) <=> ((Preset))
///                           ^
///                           v
/// (Standby) <==> [Active] <=> [[Preset]]
///
/// (Standby) state can be combined with any other state.
/// Hidden only reflects configuration state for similar parameters singing together.
/// It does not reflect parameters that are hidden by UI theming.
/// </summary>
public enum ControlledParameterState
{
    /// <summary>
    /// Each state is a separate bit, so a parameter can hold several at once, such as Standby
    /// together with Active, and the helpers below test and change them with masks.
    /// </summary>
    Standby = (1 << 0),
    Preset = (1 << 1),
    Active = (1 << 2),
    Edit = (1 << 3),
    DefaultActive = (1 << 4),
    DefaultPreset = (1 << 5),
    Hidden = (1 << 6),
    NEW_ACTIVE = (1 << 7)
};


/// <summary>
/// The enum is a value type, so each setter here returns a new value rather than changing the
/// caller's, and ControlledParameter stores that result through _setState.
/// </summary>
public static class ControlledParameterStateExtension
{
    /// <summary>
    /// True when at least one bit of test is set in me.
    /// </summary>
    public static bool containsAny(this ControlledParameterState me, ControlledParameterState test)
    {
        return (me & test) != 0;
    }

    /// <summary>
    /// Exact negation of containsAny: true only when none of the bits in test are set.
    /// </summary>
    public static bool containsNot(this ControlledParameterState me, ControlledParameterState test)
    {
        return (me & test) == 0;
    }

    public static bool IsStandby(this ControlledParameterState me)
    {
        return (me & ControlledParameterState.Standby) != 0;
    }

    public static bool IsActive(this ControlledParameterState me)
    {
        return (me & ControlledParameterState.Active) != 0;
    }

    public static bool IsPreset(this ControlledParameterState me)
    {
        return (me & ControlledParameterState.Preset) != 0;
    }

    public static bool IsActiveOrPreset(this ControlledParameterState me)
    {
        return (me & (ControlledParameterState.Active | ControlledParameterState.Preset)) != 0;
    }

    public static bool IsEdit(this ControlledParameterState me)
    {
        return (me & ControlledParameterState.Edit) != 0;
    }

    public static bool IsHidden(this ControlledParameterState me)
    {
        return (me & ControlledParameterState.Hidden) != 0;
    }


    /// <summary>
    /// Exact complement of IsActiveOrPreset: true when neither Active nor Preset is set, whatever
    /// Standby, Edit or Hidden hold.
    /// </summary>
    public static bool IsIdle(this ControlledParameterState me)
    {
        return (me & (ControlledParameterState.Active | ControlledParameterState.Preset)) == 0;
    }

    public static bool IsDefaultActive(this ControlledParameterState me)
    {
        return (me & ControlledParameterState.DefaultActive) != 0;
    }

    public static ControlledParameterState SetStandby(this ControlledParameterState me,  bool stby)
    {
        if (!stby)
            return me & ~ControlledParameterState.Standby;
        else
            return me | ControlledParameterState.Standby;
    }
    public static ControlledParameterState SetActive(this ControlledParameterState me, bool active)
    {
        if (!active)
            return me & ~ControlledParameterState.Active;
        else
            return me | ControlledParameterState.Active;
    }

    /// <summary>
    /// Entering preset copies DefaultActive into DefaultPreset, so a preset starts marked as
    /// default exactly when the active value was; for example Active|DefaultActive becomes
    /// Active|DefaultActive|Preset|DefaultPreset. Leaving preset clears only Preset, and
    /// DefaultPreset stays until the next entry overwrites it.
    /// </summary>
    public static ControlledParameterState SetPreset(this ControlledParameterState me, bool preset)
    {
        if (preset)
        {
            if ((me & ControlledParameterState.DefaultActive) != 0)
            {
                me |= ControlledParameterState.DefaultPreset;
            }
            else
            {
                me &= ~ControlledParameterState.DefaultPreset;
            }
            return me | ControlledParameterState.Preset;
        }
        else
            return me & ~ControlledParameterState.Preset;
    }

    /// <summary>
    /// Only adds a flag and never clears one: while Preset is set it marks the preset value as
    /// default, otherwise the active value, so Active gives Active|DefaultActive.
    /// </summary>
    public static ControlledParameterState SetDefault(this ControlledParameterState me)
    {
        if ((me & ControlledParameterState.Preset) != 0)
        {
            return me | ControlledParameterState.DefaultPreset;
        }
        else
        {
            return me | ControlledParameterState.DefaultActive;
        }
    }

    public static ControlledParameterState SetHidden(this ControlledParameterState me, bool hidden)
    {
        if (!hidden)
            return me & ~ControlledParameterState.Hidden;
        else
            return me | ControlledParameterState.Hidden;
    }

    /// <summary>
    /// Gives a three-character summary of Standby, Active and Preset in that order, with '-' for
    /// each clear bit, so Standby|Active|Edit gives "SA-". Edit, the default bits and Hidden are
    /// not shown.
    /// </summary>
    public static string Format(this ControlledParameterState me)
    {
        return ((me & ControlledParameterState.Standby) != 0 ? "S" : "-") +
               ((me & ControlledParameterState.Active) != 0 ? "A" : "-") +
               ((me & ControlledParameterState.Preset) != 0 ? "P" : "-");
    }
}
