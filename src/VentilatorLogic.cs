using UnityEngine;
using VentBackend;

/// <summary>
/// Creates the simulation (patient model, lung simulation, ASV controller, VentModel, the settings
/// of the variant and the monitor) and drives it every frame; switches between run and standby.
/// Runs before the components that read the monitor (CurveManager).
/// </summary>
public class VentilatorLogic : MonoBehaviour
{
    public static VentilatorLogic Instance;

    public IPatientModel patientModel;
    public ParameterLogic parameterLogic;
    public MonitorLogic monitorLogic;
    public DummyParamSingletonsModeManager SingletonsModeManager;
    public RunMode RunModeActive = RunMode.Standby;
    public VentConfigTimingPhilosophy ConfigTimingPhilosophy;

    private VentModel m_ventModel;
    private ASVLogic m_asvLogic;

    public ParameterLogic myPM { get { return parameterLogic; } }
    public string activeModeName { get { return parameterLogic.ActiveVentilationMode.name; } }
    public string virtualModeName { get { return parameterLogic.VirtualVentilationMode.name; } }

    void Awake()
    {
        Instance = this;
        // The startup setting "TICode" chooses whether the timing is set by TI, I:E or peak flow.
        string tiCode = PlayerPrefs.GetString("TICode", "TI");
        ConfigTimingPhilosophy = tiCode == "I_2_E" ? VentConfigTimingPhilosophy.I2E_PAUSE
            : tiCode == "Peak_flow" ? VentConfigTimingPhilosophy.PEAKFLOW_TIP : VentConfigTimingPhilosophy.TI_PAUSE;

        monitorLogic = new MonitorLogic();
        PatientModel patient = new PatientModel();
        patientModel = patient;
        m_ventModel = new VentModel(new VentilatorSimulation(patient, monitorLogic), patient, new ASVController(patient), ConfigTimingPhilosophy);
        if (ApplicationManager.Instance.isC6)
            parameterLogic = new ParameterLogic_C6(monitorLogic, m_ventModel, patientModel);
        else
            parameterLogic = new ParameterLogic_C3(monitorLogic, m_ventModel, patientModel);
        m_ventModel.SetInput(parameterLogic);
        SingletonsModeManager = new DummyParamSingletonsModeManager(parameterLogic);
        m_asvLogic = new ASVLogic(parameterLogic, monitorLogic);
    }

    void Update()
    {
        m_ventModel.Interval(Time.deltaTime);
        monitorLogic.Interval(Time.deltaTime);
    }

    /// <summary>
    /// Starts ventilation in the active mode.
    /// </summary>
    public void SetModeRunning()
    {
        if (RunModeActive == RunMode.Running)
            return;
        parameterLogic.OffStandby();
        RunModeActive = RunMode.Running;
        EventSystemExtension.TriggerStartRunMode();
    }

    /// <summary>
    /// Stops ventilation: the patient rests and the settings return to their defaults.
    /// </summary>
    public void SetModeStandby()
    {
        if (RunModeActive == RunMode.Standby)
            return;
        parameterLogic.OnStandby();
        RunModeActive = RunMode.Standby;
        EventSystemExtension.TriggerStandby();
    }
}
