/*
 * Stand-in replacement of the maker's patient model, which is not in the source.
 * A plain single-compartment patient written from its callers: the body (gender, height, IBW),
 * the custom settings that the screens edit (r_mech, frc_mod, pt_motiv, otis_mod, rc_mod, xm),
 * the patient's own breathing effort and its trigger times, the CO2 store and the oxygenation,
 * and the scenarios read from StreamingAssets/Scenarios.json.
 * VentilatorSimulation advances it every 20 ms (Advance, ExchangeCO2) and reads its lung values.
 * Units: pressures mbar, volumes ml, flows ml/s, rates b/min, partial pressures mmHg, FiO2 %.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace VentBackend
{
    public class PatientModel : IPatientModel
    {
        public const int GENDER_MALE = 0;
        public const int GENDER_FEMALE = 1;

        private const float BAROMETRIC_MMHG = 760f;
        private const float WATER_VAPOUR_MMHG = 47f;
        private const float RESPIRATORY_QUOTIENT = 0.8f;
        private const float HEMOGLOBIN_G_DL = 15f;
        private const float AV_CONTENT_DIFF_ML_DL = 5f;
        private const int TRIGGER_DELAY_MS = 100;// effort onset to ventilator trigger
        private const int MS_EXP_MIN = 300;// VentModel does not trigger earlier in expiration

        private static readonly Dictionary<string, float> DEFAULT_SETTINGS = new Dictionary<string, float>
        {
            { "r_mech", 10f },  // airway resistance, mbar/(l/s)
            { "frc_mod", 1f },  // compliance factor 0.3..2
            { "pt_motiv", 0f }, // breathing effort, 0 = passive .. 10 = strong
            { "otis_mod", 1f }, // factor on the patient's own breathing rate
            { "rc_mod", 1f },   // factor on the expiratory resistance (>1 = obstruction)
            { "xm", 1f },       // metabolic rate factor (CO2 production)
        };

        private readonly Dictionary<string, float> m_Settings = new Dictionary<string, float>(DEFAULT_SETTINGS);
        private readonly Dictionary<string, float> m_InitialSettings = new Dictionary<string, float>(DEFAULT_SETTINGS);
        private readonly List<PatientScenario> m_Scenarios = new List<PatientScenario>();
        private readonly Random m_Random = new Random(7);
        private IPatientModelAutoset m_Autoset;

        // body: as the ventilator's controls give it (IBW shown) and as the lungs use it
        private int m_EnteredGender = GENDER_MALE;
        private float m_EnteredHeight_cm = 175f;
        private int m_Gender = GENDER_MALE;
        private float m_Height_cm = 175f;

        // scenario player
        private int m_Scenario = -1;
        private int m_Chapter;
        private float m_ScenarioTime_s;
        private float m_ChapterTime_s;
        private bool m_ManualProgression;

        // own breathing: clock in ms, effort onsets on that clock
        private long m_Clock_ms;
        private long m_BreathStart_ms;
        private long m_EffortOnset_ms = -1;
        private long m_NextOnset_ms = -1;
        private float m_EffortAmplitude;
        private float m_EffortTi_s = 1f;

        // last breath command of the ventilator
        private TriggerType m_LastTrigger = TriggerType.VOID;
        private bool m_LastVolumeControlled;
        private float m_LastPinspOrVt;
        private float m_Peep = 5f;
        private float m_FiO2 = 21f;

        // gas exchange
        private float m_PACO2 = 40f;
        private float m_PaO2 = 90f;

        public PatientModel() : this(Path.Combine(UnityEngine.Application.streamingAssetsPath, "Scenarios.json"))
        {
        }

        public PatientModel(string scenarioFile)
        {
            loadScenarios(scenarioFile);
            if (m_Scenarios.Count > 0)
                selectScenario(0);
            m_PaO2 = targetPaO2();
        }

        //  ==============================================
        //          values for VentilatorSimulation
        //  ==============================================

        public int Gender { get { return m_Gender; } }
        public float Height_cm { get { return m_Height_cm; } }
        public float IBW { get { return calculateIBW(m_Gender, m_Height_cm); } }
        /// <summary>Respiratory system compliance, ml/mbar.</summary>
        public float Compliance { get { return Math.Max(2f, 0.85f * IBW * Clamp(setting("frc_mod"), 0.1f, 3f)); } }
        /// <summary>Share of the elastance that belongs to the chest wall (the rest is the lung).</summary>
        public float ChestWallFraction { get { return 0.33f; } }
        /// <summary>Inspiratory airway resistance, mbar/(ml/s).</summary>
        public float ResistanceInsp { get { return Math.Max(1f, setting("r_mech")) / 1000f; } }
        /// <summary>Expiratory airway resistance, mbar/(ml/s).</summary>
        public float ResistanceExp { get { return ResistanceInsp * Math.Max(1f, setting("rc_mod")); } }
        /// <summary>Anatomical dead space, ml.</summary>
        public float DeadSpace { get { return 2.2f * IBW; } }
        public float PACO2 { get { return m_PACO2; } }
        public float PaCO2 { get { return m_PACO2 + 2f + 10f * shuntFraction(); } }
        public float PaO2 { get { return m_PaO2; } }
        public float SpO2 { get { return 100f * saturation(m_PaO2); } }
        public float FiO2 { get { return m_FiO2; } }
        public float Pulse { get { return 72f + Math.Max(0f, 92f - SpO2) * 1.5f + Math.Max(0f, PaCO2 - 45f) * 0.6f + 2f * setting("pt_motiv"); } }
        /// <summary>CO2 production, ml/min.</summary>
        public float VCO2 { get { return 2.9f * IBW * Math.Max(0.1f, setting("xm")); } }
        /// <summary>The patient's own breathing rate, b/min (0 = passive).</summary>
        public float SpontaneousRate
        {
            get
            {
                float motiv = setting("pt_motiv");
                if (motiv <= 0f)
                    return 0f;
                float baseRate = 14f * (float)Math.Pow(70f / Math.Max(IBW, 5f), 0.25);
                return Clamp(baseRate * Math.Max(0.1f, setting("otis_mod")) * (0.6f + 0.08f * motiv) * chemicalDrive(), 4f, 50f);
            }
        }
        /// <summary>Muscle pressure now, mbar (lowers the alveolar pressure).</summary>
        public float MusclePressure
        {
            get
            {
                if (m_EffortOnset_ms < 0)
                    return 0f;
                return effortShape((m_Clock_ms - m_EffortOnset_ms) / 1000f);
            }
        }
        /// <summary>Airway occlusion pressure 100 ms after the onset of the last effort, mbar.</summary>
        public float P01 { get { return m_EffortOnset_ms < 0 ? 0f : effortShape(0.1f); } }
        public TriggerType LastTrigger { get { return m_LastTrigger; } }
        public bool LastVolumeControlled { get { return m_LastVolumeControlled; } }
        public float LastPinspOrVt { get { return m_LastPinspOrVt; } }
        public float ScenarioSpeedFactor { get { return 1f; } }
        /// <summary>The lung simulation of this patient (VentilatorSimulation sets itself).</summary>
        public VentilatorSimulation Simulation { get; set; }
        /// <summary>The ASV controller of this patient's ventilator (ASVController sets itself).</summary>
        public ASVController ASV { get; set; }

        /// <summary>Runs the patient's clock, its effort and the scenario time.</summary>
        public void Advance(int ms)
        {
            m_Clock_ms += ms;
            float rate = SpontaneousRate;
            if (rate <= 0f)
            {
                m_NextOnset_ms = -1;
            }
            else
            {
                if (m_NextOnset_ms < 0)
                    m_NextOnset_ms = m_Clock_ms + (long)(60000f / rate);
                if (m_Clock_ms >= m_NextOnset_ms)
                {
                    m_EffortOnset_ms = m_NextOnset_ms;
                    float period = 60000f / rate * (0.95f + 0.1f * (float)m_Random.NextDouble());
                    m_EffortTi_s = Clamp(0.35f * 60f / rate, 0.5f, 1.5f);
                    m_EffortAmplitude = Math.Min(25f, 1.5f * setting("pt_motiv") * (float)Math.Sqrt(chemicalDrive()));
                    m_NextOnset_ms = m_EffortOnset_ms + (long)period;
                }
            }
            if (m_EffortOnset_ms >= 0 && m_Clock_ms - m_EffortOnset_ms > 10000)
                m_EffortOnset_ms = -1;

            // oxygenation follows its target with a lag of some 20 s
            m_PaO2 += (targetPaO2() - m_PaO2) * Math.Min(1f, ms / 20000f);
            advanceScenario(ms / 1000f);
        }

        /// <summary>CO2 store: production minus what left the mouth in this interval (ml).</summary>
        public void ExchangeCO2(int ms, float exhaledCO2_ml)
        {
            float store_ml_per_mmHg = 0.6f * IBW;
            m_PACO2 += (VCO2 * ms / 60000f - exhaledCO2_ml) / store_ml_per_mmHg;
            m_PACO2 = Clamp(m_PACO2, 5f, 150f);
        }

        /// <summary>The ventilator (re)started: its breath timer starts now.</summary>
        public void ResetCycle()
        {
            m_BreathStart_ms = m_Clock_ms;
        }

        //  ==============================================
        //                 IPatientModel
        //  ==============================================

        public float GetCustomModeSettingFloat(string value)
        {
            return setting(value);
        }

        public float CustomModeSettingsFloat(string value, float fVal)
        {
            if (value == null)
                return 0f;
            if (value == "frc_mod")
                fVal = Clamp(fVal, 0.3f, 2f);
            else if (value == "pt_motiv" || value == "r_mech")
                fVal = Math.Max(0f, fVal);
            m_Settings[value] = fVal;
            return fVal;
        }

        public float modifyInitialParameter(string id, float fval)
        {
            if (id == null)
                return 0f;
            m_InitialSettings[id] = fval;
            return CustomModeSettingsFloat(id, fval);
        }

        public void setHeight_cm(float height_cm, bool inStandby)
        {
            m_EnteredHeight_cm = height_cm;
            if (inStandby)
                m_Height_cm = height_cm;
        }

        public void setHeight_inch(float height_inch, bool inStandby)
        {
            setHeight_cm(height_inch * 2.54f, inStandby);
        }

        public void setGender(int gender, bool inStandby)
        {
            m_EnteredGender = gender;
            if (inStandby)
                m_Gender = gender;
        }

        public float calculateIBW(int gender, float height_cm)
        {
            float ibw = (gender == GENDER_FEMALE ? 45.5f : 50f) + 0.91f * (height_cm - 152.4f);
            return Math.Max(3f, ibw);
        }

        public float getIBW()
        {
            return calculateIBW(m_EnteredGender, m_EnteredHeight_cm);
        }

        public int getNumberOfScenarios()
        {
            return m_Scenarios.Count;
        }

        public int getCurrentScenario()
        {
            return m_Scenario;
        }

        public int getCurrentChapter()
        {
            return m_Chapter;
        }

        public int getChapterCount()
        {
            return m_Scenario < 0 ? 0 : m_Scenarios[m_Scenario].chapters.Count;
        }

        public void selectScenario(int scenarioNum)
        {
            if (scenarioNum < 0 || scenarioNum >= m_Scenarios.Count)
                return;
            m_Scenario = scenarioNum;
            m_ScenarioTime_s = 0f;
            m_Settings.Clear();
            foreach (var kv in DEFAULT_SETTINGS)
                m_Settings[kv.Key] = kv.Value;
            m_InitialSettings.Clear();
            applyChapter(0);
            foreach (var kv in m_Settings)
                m_InitialSettings[kv.Key] = kv.Value;
        }

        public void selectChapter(int chapterNum)
        {
            if (m_Scenario < 0 || chapterNum < 0 || chapterNum >= getChapterCount())
                return;
            float time = 0f;
            for (int i = 0; i < chapterNum; i++)
                time += m_Scenarios[m_Scenario].chapters[i].duration;
            m_ScenarioTime_s = time;
            applyChapter(chapterNum);
        }

        public float getScenarioTime()
        {
            return m_ScenarioTime_s;
        }

        public float getCurrentScenarioDuration()
        {
            float duration = 0f;
            if (m_Scenario >= 0)
                foreach (var chapter in m_Scenarios[m_Scenario].chapters)
                    duration += chapter.duration;
            return duration;
        }

        public List<string> printScenarioNames()
        {
            var names = new List<string>();
            foreach (var scenario in m_Scenarios)
                names.Add(scenario.name);
            return names;
        }

        public void setManualChapterProgression(bool manualProgression)
        {
            m_ManualProgression = manualProgression;
        }

        public void initAutoset(IPatientModelAutoset autoSet)
        {
            // the settings take over the patient's gender, height and IBW, from which they preset their defaults
            m_Autoset = autoSet;
            m_Autoset.beginUpdate();
            m_Autoset.setStartupParameters(m_Gender, m_Height_cm, IBW);
            m_Autoset.endUpdate();
        }

        public int beginInspiration(TriggerType trigger, bool VolumeControlled, float Rate, float Peep, float Pinsp_or_Vt, float FiO2, float I2E)
        {
            m_LastTrigger = trigger;
            m_LastVolumeControlled = VolumeControlled;
            m_LastPinspOrVt = Pinsp_or_Vt;
            m_Peep = Peep;
            m_FiO2 = FiO2 <= 1f ? FiO2 * 100f : FiO2;
            m_BreathStart_ms = m_Clock_ms;
            if (m_NextOnset_ms < 0)
                return 0;

            // an effort that falls into the mandatory inspiration does not trigger: take the next one
            float earliest_ms = 0f;
            if (trigger == TriggerType.TIME || trigger == TriggerType.VOID)
            {
                float ratio = I2E > 0f ? I2E : 0.5f;
                float ti_ms = Rate > 1f ? 60000f / Rate * ratio / (1f + ratio) : 1000f;
                earliest_ms = ti_ms + MS_EXP_MIN;
            }
            return nextTriggerAfter(earliest_ms);
        }

        public int pollSpontaneousRate()
        {
            if (m_NextOnset_ms < 0)
                return 0;
            long onset = (m_EffortOnset_ms >= 0 && m_Clock_ms - m_EffortOnset_ms < TRIGGER_DELAY_MS) ? m_EffortOnset_ms : m_NextOnset_ms;
            return (int)Math.Max(1, onset + TRIGGER_DELAY_MS - m_BreathStart_ms);
        }

        //  ==============================================
        //              Internal Functions
        //  ==============================================

        private float setting(string key)
        {
            float value;
            if (key != null && m_Settings.TryGetValue(key, out value))
                return value;
            return 0f;
        }

        private static float Clamp(float v, float lo, float hi)
        {
            return v < lo ? lo : (v > hi ? hi : v);
        }

        private int nextTriggerAfter(float earliest_ms)
        {
            float period = 60000f / Math.Max(1f, SpontaneousRate);
            float onset = m_NextOnset_ms;
            while (onset + TRIGGER_DELAY_MS - m_Clock_ms < earliest_ms)
                onset += period;
            return (int)Math.Max(1f, onset + TRIGGER_DELAY_MS - m_Clock_ms);
        }

        // muscle pressure: half-cosine rise over the neural inspiration, then exponential release
        private float effortShape(float t)
        {
            if (t < 0f)
                return 0f;
            if (t < m_EffortTi_s)
                return m_EffortAmplitude * 0.5f * (1f - (float)Math.Cos(Math.PI * t / m_EffortTi_s));
            return m_EffortAmplitude * (float)Math.Exp(-(t - m_EffortTi_s) / 0.2f);
        }

        // CO2 drives the breathing: faster and deeper with hypercapnia
        private float chemicalDrive()
        {
            return Clamp(1f + 0.04f * (PaCO2 - 40f), 0.5f, 2f);
        }

        // venous admixture: a small normal shunt, more with stiff (low frc_mod) lungs, less with PEEP
        private float shuntFraction()
        {
            float injury = Clamp((1f - setting("frc_mod")) / 0.7f, 0f, 1f);
            float recruitment = Clamp(1.3f - m_Peep / 15f, 0.25f, 1f);
            return 0.04f + 0.35f * injury * recruitment;
        }

        private static float saturation(float po2)
        {
            po2 = Math.Max(0.1f, po2);
            return 1f / (23400f / (po2 * po2 * po2 + 150f * po2) + 1f);
        }

        private static float o2Content(float po2)
        {
            return 1.34f * HEMOGLOBIN_G_DL * saturation(po2) + 0.003f * po2;
        }

        // arterial PO2 from the alveolar gas equation and a shunt mixing end-capillary and venous blood
        private float targetPaO2()
        {
            float pAO2 = Math.Max(1f, m_FiO2 / 100f * (BAROMETRIC_MMHG - WATER_VAPOUR_MMHG) - PaCO2 / RESPIRATORY_QUOTIENT);
            float s = shuntFraction();
            float content = o2Content(pAO2) - s * AV_CONTENT_DIFF_ML_DL / (1f - s);
            float lo = 1f, hi = pAO2;
            for (int i = 0; i < 40; i++)
            {
                float mid = 0.5f * (lo + hi);
                if (o2Content(mid) < content)
                    lo = mid;
                else
                    hi = mid;
            }
            return 0.5f * (lo + hi);
        }

        //  ==============================================
        //                   Scenarios
        //  ==============================================

        private void loadScenarios(string file)
        {
            if (file == null || !File.Exists(file))
            {
                UnityEngine.Debug.LogWarning("PatientModel: no scenario file at " + file);
                return;
            }
            var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true, IncludeFields = true, ReadCommentHandling = JsonCommentHandling.Skip };
            var list = JsonSerializer.Deserialize<List<PatientScenario>>(File.ReadAllText(file), options);
            if (list == null)
                return;
            foreach (var scenario in list)
                if (scenario != null && scenario.chapters != null && scenario.chapters.Count > 0)
                    m_Scenarios.Add(scenario);
        }

        private void applyChapter(int chapterNum)
        {
            m_Chapter = chapterNum;
            m_ChapterTime_s = 0f;
            PatientScenarioChapter chapter = m_Scenarios[m_Scenario].chapters[chapterNum];
            if (chapter.settings != null)
                foreach (var kv in chapter.settings)
                    CustomModeSettingsFloat(kv.Key, kv.Value);
            if (chapter.gender.HasValue)
                m_Gender = m_EnteredGender = chapter.gender.Value;
            if (chapter.height_cm.HasValue)
                m_Height_cm = m_EnteredHeight_cm = chapter.height_cm.Value;

            if (m_Autoset == null)
                return;
            m_Autoset.beginUpdate();
            try
            {
                if (chapter.gender.HasValue || chapter.height_cm.HasValue)
                    m_Autoset.setStartupParameters(m_Gender, m_Height_cm, IBW);
                if (chapter.ventilation != null)
                    foreach (var kv in chapter.ventilation)
                        m_Autoset.setVentilationParameter(kv.Key, kv.Value);
            }
            finally
            {
                m_Autoset.endUpdate();
            }
        }

        private void advanceScenario(float dt_s)
        {
            if (m_Scenario < 0)
                return;
            m_ScenarioTime_s += dt_s * ScenarioSpeedFactor;
            m_ChapterTime_s += dt_s * ScenarioSpeedFactor;
            PatientScenarioChapter chapter = m_Scenarios[m_Scenario].chapters[m_Chapter];
            if (!m_ManualProgression && chapter.duration > 0f && m_ChapterTime_s >= chapter.duration && m_Chapter + 1 < getChapterCount())
                applyChapter(m_Chapter + 1);
        }
    }
}
