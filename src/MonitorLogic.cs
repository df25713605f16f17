/*
 * Gathers live ventilator data and turns it into what the display needs: curve samples, per-breath
 * parameter values, trend history, ASV status, apnea supervision and the device event and alarm
 * lists. writeCurveData stores each sample in ring buffers and ORs its flags into
 * m_Flags_Accumulated. Interval must be called often: it advances the alarm countdown and the
 * trend clock, feeds the accumulated flags to the apnea watchdog and to the maneuver logic, and
 * then clears them. writePerBreathData pushes one value per parameter into m_Params and recomputes
 * ASV limits. Alarm and event changes are collected between beginUpdateDeviceEvents and
 * endUpdateDeviceEvents and reach listeners as one callback.
 */
using System;
using System.Collections.Generic;
using Ventilator;
using VentBackend;

public class MonitorLogic : IParameterLookup, IVentilatorParameterDataSink, IASVStatus, IDeviceEvents {

    /// <summary>
    /// Volume curve value from the latest sample at the moment OnEndInspiration last ran; it stays
    /// 0 until the first end of inspiration.
    /// </summary>
    public float VolumeAtSOE { get{return f_volumeAtSOE;} }
    /// <summary>
    /// For plots to know if a new breath has started.
    /// True if the EOE event has started, until an SOE is heard.
    /// </summary>
    public bool IsExpiring { get {return b_isExpiring;} }
    /// <summary>
    /// Subscribed to the static StartInspiration event in the constructor, so every instance reacts
    /// to every breath.
    /// </summary>
    public void OnStartInspiration()
    {
        b_isExpiring = false;
    }
    public void OnEndInspiration()
    {
        // Reads m_CurveData, which holds only the newest sample written by writeCurveData, not a
        // value taken from the ring buffer.
        f_volumeAtSOE = GetCurveValue(VentCurveID.Volume);
        b_isExpiring = true;
    }
    /// <summary>
    /// Static, so every instance shares it; the first constructor fills it. Keys are the enum
    /// member names produced by ToString.
    /// </summary>
    public static Dictionary <string, mdl_outNum_full_set > MonitorHash;

    /// <summary>
    /// MonitorHash stays null until a MonitorLogic has been constructed, so calling this earlier
    /// throws a NullReferenceException.
    /// </summary>
    public bool MonitorHashContainsID (string id) {
        return MonitorHash.ContainsKey(id);
    }

    float f_volumeAtSOE;
    bool b_isExpiring;

    /// <summary>
    /// OR of the flags of every sample received since the last Interval call; Interval clears it on
    /// exit, so each sample's flags are acted on once.
    /// </summary>
    uint m_Flags_Accumulated;
    /// <summary>
    /// One MonitoredParameter per enum value, indexed by the enum cast to int; every lookup by id
    /// in this class goes through this array.
    /// </summary>
    MonitoredParameter[] m_Params;

    /// <summary>
    /// Create a monitor object and initialise.
    /// Populate the monitored parameter hash.
    /// </summary>
    public MonitorLogic() { 
        if ( MonitorHash == null ) {
            MonitorHash = new Dictionary <string, mdl_outNum_full_set>();
            // Each key is the exact member name, for example "MDL_O_ETCO2", so string lookups
            // elsewhere must use these spellings and their case.
            for ( mdl_outNum_full_set e = mdl_outNum_full_set.MDL_O_ETCO2; e < mdl_outNum_full_set.MDL_O_FULLSET_NUM; e++ ) {
                string s = e.ToString();
                MonitorHash.Add(s, e);
            }      
        }

        // create our copy of Params which will be linked to the monitoring system
        m_Params = new MonitoredParameter[ (int) mdl_outNum_full_set.MDL_O_FULLSET_NUM ];
        for ( mdl_outNum_full_set each = mdl_outNum_full_set.MDL_O_ETCO2; each < mdl_outNum_full_set.MDL_O_FULLSET_NUM; each++ ) {
            MonitoredParameter P = new MonitoredParameter( each );
            m_Params[ (int) each ] = P;
        }

        // initEvents must come before the watchdog and the parameter handlers, because both can
        // call setAlarm or clearAlarm, which use the event lists. The inspiration listeners are
        // added last, so OnEndInspiration never reads m_CurveData before initCurves has created
        // it.
        initEvents();
        initCurves();
        initTrends();
        m_ApneaWatchdog = new ApneaWatchdog(this);
        foreach (MonitoredParameter p in m_Params)
        {
            // Sends each parameter's ALARM notifications into the active alarm list through
            // OnParameterEvent.
            p.registerEventHandler(OnParameterEvent);
        }
        
        EventSystemExtension.StartInspiration.AddListener(OnStartInspiration);
        EventSystemExtension.EndInspiration.AddListener(OnEndInspiration);
   }


    /// <summary>
    /// Call this function frequently to manipulate all the monitored parameters to produce 
    /// a data buffer which can be easily plotted on the curves.
    /// </summary>
    /// <param name="interval">The elapsed time since last update.</param>
    public void Interval( float interval ) {
        // The order matters: the alarm countdown and the trend clock advance first, then the
        // watchdog sees the accumulated flags, and only after the maneuver checks are the flags
        // cleared.
        updateEvents(interval);
        updateTrends(interval);
        m_ApneaWatchdog.interval(interval, m_Flags_Accumulated);

        // Bit 1 of the pressure-limited mask is set while any sample since the last call had
        // PHASE_PRESSURELIMITED. A call with no new samples has zero flags and so clears that bit.
        UpdatePressureLimited(1, (m_Flags_Accumulated & VentFlags.PHASE_PRESSURELIMITED) != 0);

        if ( (m_Flags_Accumulated & VentFlags.EVENT) != 0 ) {
            // The three phase bits are tested separately, so if the accumulated flags carry more
            // than one of them, more than one start event is raised in the same call.
            if ((m_Flags_Accumulated & VentFlags.EVENT_MANEUVER_STARTED) != 0)
            {
                if ((m_Flags_Accumulated & VentFlags.PHASE_PV_SLOPE) != 0)
                {
                    EventSystemExtension.TriggerStartPVTool();
                    AddDeviceEvent(new ToolStartedEvent(ToolsEvent.ID_PVTOOL_START));
                }
                if ((m_Flags_Accumulated & VentFlags.PHASE_HOLD_INSP) != 0)
                {
                    EventSystemExtension.TriggerStartInspHold();
                    AddDeviceEvent(new ToolStartedEvent(ToolsEvent.ID_INSPHOLD_START));
                }
                if ((m_Flags_Accumulated & VentFlags.PHASE_HOLD_EXP) != 0)
                {
                    EventSystemExtension.TriggerStartExpHold();
                    AddDeviceEvent(new ToolStartedEvent(ToolsEvent.ID_EXPHOLD_START));
                }
            }
            // Finds the sample that started the maneuver by walking the flag ring buffer backward
            // from the newest sample (the slot just before m_CurveBufferAddr). delta_ms counts one
            // system interrupt period for each newer sample passed over.
            if ( (m_Flags_Accumulated & VentFlags.EVENT_MANEUVER_ENDED) != 0 ) {
                int ptr = (int)m_CurveBufferAddr;
                int len = m_FlagBuffer.Length;
                int delta_ms = 0;
                // At most one full lap of the buffer; if no sample in it carries
                // EVENT_MANEUVER_STARTED, no end event is raised.
                for ( int i = 0; i < len; i++ ) {
                    --ptr;
                    if ( ptr < 0 )
                        ptr = len - 1;
                    uint flags = m_FlagBuffer[ptr];
                    if ( (flags & VentFlags.EVENT_MANEUVER_STARTED) != 0 ) {
                        if ( (flags & VentFlags.PHASE_HOLD_INSP) != 0 ) {
                            EventSystemExtension.TriggerEndInspHold();
                            // Duration in seconds. Example: if the start flag is on the
                            // third-newest sample, two periods were added before it was found, so
                            // the result is 2 × MS_SYSTEM_INTERRUPT / 1000.
                            AddDeviceEvent(new ToolEndedEvent(ToolsEvent.ID_INSPHOLD_END, ((float)delta_ms) / 1000.0f));
                        } 
                        else if ( (flags & VentFlags.PHASE_HOLD_EXP) !=       0) {
                            EventSystemExtension.TriggerEndExpHold();
                            AddDeviceEvent(new ToolEndedEvent(ToolsEvent.ID_EXPHOLD_END, ((float)delta_ms) / 1000.0f));
                        }
                        else if ((flags & VentFlags.PHASE_PV_SLOPE) != 0) {
                            // Whether the PV maneuver ended or was cancelled is read from the
                            // flags accumulated in this call, not from the start sample.
                            if ((m_Flags_Accumulated & VentFlags.EVENT_MANEUVER_CANCELLED) != 0)
                            {
                                EventSystemExtension.TriggerCancelPVTool();
                                AddDeviceEvent(new ToolCancelledEvent(ToolsEvent.ID_PVTOOL_CANCELLED));
                            }
                            else
                            {
                                EventSystemExtension.TriggerEndPVTool();
                                AddDeviceEvent(new ToolEndedEvent(ToolsEvent.ID_PVTOOL_END, ((float)delta_ms) / 1000.0f));
                            }
                        }
                        // Stops at the newest start sample even if none of the three phase bits
                        // matched, so an older start is never looked at.
                        break;
                    }
                    delta_ms += DeviceConstants.MS_SYSTEM_INTERRUPT;
                }
            }
        }

        // Clearing here means the next call only sees samples written after this point.
        m_Flags_Accumulated = 0;
    }

    //------------------  TRENDS feature  ------------------------------
    
    public enum TrendTime {
        ONE_HOUR,
        SIX_HOURS,
        TWELVE_HOURS,
        ONE_DAY
    }
    /// <summary>
    /// Seconds per TrendTime, indexed by the enum ordinal: 1, 6, 12 and 24 hours.
    /// </summary>
    static float [] TrendTimes = { 3600f, 6f * 3600f, 12f * 3600f, 24f * 3600f }; 

    /// <summary>
    /// Slots in each parameter's trend history. At 22 s per slot, 4096 slots cover 90112 s, so even
    /// the 24-hour range (3927 slots) fits.
    /// </summary>
    const uint c_MonitorHistorySize = 4096;
    /// <summary>
    /// Seconds between trend samples; updateTrends adds the same 22 seconds as a literal, so both
    /// must change together.
    /// </summary>
    const float c_MonitorHistoryPeriod = 22f;

    /// <summary>
    /// A trend row over a set of parameters that also acts as its own plot iterator. getPlots
    /// resets the cursor and returns the view itself, so only one iteration per view can be in
    /// progress at a time.
    /// </summary>
    private class TrendView : IMonitorTrend, IMonitorTrendPlots {
        private MonitorLogic m_owner;
        private IRangeSelector m_rangeSelector;
        public  MonitoredParameter[] m_params;

        // for event handling
        private MonitorTrendUpdate m_update;
        /// <summary>
        /// Starts true and is set again by selectTrendTimeRange, so the next update asks for an
        /// axis redraw even when the y range did not change.
        /// </summary>
        public bool changeTimeRange = true;
        
        // for plotting only 
        private uint m_plot_ReadPtr;
        private float[] m_data;
        private int m_plot_time;
        private float m_ymin;
        private float m_ymax;

        public TrendView(MonitorLogic owner, IRangeSelector rangeSelector, MonitoredParameter[] items) {
            m_owner = owner; m_rangeSelector = rangeSelector; m_params = items;  
            m_data = new float[items.Length];
            m_update = MonitorTrendUpdate.changeParameter;
        }

        ~TrendView() {
            m_owner.m_trend_views.Remove(this);
        }
        /// <summary>
        /// Called after each trend sample. Each parameter widens miny and maxy using the write
        /// pointer and the current range length, and the range selector then turns the result into
        /// the y-axis limits.
        /// </summary>
        public void update(uint index, int len) {
            float miny = 1e6f;
            float maxy = -1e6f;

            foreach ( MonitoredParameter p in m_params ) {
                p.getHistoryMinMax( index, len, ref miny, ref maxy);
            }
            // miny still above 999990 means no parameter lowered it from its 1e6 start, so it is
            // set to the -1e6 sentinel instead.
            if(miny > 999990f)
            {
                miny = -1e6f;
            }

            bool updated = m_rangeSelector.SelectRange(miny, maxy, out m_ymin, out m_ymax);
            // Codes 3 and above, as integers, are left pending and are not overwritten by a plain
            // redraw request.
            if ( (int) m_update < 3 )
                m_update = ( updated || changeTimeRange ) ? MonitorTrendUpdate.redrawAxis : MonitorTrendUpdate.redrawPlots;
            changeTimeRange = false;
        }

        /// <summary>
        /// Hands over the pending update code once and resets it to nop; GetUpdate reads the same
        /// code without resetting it.
        /// </summary>
        MonitorTrendUpdate  IMonitorTrend.fetchUpdate() {
            MonitorTrendUpdate update = m_update;
            m_update = MonitorTrendUpdate.nop;
            if ( !m_update.Equals( MonitorTrendUpdate.nop ) ) {
                UnityEngine.Debug.Log( "FETCH UPDATE: " + ( (int) m_update ) );
            }
            return update;
        }

        MonitorTrendUpdate IMonitorTrend.GetUpdate() {
            return m_update;
        }

        void IMonitorTrend.SetUpdate( MonitorTrendUpdate status ) {
            m_update = status;
        }

        void IMonitorTrend.getYRange( out float min, out float max ) {
            min = m_ymin; max = m_ymax;
        }

        float IMonitorTrend.getTimeRange() {
            // Shared by all views, because the time range is held by the owner.
            return TrendTimes[(int)m_owner.m_trend_timeRangeIndx];
        }

        int IMonitorTrend.getNumPlots() {
            return m_params.Length;
        }

        /// <summary>
        /// Starts at the newest written slot. With the write pointer at 0 the uint decrement gives
        /// 4294967295, and since 2^32 is a multiple of 4096 the modulo yields 4095, the correct
        /// previous slot.
        /// </summary>
        IMonitorTrendPlots IMonitorTrend.getPlots() {
            m_plot_time = 0;
            m_plot_ReadPtr = m_owner.m_trend_writePtr; --m_plot_ReadPtr;
            m_plot_ReadPtr %= c_MonitorHistorySize;
            return this;
        }
        MonitoredParameter[] IMonitorTrend.getParameters() {
            return m_params;
        }
        string IMonitorTrend.getTime() {
            return m_owner.m_trend_timestamp;
        }

        bool IMonitorTrendPlots.hasNext () {
            // The number of points equals the selected range in slots, for example 163 for one
            // hour.
            return m_plot_time < m_owner.m_trend_bufferRange;
        }

        void IMonitorTrendPlots.next(out float time, out float[] y) {
            // Seconds back from the newest sample: 0, 22, 44 and so on.
            time = m_plot_time * c_MonitorHistoryPeriod;
            // Repairs the uint underflow left by the previous decrement when the cursor passed
            // slot 0.
            m_plot_ReadPtr %= c_MonitorHistorySize;
            int ptr = 0;
            foreach ( MonitoredParameter p in m_params )
                m_data[ptr++] = p.getHistoryAt( m_plot_ReadPtr );
            // The same array is refilled on every call, so a caller that keeps values must copy
            // them before calling next again.
            y = m_data;
            ++m_plot_time;
            --m_plot_ReadPtr;
        }


    }


    float m_trend_clock;
    TrendTime m_trend_timeRangeIndx;
    /// <summary>
    /// Number of 22-second slots in the selected time range.
    /// </summary>
    int m_trend_bufferRange;
    /// <summary>
    /// Slot the next trend sample goes into; it wraps at c_MonitorHistorySize.
    /// </summary>
    uint m_trend_writePtr;
    /// <summary>
    /// Holds the values returned by enableHistory; updateTrends uses them as indices into m_Params,
    /// and createTrend searches them for the enum value.
    /// </summary>
    List < int > m_trend_Parameters;
    List < TrendView > m_trend_views;

    string m_trend_timestamp;

    void addTrend( mdl_outNum_full_set id ) {
        m_trend_Parameters.Add( m_Params[ (int)id ].enableHistory() );
    }

    void initTrends() {
        m_trend_clock = 0f;
        m_trend_writePtr = 0;

        m_trend_Parameters = new List<int>();
        m_trend_views = new List<TrendView>();

        // Only parameters added here get history, and createTrend returns null for any other id.
        addTrend( mdl_outNum_full_set.MDL_O_ETCO2 );
        addTrend( mdl_outNum_full_set.MDL_O_SPO2 );
        addTrend( mdl_outNum_full_set.MDL_O_R_INSP );
        addTrend( mdl_outNum_full_set.MDL_O_C );
        addTrend( mdl_outNum_full_set.MDL_O_PMAX ); 
        addTrend( mdl_outNum_full_set.MDL_O_INTR_PEEP );
        addTrend( mdl_outNum_full_set.MDL_O_PULSE_OUT );
        addTrend( mdl_outNum_full_set.MDL_O_P_TRANSPULMONARY );
        addTrend( mdl_outNum_full_set.MDL_O_F_TOTAL );
        addTrend( mdl_outNum_full_set.MDL_O_F_CONTROL );
        addTrend( mdl_outNum_full_set.MDL_O_F_SPONT );
        addTrend( mdl_outNum_full_set.MDL_O_RC_EXP );
        addTrend( mdl_outNum_full_set.MDL_O_RC_INSP );
        addTrend( mdl_outNum_full_set.MDL_O_VT  );
        addTrend( mdl_outNum_full_set.MDL_O_VLEAK );
        addTrend( mdl_outNum_full_set.MDL_O_MV_LEAK );
        addTrend( mdl_outNum_full_set.MDL_O_V_EXP_MIN );
        addTrend( mdl_outNum_full_set.MDL_O_V_EXP_MIN_S );
        addTrend( mdl_outNum_full_set.MDL_O_ALV_VENT );
        addTrend( mdl_outNum_full_set.MDL_O_OXYGEN );
        addTrend( mdl_outNum_full_set.MDL_O_ALV_V );
        addTrend( mdl_outNum_full_set.MDL_O_CO2_ELIM );
        addTrend( mdl_outNum_full_set.MDL_O_CO2_SLOPE );
        addTrend( mdl_outNum_full_set.MDL_O_F_MX_INSP );
        addTrend( mdl_outNum_full_set.MDL_O_F_MX_EXP );
        addTrend( mdl_outNum_full_set.MDL_O_P_MEAN );
        addTrend( mdl_outNum_full_set.MDL_O_SPO2_FIO2 );
        addTrend( mdl_outNum_full_set.MDL_O_P_TP_I );
        addTrend( mdl_outNum_full_set.MDL_O_P_TP_E );
        addTrend( mdl_outNum_full_set.MDL_O_RSB_MONI 	 );
        addTrend( mdl_outNum_full_set.MDL_O_P01 );
        addTrend(mdl_outNum_full_set.VTESpont);
        addTrend(mdl_outNum_full_set.PEEP);
        addTrend(mdl_outNum_full_set.Cstat);
        addTrend(mdl_outNum_full_set.FetCO2);
        addTrend(mdl_outNum_full_set.VTE);
        addTrend(mdl_outNum_full_set.Fspont_2_Ftotal);
        addTrend(mdl_outNum_full_set.MDL_O_T_INSP);
        addTrend(mdl_outNum_full_set.MDL_O_T_EXP);
        addTrend(mdl_outNum_full_set.MDL_O_PTP);
        addTrend(mdl_outNum_full_set.MDL_O_P_PLAT);
        addTrend(mdl_outNum_full_set.VDaw);
        addTrend(mdl_outNum_full_set.MDL_O_VDS_PER_VTE);
        addTrend(mdl_outNum_full_set.MDL_O_V_EXP_CO2);
        addTrend(mdl_outNum_full_set.MDL_O_V_INSP_CO2);
        addTrend (mdl_outNum_full_set.PI);
        addTrend(mdl_outNum_full_set.PVI);
        addTrend(mdl_outNum_full_set.MDL_O_SPO2_QI);
        addTrend(mdl_outNum_full_set.Pinsp);
        m_trend_timeRangeIndx = TrendTime.ONE_HOUR;
        // 3600 / 22 truncated, which gives 163 slots.
        m_trend_bufferRange = (int) ( TrendTimes[(int)m_trend_timeRangeIndx] / c_MonitorHistoryPeriod );
    }

    /// <summary>
    /// Countdown clock. It starts at 0, so the first call takes a sample at once. The leftover is
    /// carried forward, so the mean period stays 22 s; for example, 0.3 s left minus a 0.5 s
    /// interval gives 21.8 s until the next sample.
    /// </summary>
    void updateTrends(float interval ) {
        m_trend_clock -= interval;
        if ( m_trend_clock <= 0 ) {
            m_trend_clock += 22f;

            // Local wall-clock time as hours and minutes, returned to the views by getTime.
            m_trend_timestamp = DateTime.Now.ToString("HH:mm");
            foreach ( int ptr in m_trend_Parameters  )
                m_Params[ptr].updateHistory( m_trend_writePtr );
            if ( ++m_trend_writePtr >= c_MonitorHistorySize ) 
                m_trend_writePtr = 0;
            // Views are told only after the pointer has advanced, so they receive the slot that
            // the next sample will overwrite.
            foreach ( TrendView view  in m_trend_views  )
                view.update( m_trend_writePtr, m_trend_bufferRange );
        }
       
    }

    /// <summary>
    /// Does nothing when the range is unchanged. The new span is stored now, but views only
    /// recompute their y range at the next trend sample.
    /// </summary>
    public void selectTrendTimeRange( TrendTime range ) {
        if ( m_trend_timeRangeIndx != range ) {
            m_trend_timeRangeIndx = range;
            m_trend_bufferRange = (int) ( TrendTimes[(int)m_trend_timeRangeIndx] / c_MonitorHistoryPeriod );
            foreach ( TrendView each in m_trend_views ) {
                each.changeTimeRange = true;
            }
        }
    }

    /// <summary>
    /// Returns null as soon as any id is not a trended parameter; despite its name, `error` stays
    /// true only when every id was found. Successful views join m_trend_views and are updated on
    /// every trend sample.
    /// </summary>
    public IMonitorTrend createTrend(IRangeSelector rangeSelector, mdl_outNum_full_set [] idParam ) {
        TrendView view = null;
        MonitoredParameter [] items = new MonitoredParameter [ idParam.Length ];
        int ptr;
        bool error = true;
        for ( int i = 0; i < idParam.Length; i++ ) {
            ptr = m_trend_Parameters.IndexOf( (int) idParam[i] );
            if ( ptr < 0 ) {
                error = false; break;
            }
            items[i] = m_Params[ m_trend_Parameters[ptr] ];
        }
        if ( error ) {
            view = new TrendView( this, rangeSelector, items );
            m_trend_views.Add( view );
        }
        return view;
    }

    /// <summary>
    /// Names must match MonitorHash keys exactly; one unknown name makes the whole call return
    /// null.
    /// </summary>
    public IMonitorTrend createTrend(IRangeSelector rangeSelector, string [] idParam ) {
        mdl_outNum_full_set [] idEnum = new mdl_outNum_full_set [ idParam.Length ];
        bool found = true; // start with a positive no
        for ( int i = 0; i < idParam.Length; i++ ) {
            if ( !MonitorHash.TryGetValue( idParam[i], out idEnum[i] ) ) {
                found = false; break;
            }
        }
        if ( !found ) // one of the id's was bad.
            return null;
        return createTrend(rangeSelector, idEnum );
    }
    

    /// <summary>
    /// Create a trend row.
    /// </summary>
    /// <returns>The trend row object.</returns>
    /// <param name="rangeSelector">A range selector with any range.  Will be adjusted to the preferred range.</param>
    /// <param name="idParam">Id parameter. The possible list of Ids is MDL_O_; see the VentilatorParameterData.mdl_outNum_full_set set.</param>
    public IMonitorTrend createTrend(IRangeSelector rangeSelector, mdl_outNum_full_set idParam ) {
        // Single-parameter form of the array overload, with the same null result for an untrended
        // id.
        mdl_outNum_full_set [] idParams = { idParam };
        return createTrend(rangeSelector, idParams );
    }

    /// <summary>
    /// Create a trend row.
    /// </summary>
    /// <returns>The trend row object.</returns>
    /// <param name="rangeSelector">A range selector with any range.  Will be adjusted to the preferred range.</param>
    /// <param name="idParam">Id parameter. The possible list of Ids is MDL_O_; see the VentilatorParameterData.mdl_outNum_full_set set.</param>
    public IMonitorTrend createTrend(IRangeSelector rangeSelector, string idParam ) {
        string [] idParams = { idParam };
        return createTrend(rangeSelector, idParams ); 
    }


    //--------------------    CURVES functionality  ---------------------

    const int c_CurveBufferSize = 5000;

    /// <summary>
    /// Newest value of each of the eight channels, indexed by VentCurveID as an int.
    /// </summary>
    float[] m_CurveData;
    /// <summary>
    /// Ring buffer laid out as [channel, slot], 5000 slots per channel, written in step with
    /// m_FlagBuffer.
    /// </summary>
    float[,] m_CurveBuffer;
    /// <summary>
    /// Flags of each sample, in the same slot as its curve values; Interval scans it backward to
    /// time maneuvers.
    /// </summary>
    uint[] m_FlagBuffer;
    /// <summary>
    /// Next slot to write; the newest sample sits one slot before it.
    /// </summary>
    uint m_CurveBufferAddr;
    
    void initCurves( ) {
        int count = c_CurveBufferSize;
        m_FlagBuffer = new uint[ count ];
        m_CurveData = new float [ 8 ];
        m_CurveBuffer = new float [ 8, count ];
        m_CurveBufferAddr = 0;
    }

    /// <summary>
    /// Stores one sample as the current values, copies it into the ring buffer slot and advances
    /// the slot with wrap-around (4999 goes to 0, overwriting the oldest sample).
    /// </summary>
    void IVentilatorParameterDataSink.writeCurveData( uint flags, float Paw, float Peso, float Ptp, float Flow, float Volume, float PCO2, float FCO2 ) {

        m_CurveData[ (int) VentCurveID.Paw ] = Paw;
        // The tracheal pressure channel is always written as 0.
        m_CurveData[ (int) VentCurveID.Ptrach ] = 0f;
        m_CurveData[ (int) VentCurveID.Peso ] = Peso;
        m_CurveData[ (int) VentCurveID.Flow ] = Flow;
        m_CurveData[ (int) VentCurveID.Volume ] = Volume;
        m_CurveData[ (int) VentCurveID.PCO2 ] = PCO2;
        m_CurveData[ (int) VentCurveID.FCO2 ] = FCO2;
        m_CurveData[ (int) VentCurveID.Ptp ] = Ptp;
        m_FlagBuffer[ (int) m_CurveBufferAddr ] = flags;
        for ( int i = 0; i < 8; i++ ) {
            m_CurveBuffer[ i, (int) m_CurveBufferAddr ] = m_CurveData[ i ];
        }
        m_CurveBufferAddr = (m_CurveBufferAddr + 1) % (uint) m_FlagBuffer.Length;
        // Flags build up here until the next Interval call reads and clears them.
        m_Flags_Accumulated |= flags;
    }

    /// <summary>
    /// Matching is case-sensitive. Any unknown string falls back to Paw, and "VTE" maps to the
    /// Volume channel.
    /// </summary>
    public VentCurveID LookupCurveIndex( string id ) {
        switch ( id )
        { 
            case "PAW": return VentCurveID.Paw;
            case "Ptrach": return VentCurveID.Ptrach;
            case "Peso":  return VentCurveID.Peso;
            case "Flow":  return VentCurveID.Flow;
            case "Volume": return VentCurveID.Volume;
            case "PCO2":  return VentCurveID.PCO2;
            case "FCO2":  return VentCurveID.FCO2;
            case "Ptranspulm":  return VentCurveID.Ptp;
            case "VTE":  return VentCurveID.Volume;
        }
        return VentCurveID.Paw;
    }

    public float GetCurveValue ( VentCurveID indx ) {
        return m_CurveData [ (int) indx ];
    }

    public float GetPCO2ConvertedCurveValue ( VentCurveID indx ) {
        return UnitConverter.Convert_mmHg_to_kPa( m_CurveData [ (int) indx ] );
    }

    //--------------------  Monitored PARAMETERS   --------------------

    /// <summary>
    /// Gets the monitored parameter.
    /// </summary>
    /// <returns>The monitored parameter.</returns>
    /// <param name="id">The Monitored Parameter ID</param>
    public MonitoredParameter GetMonitoredParam( mdl_outNum_full_set id ) {
        // The id is used directly as an array index, so FULLSET_NUM or any larger value throws
        // IndexOutOfRangeException.
        return m_Params[ (int) id ];
    }

    /// <summary>
    /// Gets the monitored parameter value.
    /// </summary>
    /// <returns>The monitored parameter current value.</returns>
    /// <param name="id">Identifier.</param>
    public float GetMonitoredParamValue( mdl_outNum_full_set id ) {
        return (m_Params[ (int) id ]).GetCurrentValueFloat();
    }

    /// <summary>
    /// Looks up the parameter given an id string (old non-symbolic id).
    /// Method from IParameterLookup
    /// </summary>
    /// <returns>The parameter.</returns>
    /// <param name="pid">Parameter ID string</param>
    Parameter IParameterLookup.Lookup( string pid ) {
        // Unknown ids give null here, whereas GetMonitoredParam(string) throws.
        if ( !MonitorHash.ContainsKey( pid ) ) return null;
        return m_Params[ (int) MonitorHash[pid]];
    }

    public MonitoredParameter GetMonitoredParam( string unityId ) {
        // The dictionary indexer throws KeyNotFoundException for a name that is not a key.
        return GetMonitoredParam( MonitorHash[ unityId ] );
    }
    //------------------------- per-breath new values ------------------------
    

    void IVentilatorParameterDataSink.writePerBreathData(TriggerType trigger, float [] values, float [] asvOutput )
    { 
        // Batching merges the alarm notifications raised by each SetValue into one callback. The
        // callback is sent from the finally block even if an exception is thrown.
        beginUpdateDeviceEvents();
        try
        {
	        // values must hold at least FULLSET_NUM entries, with entry i belonging to the
	        // parameter whose enum value is i.
	        for ( int i = 0; i < (int) mdl_outNum_full_set.MDL_O_FULLSET_NUM; i++ ) { 
	            m_Params[i].SetValue( values[i] );
	        }
	        // Relies on the declared order of TriggerType: any trigger after PATIENT_CYCLE counts
	        // as spontaneous.
	        if ( trigger > TriggerType.PATIENT_CYCLE )
            {
                EventSystemExtension.TriggerSpontBreath();
	        }
            EventSystemExtension.TriggerStartBreath();
        } finally {
            endUpdateDeviceEvents();
        }
        // Runs after the batch has closed, so the ASV_TARGET alarm it may set or clear is
        // dispatched on its own.
        updateASVStatus(asvOutput);
    }

    //----------- ASV API -------------------
    public delegate void ASVStatusCallback( IASVStatus sender, ASVStatusEvents events );

    /// <summary>
    /// Multicast delegate; it is null when no callback is registered, which updateASVStatus checks.
    /// </summary>
    private ASVStatusCallback m_asv_callback;
    public void registerASVStatusCallback( ASVStatusCallback callback ) {
        m_asv_callback += callback;
        // The new callback is called right away with every flag set, so it can draw the current
        // state before the next breath.
        callback( this, ASVStatusEvents._ANY ); // send an initial notification.
    }

    public void removeASVStatusCallback( ASVStatusCallback callback ) {
        m_asv_callback -= callback;
    }

    /// <summary>
    /// Find a value in a sorted array that is greater or equal to the given x.
    /// If x is larger than the upper limit in the array, the largest array value is returned. 
    /// </summary>
    /// <returns>The array upper bound for x..</returns>
    /// <param name="arr">Array.</param>
    /// <param name="x">The input value.</param>
    private static float getAscendingArrayHiBound( float [] arr, float x ) {
        // Linear scan of an ascending array for the first element not below x. Example with
        // ASV_VT_SCALE: 620 gives 800, 400 gives 400, and 5000 gives the last entry, 3200.
        int first = 0;
        int last = arr.Length - 1;
        int ret = last; // default for x > upper limit
        for ( int i = first; i <= last; i++ ) {
            if ( x <= arr[i] ) {
                ret = i;
                break;
            }
        }
        return arr[ret];
    }
    /// <summary>
    /// Seconds between EnableAlarms and parameter alarms being switched back on.
    /// </summary>
    const float ALARM_SUPRESS_TIMEOUT = 10.0f;
    float IASVStatus.getRateAxisMax() {
        return 60f;
    }
    /// <summary>
    /// Starts at 800 and is replaced on each breath by a step of ASV_VT_SCALE.
    /// </summary>
    float m_asv_volumeAxisMax = 800f;
    float IASVStatus.getVolumeAxisMax() {
        return m_asv_volumeAxisMax;
    }
    float m_asv_minRate = 5f; 
    float m_asv_maxRate = 60f;
    float m_asv_minVolume = 0f;
    float m_asv_maxVolume = 600f;
    void IASVStatus.getProtectionLimits( out float minRate, out float maxRate, out float minVolume, out float maxVolume) {
        minRate = m_asv_minRate; maxRate = m_asv_maxRate; minVolume = m_asv_minVolume; maxVolume = m_asv_maxVolume;
    }

    /// <summary>
    /// -1e6 marks a value as not available, the same sentinel updateASVStatus stores as
    /// ASV_OUTPUT_NOTAVAIL.
    /// </summary>
    float m_asv_targetRate = -1e6f;
    float m_asv_targetVolume = -1e6f;
    float m_asv_targetMinuteVolume = -1e6f;
    float m_asv_pInsp = -1e6f;
    

    float IASVStatus.getTargetRate() {
        return m_asv_targetRate;
    }
    float IASVStatus.getActualRate() {
        return GetMonitoredParamValue( mdl_outNum_full_set.MDL_O_RR_TOTAL );
    }
    float IASVStatus.getTargetVolume() {
        return m_asv_targetVolume;
    }
    float IASVStatus.getActualVolume() {
        return GetMonitoredParamValue( mdl_outNum_full_set.MDL_O_VT );
    }
    float IASVStatus.getPinsp() {
        return m_asv_pInsp;
    }
    float IASVStatus.getTargetMinuteVolume() {
        return m_asv_targetMinuteVolume;
    }

    string IASVStatus.getRateAxisMaxString() {
        return Parameter.format( Parameter.ParamUnit.BREATHS_PER_MINUTE, 60f );
    }
    string IASVStatus.getVolumeAxisMaxString() {
        return Parameter.format( Parameter.ParamUnit.MILLILITRES, m_asv_volumeAxisMax  );
    }
    string IASVStatus.getTargetRateString( )     {
        return Parameter.format( Parameter.ParamUnit.BREATHS_PER_MINUTE, m_asv_targetRate );
    }
    string IASVStatus.getActualRateString()   {
        return Parameter.format( Parameter.ParamUnit.BREATHS_PER_MINUTE, GetMonitoredParamValue( mdl_outNum_full_set.MDL_O_RR_TOTAL ) );
    }
    string IASVStatus.getTargetVolumeString( ) {
        return Parameter.format( Parameter.ParamUnit.MILLILITRES, m_asv_targetVolume );
    }
    string IASVStatus.getActualVolumeString( )   {
        return Parameter.format( Parameter.ParamUnit.MILLILITRES, GetMonitoredParamValue( mdl_outNum_full_set.MDL_O_VT ) );
    }
    string IASVStatus.getPinspString( ) {
        return Parameter.format ( Parameter.ParamUnit.MILLIBARS, m_asv_pInsp );
    }
    string IASVStatus.getTargetMinuteVolumeString( ) {
        return Parameter.format ( Parameter.ParamUnit.LITRES_PER_MINUTE, m_asv_targetMinuteVolume );
    }
    IASVMinVolPlot IASVStatus.getTargetMinuteVolumePlot() {
        return new ASVMinVolPlot( m_asv_targetMinuteVolume, m_asv_volumeAxisMax );
    }
 
    string IASVStatus.formatRate(float x) {
        return Parameter.format(Parameter.ParamUnit.BREATHS_PER_MINUTE, x);
    }
    string IASVStatus.formatVolume(float y) {
        return Parameter.format(Parameter.ParamUnit.MILLILITRES, y);
    }
    string IASVStatus.formatMinuteVolume(float x) {
        return Parameter.format(Parameter.ParamUnit.LITRES_PER_MINUTE, x);
    }



    /// <summary>
    /// Produces points on the curve rate × volume = target minute volume: first where the volume
    /// equals the axis maximum, then at each whole rate up to 59.
    /// </summary>
    class ASVMinVolPlot : IASVMinVolPlot { 
        float m_volPerMinute;
        float m_volMax;
        int m_index;
        float m_rate;
        float m_volume;

        /// <summary>
        /// The minute volume is given in litres per minute and converted to ml per minute here.
        /// </summary>
        public ASVMinVolPlot( float volPerMinute, float volMax ) {
            m_volPerMinute = volPerMinute * 1000f; // convert L/min -> ml/min
            m_volMax = volMax; // ml
            findFirst();
        }

        bool IASVMinVolPlot.hasNext() {
            return m_index < 60;
        }

        void IASVMinVolPlot.next( out float x, out float y ) {
            x = m_rate; y = m_volume;
            findNext();
        }

        /// <summary>
        /// Example: 7 L/min and an 800 ml axis give 7000 / 800 = 8.75/min, so the first point is
        /// (8.75, 800) and the index starts at 8. A non-positive input, or a first rate of 60 or
        /// more, gives no points.
        /// </summary>
        private void findFirst() {
            if ( m_volPerMinute > 0f && m_volMax > 0f ) {
                m_volume = m_volMax;
                m_rate = m_volPerMinute / m_volume;
                m_index = (int)m_rate;
            }
            else {
                m_index = 60;
            }
        }

        /// <summary>
        /// Continuing the example, the next points are (9, 777.8), (10, 700) and so on up to (59,
        /// 118.6); 52 points in all.
        /// </summary>
        private void findNext() {
            if ( ++m_index < 60 ) {
                m_rate = m_index;
                m_volume = m_volPerMinute / m_rate;
            }
        }
    }

    /// <summary>
    /// Derives the ASV volume and rate protection limits from ideal body weight, compliance,
    /// expiratory time constant and the ASV outputs. The out parameters are filled in the order
    /// minimum volume, maximum volume, minimum rate, maximum rate.
    /// </summary>
    void calculateASVSafetyLimits( float [] asvOutput, out float _minVolume, out float _maxVolume, out float _minRate, out float _maxRate ) {

        float ibw = GetMonitoredParamValue( mdl_outNum_full_set.MDL_O_IBW );
        float dsVolume = asvOutput[(int)ASV_Output_Data.DEAD_SPACE_VOLUME];
        float trigger = asvOutput[(int)ASV_Output_Data.LOW_MIN_VOLUME_FLOW];
        float vpeakLimit = 100000f;
        // The upper-limit setting of the parameter at index 26, if it has one, caps the maximum
        // volume at 1.5 times its value; without it the 100000 default is used.
        ControlledParameter vpeakParam = m_Params[26].UpperLimit;
        if (vpeakParam != null) {
            vpeakLimit = vpeakParam.GetCurrentValueFloat();
        }
        float xmech = GetMonitoredParamValue(mdl_outNum_full_set.MDL_O_C);

        // Example: IBW 70 gives vMax 154, so the maximum volume is capped at 1540 by the 10 × vMax
        // term and at 1050 by 15 × IBW.
        float vMax = 2.2f * ibw;
        if (xmech < 5.0f) {
            xmech = 5.0f;
        }
        else if (xmech > 120.0f) {
            xmech = 120.0f;
        }
        _maxVolume = xmech * (trigger - dsVolume);
        _maxVolume = Math.Min(_maxVolume, 10.0f * vMax);
        _maxVolume = Math.Min(_maxVolume, 1.5f * vpeakLimit);
        _maxVolume = Math.Min(_maxVolume, 15.0f * ibw);
        // Continuing the example, the minimum volume is max(308, 20) = 308. If the caps push the
        // maximum below this, the maximum is raised to equal it.
        _minVolume = Math.Max(2.0f * vMax, 20.0f);
        if (_maxVolume < _minVolume) {
            _maxVolume = _minVolume;
        }

        // The time constant is clamped to 0.1–3 s. The shortest inspiration is at least 0.5 s and
        // the shortest expiration at least twice the time constant.
        float inspT = Math.Min(3.0f, Math.Max(0.1f, GetMonitoredParamValue(mdl_outNum_full_set.MDL_O_RC_EXP)));
        float minInspT = Math.Max(0.5f, inspT);
        float minExpT = Math.Max(0.5f, 2 * inspT);

        // Weight brackets: 60 or more gives 10, 40 to 60 gives 12, 30 to 40 gives 14, below 30
        // gives 15.
        float lowerRate = ibw >= 60 ? 10 : ibw >= 40 ? 12 : ibw >= 30 ? 14 : 15;

        // Math.Round uses round-half-to-even, so IBW 70 gives 5, IBW 35 gives 7, and IBW 25 gives
        // 7.5, which rounds to 8.
        _minRate = (float)Math.Round(0.5 * lowerRate);
        // Example: a time constant of 0.8 gives 60 / (0.8 + 1.6) = 25 breaths/min; a time constant
        // of 0.2 gives 60 / (0.5 + 0.5) = 60.
        _maxRate = Math.Min(60.0f, 60.0f / (minInspT + minExpT));
        if (_maxRate < _minRate) {
            _maxRate = _minRate;
        }
        else {
            _maxRate = (float)Math.Round(_maxRate);
        }
    }

    const float ASV_OUTPUT_NOTAVAIL = -1e6f;
    /// <summary>
    /// Runs once per breath. It stores the new ASV targets and limits, works out which event flags
    /// to send, re-checks the ASV_TARGET alarm when needed and notifies the registered callbacks.
    /// </summary>
    void updateASVStatus(float[] asvOutput) {
        m_asv_pInsp = asvOutput[(int)ASV_Output_Data.MAX_PINSP_DURING_BREATH];
        float userTargetVolume = asvOutput[(int)ASV_Output_Data.TARGET_CAL_VOLUME];
        float userTargetMinuteVolume = asvOutput[(int)ASV_Output_Data.TARGET_CAL_MINUTE_VOLUME];
        float userTargetRate = asvOutput[(int)ASV_Output_Data.RATE];

        float volumeSupportLimit, volumeCeiling, rateFloor, rateCeiling;
        calculateASVSafetyLimits(asvOutput, out volumeSupportLimit, out volumeCeiling, out rateFloor, out rateCeiling);

        // A positive value is divided by 1000 to give litres per minute, which the formatter and
        // the plot expect; zero or negative values become the not-available sentinel.
        userTargetMinuteVolume = userTargetMinuteVolume > 0 ? userTargetMinuteVolume / 1000f : ASV_OUTPUT_NOTAVAIL;
        if (userTargetVolume <= 0)
            userTargetVolume = ASV_OUTPUT_NOTAVAIL;
        if (userTargetRate <= 0)
            userTargetRate = ASV_OUTPUT_NOTAVAIL;

        // Axis maximum: the smallest scale step at or above the larger of the volume ceiling and
        // the measured VT. Example: a ceiling of 1050 with VT 500 gives 1600.
        float newAxis = getAscendingArrayHiBound(ASV_VT_SCALE, Math.Max(volumeCeiling, GetMonitoredParamValue(mdl_outNum_full_set.MDL_O_VT)));
        // ACTUAL is always set, so callbacks are told about every breath even when nothing else
        // changed.
        ASVStatusEvents flags = ASVStatusEvents.ACTUAL;
        if (m_asv_volumeAxisMax != newAxis) {
            m_asv_volumeAxisMax = newAxis;
            flags |= ASVStatusEvents.AXIS;
        }
        if (m_asv_targetMinuteVolume != userTargetMinuteVolume) {
            m_asv_targetMinuteVolume = userTargetMinuteVolume;
            flags |= ASVStatusEvents.TARGET | ASVStatusEvents.MINUTEVOLUME;
        }
        if (m_asv_targetRate != userTargetRate || m_asv_targetVolume != userTargetVolume) {
            m_asv_targetRate = userTargetRate;
            m_asv_targetVolume = userTargetVolume;
            flags |= ASVStatusEvents.TARGET;
        }
        if (m_asv_minVolume != volumeSupportLimit || m_asv_maxVolume != volumeCeiling || m_asv_minRate != rateFloor || m_asv_maxRate != rateCeiling) {
            m_asv_minVolume = volumeSupportLimit;
            m_asv_maxVolume = volumeCeiling;
            m_asv_minRate = rateFloor;
            m_asv_maxRate = rateCeiling;
            flags |= ASVStatusEvents.PROTECTIONLIMITS;
        }
        // Example: limits 308 ml × 5/min = 1540 ml/min and 1050 × 25 = 26250 ml/min; a 7 L/min
        // target (7000) lies between them, so the alarm is cleared. A target outside that span
        // sets it.
        if ((flags & (ASVStatusEvents.TARGET | ASVStatusEvents.PROTECTIONLIMITS)) != 0) {  // only change alarm if something changes
            if (m_asv_targetMinuteVolume > 0) {
                float minTheoreticalMv = m_asv_minVolume * m_asv_minRate;
                float maxTheoreticalMv = m_asv_maxVolume * m_asv_maxRate;
                float targetMlMv = m_asv_targetMinuteVolume * 1000f;
                if (minTheoreticalMv > targetMlMv || maxTheoreticalMv < targetMlMv) {
                    setAlarm(DeviceAlarmData.AlarmID.ASV_TARGET);
                }
                else {
                    clearAlarm(DeviceAlarmData.AlarmID.ASV_TARGET);
                }
            }
            else {
                clearAlarm(DeviceAlarmData.AlarmID.ASV_TARGET);
            }
        }
        if (m_asv_callback != null) {
            m_asv_callback(this, flags);
        }
    }

    /// <summary>
    /// Must stay in ascending order for getAscendingArrayHiBound to return the right step.
    /// </summary>
    static float[] ASV_VT_SCALE = { 10.0f, 25.0f, 50.0f, 100.0f, 200.0f, 400.0f, 800.0f, 1600.0f, 3200.0f };

    ///////////////////////////////////////////// Device Events API ///////////////////////////////////////
    /// <summary>
    /// A helper class managing a fixed sized list.
    /// </summary>
    public class LimitedList<T> : List<T> {  // this lets us keep a fixed amount of memory
        /// <summary>
        /// Being a static field of a generic class, it exists separately for each element type,
        /// such as LimitedList&lt;DeviceEvent&gt; and LimitedList&lt;DeviceAlarm&gt;.
        /// </summary>
        public static int MAX_ITEM_COUNT = 200;
        /// <summary>
        /// When full, every entry shifts one place toward the front, dropping the oldest, and the
        /// new one goes last; the count never grows past MAX_ITEM_COUNT once reached.
        /// </summary>
        public T logEvent(T evt) {
            if (this.Count >= MAX_ITEM_COUNT) {
                for (int i = 0; i < Count - 1; i++) {
                    this[i] = this[i + 1];
                }
                this[Count - 1] = evt;
            }
            else {
                this.Add(evt);
            }
            return evt;
        }

    }

    /// <summary>
    /// A specialized class that encapsulates alarm storing
    /// </summary>
    class ActiveAlarms : List<DeviceAlarm> { // here I didn't limit the items.

        /// <summary>
        /// Finds the alarm within the internal buffer
        /// </summary>
        /// <returns>The index value</returns>
        /// <param name="id">The alarm Id</param>
        public int FindAlarm(DeviceAlarmData.AlarmID id) {

            // Linear search; -1 means no active alarm has this id.
            int retval = -1;

            for (int i = 0; i < this.Count; i++) {
                if (this[i].AlarmId == id) {
                    retval = i; break;
                }
            }
            return retval;
        }

        /// <summary>
        /// Adds new device alarm to the internal buffer of sorted alarms.
        /// First removes the alarm by its id and then adds.
        /// </summary>
        /// <param name="e">The device alarm event.</param>
        public void AddAlarm(DeviceAlarm e) {
            
            // Removing any older entry with the same id first keeps at most one entry per id.
            ClearAlarm(e.AlarmId);

            // Inserts before the first entry that e does not compare greater than, so the list
            // stays in ascending comparePriorities order. A new alarm goes before existing equals,
            // so the last entry is the greatest by that comparison.
            int p = 0; 
            while (p < this.Count ) {
                if (e.comparePriorities(this[p]) <= 0) {
                    break;
                }
                ++p;
            }
            if (p >= this.Count) {
                this.Add(e);
            }
            else {
                this.Insert(p, e);
            }

            // Logged only when the analytics instance exists.
            if (GoogleAnalyticsV4.instance) {
                GoogleAnalyticsV4.instance.LogEvent( "Alarms", "Alarm started", e.AlarmData.ids_Label + " " + e.Priority.ToString(), 1);
            }
        }

        /// <summary>
        /// Clears an alarm attached to a parameter.
        /// </summary>
        /// <returns><c>true</c> if found and removed, otherwise <c>false</c>.</returns>
        /// <param name="param">The parameter.</param>
        public bool ClearAlarm(Parameter param) {
            // Removes every alarm tied to this parameter. The end is logged with the id of the
            // last one removed, and only if one with an id other than NONE was found.
            bool removed = false;
            DeviceAlarmData.AlarmID alarmId = DeviceAlarmData.AlarmID.NONE;
            int p = 0;
            while (p < this.Count) {
                if (this[p].Param == param) {
                    alarmId = this[p].AlarmId;
                    this.RemoveAt(p);
                    removed = true;
                }
                else { 
                    ++p;
                }
            }
            if ( alarmId != DeviceAlarmData.AlarmID.NONE && GoogleAnalyticsV4.instance ) {
                GoogleAnalyticsV4.instance.LogEvent("Alarms", "Alarm Ended", alarmId.ToString(), 1);
            }
            return removed;
        }

        /// <summary>
        /// Clears an alarm by id.
        /// </summary>
        /// <returns><c>true</c> if found and removed, otherwise <c>false</c>.</returns>
        /// <param name="id">The id.</param>
        public bool ClearAlarm(DeviceAlarmData.AlarmID id) {
            // Removes every entry with this id; the return value tells the caller whether to
            // dispatch a change.
            bool removed = false;
            int p = 0;
            while (p < this.Count) {
                if (this[p].AlarmId == id) {
                    this.RemoveAt(p);
                    removed = true;
                }
                else {
                    ++p;
                }
            }
            if ( GoogleAnalyticsV4.instance ) {
               GoogleAnalyticsV4.instance.LogEvent("Alarms", "Alarm Ended", id.ToString(), 1);
            }
            return removed;
        }
    }

    LimitedList<DeviceEvent> m_events_allEvents;
    LimitedList<DeviceAlarm> m_events_alarmHistory;
    ActiveAlarms m_events_activeAlarms;

    DeviceEventEvents m_events_changeFlags;
    /// <summary>
    /// Depth of nested begin/end batches; callbacks are held back while it is above 0.
    /// </summary>
    int m_events_updating;
    /// <summary>
    /// Seconds left before parameter alarms are switched back on after EnableAlarms.
    /// </summary>
    float m_events_alarmSupressed_time;
    /// <summary>
    /// 0 means suppressed, 1 means counting down after EnableAlarms, 2 means engaged; only state 2
    /// lets parameter alarms into the active list.
    /// </summary>
    int m_events_alarmEngaged;

    /// <summary>
    /// Gets all events.
    /// </summary>
    /// <value>The device event log.</value>
    public LimitedList<DeviceEvent> AllEvents {
        get {
            return m_events_allEvents;
        }
    }

    /// <summary>
    /// The alarm most recently raised by setAlarm; cleared when its id is cleared or the active
    /// list becomes empty.
    /// </summary>
    DeviceAlarm m_recentAlarm;
    /// <summary>
    /// Bitmask of pressure-limit sources: bit 1 from the sample flags in Interval, bit 2 from
    /// SetPressureLimited.
    /// </summary>
    uint m_PressureLimited;

    void initEvents() {
        m_events_allEvents = new LimitedList<DeviceEvent>();
        m_events_alarmHistory = new LimitedList<DeviceAlarm>();
        m_events_activeAlarms = new ActiveAlarms();
        m_events_alarmSupressed_time = ALARM_SUPRESS_TIMEOUT;
        m_events_alarmEngaged = 0;
    }
    /// <summary>
    /// The alarm changes only when the mask goes between zero and non-zero. Example: with bit 1
    /// set, SetPressureLimited(true) makes the mask 3 and changes nothing; clearing bit 1 then
    /// leaves 2, so the alarm stays on.
    /// </summary>
    void UpdatePressureLimited(uint flag, bool value) {
        uint oldvalue = m_PressureLimited;
        if (value) {
            m_PressureLimited |= flag;
        } else {
            m_PressureLimited &= ~flag;
        }
        if ((oldvalue != 0) != (m_PressureLimited != 0)) {
            if (m_PressureLimited != 0)
            {
                setAlarm(DeviceAlarmData.AlarmID.P_LIMITED);
            }
            else {
                clearAlarm(DeviceAlarmData.AlarmID.P_LIMITED);
            }
        }
    }
    public void SetPressureLimited( bool value ) {
        UpdatePressureLimited(2, value);
    }

    /// <summary>
    /// SupressAlarms is called when user presses the alarm supress button
    /// This function is idempotent i.e. repeated calling it has no effect except the first call.
    /// </summary>
    public void SupressAlarms() {
        // Only an engaged state switches parameter alarms off, and this is done in one batch; any
        // call leaves the state at 0.
        if (m_events_alarmEngaged > 1) {
            beginUpdateDeviceEvents();
            try {
                foreach (MonitoredParameter p in m_Params) {
                    p.SetAlarmsEnabled(false);
                }
            }
            finally {
                endUpdateDeviceEvents();
            }
        }
        m_events_alarmEngaged = 0;
    }

    /// <summary>
    /// Called when alarms are enabled.
    /// </summary>
    public void EnableAlarms() {
        // Starts the countdown only when suppressed, so calling again during the countdown does
        // not restart it.
        if (m_events_alarmEngaged < 1) {
            m_events_alarmEngaged = 1;
            m_events_alarmSupressed_time = ALARM_SUPRESS_TIMEOUT;
        }
    }

    /// <summary>
    /// Example: after EnableAlarms, twenty Interval calls of 0.5 s use up the 10 s, and all
    /// parameter alarms are switched on in one batch.
    /// </summary>
    void updateEvents(float interval) {
        if (m_events_alarmEngaged == 1) {
            if ((m_events_alarmSupressed_time -= interval) <= 0) {
                m_events_alarmEngaged = 2;
                beginUpdateDeviceEvents();
                try {
                    foreach (MonitoredParameter p in m_Params) {
                        p.SetAlarmsEnabled(true);
                    }
                }
                finally {
                    endUpdateDeviceEvents();
                }
            }
        }
    }

    /// <summary>
    /// The event callback delegate.
    /// </summary>
    public delegate void DeviceEventCallback( IDeviceEvents sender, DeviceEventEvents events );

    private event DeviceEventCallback m_events_callback;

    /// <summary>
    /// Adds a device event.
    /// </summary>
    /// <param name="e">The event to be added.</param>
    public void AddDeviceEvent(DeviceEvent e) {
        // Logs first and then dispatches; inside a batch the EVENT_HISTORY flag is only collected.
        m_events_allEvents.logEvent(e);
        dispatchDeviceEventEvent(DeviceEventEvents.EVENT_HISTORY);
    }

    /// <summary>
    /// Used to add a device setting event dealing with controlled parameter change after a mode change.
    /// </summary>
    /// <param name="param">Parameter.</param>
    public void AddModeControlEvent(ControlledParameter param) {
        AddDeviceEvent(DeviceSettingEvent.CreateModeControChange(param));
    }

    /// <summary>
    /// Monitored parameter have linked alarms
    /// </summary>
    /// <param name="id">MDL O value</param>
    /// <param name="upperLimit">Upper limit.</param>
    /// <param name="upperLimitAlarmId">Upper limit alarm identifier.</param>
    /// <param name="lowerLimit">Lower limit.</param>
    /// <param name="lowerLimitAlarmId">Lower limit alarm identifier.</param>
    public void SetLimits(mdl_outNum_full_set id,
                            ControlledParameter upperLimit, DeviceAlarmData.AlarmID upperLimitAlarmId,
                            ControlledParameter lowerLimit, DeviceAlarmData.AlarmID lowerLimitAlarmId) {
        m_Params[ (int) id ].SetLimits(upperLimit, upperLimitAlarmId, lowerLimit, lowerLimitAlarmId);
    }

    /// <summary>
    /// Registers the M.I.T.S. Event callback. The specified callback is called after registering,
    /// and on any change to event list.
    /// </summary>
    /// <param name="e">The callback.</param>
    public void registerDeviceEventsCallback(DeviceEventCallback e) {
        m_events_callback += e;
        // The new callback is called right away with every flag set, so it can fill its views
        // before the first change.
        e(this, DeviceEventEvents._ANY); // this an other callbacks may have all flags less the specific event.
    }

    /// <summary>
    /// Removes the M.I.T.S. Event callback specified.
    /// </summary>
    /// <param name="e">The callback.</param>
    public void removeDeviceEventsCallback(DeviceEventCallback e) {
        m_events_callback -= e;
    }

    /// <summary>
    /// Begins a batch change to the occurence flags.
    /// Will cause callbacks to be bundled at the end of the change set.
    /// Note that each method call to the batch should be matched with a method to end the batch.
    /// </summary>
    public void beginUpdateDeviceEvents() {
        ++m_events_updating;
    }

    /// <summary>
    /// Ends a batch change to occurence flags.
    /// </summary>
    public void endUpdateDeviceEvents() {
        // The count is clamped at 0, so an extra end call does not leave it negative and block
        // later dispatches.
        --m_events_updating;
        if (m_events_updating <= 0) {
            m_events_updating = 0;
            dispatchDeviceEventEvents();
        }
    }

    private void dispatchDeviceEventEvents() {
        // The flags are reset before the callback runs, so events raised inside the callback start
        // a fresh dispatch and are not lost.
        if (m_events_updating == 0 && m_events_changeFlags != 0) {
            DeviceEventEvents dispatchFlags = m_events_changeFlags;
            m_events_changeFlags = 0;
            if (m_events_callback != null) {
                m_events_callback(this, dispatchFlags);
            }
        }
    }

    private void dispatchDeviceEventEvent(DeviceEventEvents flags) {
        m_events_changeFlags |= flags;
        dispatchDeviceEventEvents();
    }

    IList<DeviceAlarm> IDeviceEvents.getActiveAlarmBuffer() {
        // AsReadOnly gives a wrapper over the live list, so later changes show through it.
        return m_events_activeAlarms.AsReadOnly();
    }

    IList<DeviceEvent> IDeviceEvents.getAllEvents() {
        return m_events_allEvents.AsReadOnly();
    }

    IList<DeviceAlarm> IDeviceEvents.getAlarmHistory() {
        return m_events_alarmHistory.AsReadOnly();
    }

    DeviceAlarm IDeviceEvents.getCurrentAlarm() {
        int count = m_events_activeAlarms.Count;
        if ( count <= 0 )  {
            return null;
        }
        // The last entry of the sorted active list, the one that compares greatest.
        return m_events_activeAlarms[ count - 1 ]; 
    }

    DeviceAlarm IDeviceEvents.getRecentAlarm() {
        return m_recentAlarm;
    }

    public void clearAlarm( Parameter param ) {
        if (m_events_activeAlarms.ClearAlarm(param)) {
            if (m_events_activeAlarms.Count == 0) {
                m_recentAlarm = null;
            }
            dispatchDeviceEventEvent(DeviceEventEvents.ACTIVE_ALARM);
        }
    }
    
    public void clearAlarm( DeviceAlarmData.AlarmID id ) {
        if (m_events_activeAlarms.ClearAlarm(id)) {
            // The recent alarm is forgotten if it carried this id or if no active alarms remain.
            if (m_recentAlarm == null || id == m_recentAlarm.AlarmId || m_events_activeAlarms.Count == 0) {
                m_recentAlarm = null;
            }
            dispatchDeviceEventEvent(DeviceEventEvents.ACTIVE_ALARM);
        }
    }

    /// <summary>
    /// Raises an alarm only when no active alarm has this id, even one tied to a different
    /// parameter. It returns true when the alarm was newly added to the active list, the alarm
    /// history and the event log.
    /// </summary>
    public bool setAlarm( DeviceAlarmData.AlarmID id, Parameter param ) {
        
        bool retval = m_events_activeAlarms.FindAlarm(id) < 0;

        if (retval) {
            m_recentAlarm = new DeviceAlarm(id, param);
            m_events_activeAlarms.AddAlarm(m_recentAlarm);
            m_events_alarmHistory.Add(m_recentAlarm);
            m_events_allEvents.logEvent(m_recentAlarm);

            dispatchDeviceEventEvent(DeviceEventEvents.EVENT_HISTORY | DeviceEventEvents.ACTIVE_ALARM);
        }
        return retval;
    }


    public bool setAlarm( DeviceAlarmData.AlarmID id ) {
        return setAlarm( id, null );
    }

    private void OnParameterEvent(Parameter sender, ParameterEvents events)
    {
        if (events.contains(ParameterEvents.ALARM))
        {
            beginUpdateDeviceEvents();
            try
            {
                MonitoredParameter MP = (MonitoredParameter)sender;
                // Removes whatever alarm this parameter held and then adds its current one if
                // alarms are engaged. The batch turns the pair into a single ACTIVE_ALARM
                // callback.
                clearAlarm(MP);
                if ( m_events_alarmEngaged > 1 && MP.ActiveAlarmID != DeviceAlarmData.AlarmID.NONE ) {
                    setAlarm(MP.ActiveAlarmID, MP);
                }
            }
            finally
            {
                this.endUpdateDeviceEvents();
            }
        }
    }

    ApneaWatchdog m_ApneaWatchdog;
    public void resetApneaWatchdog( bool enableWatchdog ) {
        m_ApneaWatchdog.reset( enableWatchdog );
    }
    public void setApneaTime(float time) {
        m_ApneaWatchdog.setTimeout(time);
    }

    public void setApneaBackup(bool enable) {
        m_ApneaWatchdog.setBackupModeEnabled(enable);
    }
    /// <summary>
    /// Apnea state machine driven once per Interval with the accumulated flags. It begins idle, and
    /// the default enum value keeps it there until reset(true) is called.
    /// </summary>
    private class ApneaWatchdog {
        enum WD_State {
            idle,
            ventilation,
            apnea,
            backupVentilation
        }
        MonitorLogic m_Owner;
        WD_State m_State;
        bool m_BackupMode;
        float m_apneaTime;
        int m_apneaReset_Countdown;
        /// <summary>
        /// Seconds without a trigger before apnea is declared; changed through setTimeout.
        /// </summary>
        private float m_apneaTimeout = 60f;
        /// <summary>
        /// Number of Interval calls carrying the 0x04 flag needed to leave apnea; each call counts
        /// once however many samples had the flag.
        /// </summary>
        private const int APNEARESET_COUNT = 3;

        /// <summary>
        /// Raises and clears the apnea alarms that match each change of state. Changing state never
        /// clears APNEAENDED.
        /// </summary>
        private void transitState( WD_State state ) {
            if ( m_State != state ) {
                switch ( state ) {
                    case WD_State.idle:
                        switch ( m_State ) {
                        case WD_State.apnea: m_Owner.clearAlarm( DeviceAlarmData.AlarmID.APNEA ); break;
                        case WD_State.backupVentilation: m_Owner.clearAlarm( DeviceAlarmData.AlarmID.APNEAVENT ); break;
                        }
                        break;
                    case WD_State.ventilation:
                        switch ( m_State ) {
                        case WD_State.apnea: m_Owner.clearAlarm( DeviceAlarmData.AlarmID.APNEA ); break;
                        case WD_State.backupVentilation: 
                            m_Owner.clearAlarm( DeviceAlarmData.AlarmID.APNEAVENT );
                            // Leaving backup ventilation for normal ventilation raises APNEAENDED
                            // as well as clearing APNEAVENT.
                            m_Owner.setAlarm( DeviceAlarmData.AlarmID.APNEAENDED );
                            break;
                        }
                        break;
                    case WD_State.apnea:
                           switch ( m_State ) {
                            // Entering apnea from idle or ventilation re-arms the reset countdown.
                            // Moving between apnea and backup keeps the countdown where it is.
                            case WD_State.idle: m_apneaReset_Countdown = APNEARESET_COUNT;  m_Owner.setAlarm( DeviceAlarmData.AlarmID.APNEA ); break;
                            case WD_State.ventilation: m_apneaReset_Countdown = APNEARESET_COUNT;  m_Owner.setAlarm( DeviceAlarmData.AlarmID.APNEA ); break;
                            case WD_State.backupVentilation: 
                                   m_Owner.clearAlarm( DeviceAlarmData.AlarmID.APNEAVENT );
                                   m_Owner.setAlarm( DeviceAlarmData.AlarmID.APNEA ); 
                                   break;
                        }
                        break;
                    case WD_State.backupVentilation:
                        switch ( m_State ) {
                            case WD_State.idle: m_apneaReset_Countdown = APNEARESET_COUNT; m_Owner.setAlarm( DeviceAlarmData.AlarmID.APNEAVENT ); break;
                            case WD_State.ventilation: m_apneaReset_Countdown = APNEARESET_COUNT; m_Owner.setAlarm( DeviceAlarmData.AlarmID.APNEAVENT ); break;
                            case WD_State.apnea: 
                                m_Owner.clearAlarm( DeviceAlarmData.AlarmID.APNEA );
                                m_Owner.setAlarm( DeviceAlarmData.AlarmID.APNEAVENT );
                                break;
                        }
                        break;
                }
                m_State = state;
            }
        }
        public ApneaWatchdog(MonitorLogic owner) {
            m_Owner = owner;    
        }

        public void interval(float dt, uint flags) {
            if ((flags & 0x04) != 0) {  // SIE or SOE
                if (m_State >= WD_State.apnea ) { 
                    // Only the apnea and backup states come after ventilation in the enum, so only
                    // they count down. The third such call returns to ventilation and clears their
                    // alarm.
                    if (--m_apneaReset_Countdown <= 0) {
                        transitState(WD_State.ventilation);
                    }                    
                }
                m_apneaTime = 0;
            } 
            else if ((flags & 0x02) != 0) {  // spontaneous trigger
                // A spontaneous trigger without the 0x04 flag restarts the count of three, so the
                // countdown needs three such calls without this flag in between.
                m_apneaReset_Countdown = APNEARESET_COUNT;
                if (m_State == WD_State.ventilation) {
                    m_apneaTime = 0;
                }
            }
            else if (m_State == WD_State.ventilation) { // no trigger
                // The timer does not grow while PHASE_SUSPEND_APNEA is present. Example: with a 60
                // s timeout and 0.5 s intervals, 120 calls without either trigger flag reach the
                // timeout.
                if (m_apneaTime < m_apneaTimeout && (flags & VentFlags.PHASE_SUSPEND_APNEA) == 0) {
                    m_apneaTime += dt;
                    if (m_apneaTime >= m_apneaTimeout) {
                        transitState(m_BackupMode ? WD_State.backupVentilation : WD_State.apnea);
                    }
                }
            }
        }

        /// <summary>
        /// Clears the timer and moves to ventilation or idle, clearing any apnea alarm still
        /// active.
        /// </summary>
        public void reset( bool enable ) {
            m_apneaTime = 0;
            transitState( enable ? WD_State.ventilation : WD_State.idle );
        }

        /// <summary>
        /// Switching the mode while apnea is active moves straight between plain apnea and backup
        /// ventilation.
        /// </summary>
        public void setBackupModeEnabled(bool enable) {
            if (m_BackupMode != enable) {
                m_BackupMode = enable;
                if ( enable ) {
                    if ( m_State == WD_State.apnea ) {
                        transitState(WD_State.backupVentilation);
                    }
                }
                else {
                    if ( m_State == WD_State.backupVentilation ) {
                        transitState(WD_State.apnea);
                    }
                }
            }
        }

        /// <summary>
        /// A shorter timeout that is already exceeded takes effect at once. Example: 45 s into a
        /// quiet period, setting 30 s moves to apnea or backup immediately.
        /// </summary>
        public void setTimeout(float timeout) {
            m_apneaTimeout = timeout;
            if ( m_State == WD_State.ventilation && m_apneaTime >= m_apneaTimeout) {
                transitState( m_BackupMode ? WD_State.backupVentilation : WD_State.apnea );
            }
        }
    }
}
