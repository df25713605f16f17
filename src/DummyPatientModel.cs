/*
 * Holds four patient values as plain double properties with no validation or side effects. The
 * defaults are resistance 9, compliance 66, effort 5, and a rate of 0 because that field is never
 * initialised. Start and Update are empty, so nothing changes these values except callers setting
 * the properties.
 */
using UnityEngine;

public class DummyPatientModel : MonoBehaviour {

    private double _resistance = 9;
    private double _compliance = 66;
    private double _patientRate;
    private double _patientEffort = 5;

    public double Resistance
    {
        get
        {
            return _resistance;
        }

        set
        {
            _resistance = value;
        }
    }

    public double Compliance
    {
        get
        {
            return _compliance;
        }

        set
        {
            _compliance = value;
        }
    }

    public double PatientRate
    {
        get
        {
            return _patientRate;
        }

        set
        {
            _patientRate = value;
        }
    }

    public double PatientEffort
    {
        get
        {
            return _patientEffort;
        }

        set
        {
            _patientEffort = value;
        }
    }

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
