/*
 * Stand-in replacement of the maker's patient model, which is not in the source:
 * one chapter of a patient scenario (StreamingAssets/Scenarios.json). It lasts `duration` seconds
 * (scripted progression then starts the next one), sets the patient's custom settings (r_mech,
 * frc_mod, pt_motiv, otis_mod, rc_mod, xm), optionally gender (0 male, 1 female) and height, and
 * optionally ventilator controls by their UnityID name (handed to IPatientModelAutoset).
 */
using System.Collections.Generic;

namespace VentBackend
{
    public class PatientScenarioChapter
    {
        public string name = "";
        public float duration;
        public int? gender;
        public float? height_cm;
        public Dictionary<string, float> settings;
        public Dictionary<string, float> ventilation;
    }
}
