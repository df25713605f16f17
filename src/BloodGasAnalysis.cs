/*
 * Adds a blood gas reading as a new table row. Analyze creates the row prefab under the content
 * object, reads the monitored PaO2 and PaCO2, converts both to kPa when the saved CO2 unit is kPa,
 * and formats each to one decimal.
 */
using UnityEngine;

public class BloodGasAnalysis : MonoBehaviour
{
  [SerializeField]
  GameObject go_bloodGasRowPrefab;
  [SerializeField]
  GameObject go_contentObject;

  int counter = 0;

  public void Analyze()
  {
    GameObject go = Instantiate<GameObject>(go_bloodGasRowPrefab);
    go.transform.SetParent(go_contentObject.transform, false);
    // Sibling index 1 leaves the first child in place and puts each new row above all earlier
    // rows.
    go.transform.SetSiblingIndex(1);
    // The counter makes each name unique, for example "<prefab>(Clone) -- 0", then "-- 1".
    go.name = go.name + " -- " + (counter);
    counter++;

    // Get Date and Time:
    string date = Utils.GetCurrentDateString("yyyy-MM-dd");
    string time = Utils.GetCurrentDateString("HH:mm:ss");

    // Get unit:
    string unit = PlayerPrefs.GetString("CO2", "mmHg");

    // Get Values for PaO2:
    float PaO2 = VentilatorLogic.Instance.monitorLogic.GetMonitoredParam("MDL_O_PAO2").GetCurrentValueFloat();
    if (unit.Equals("kPa"))
    {
      PaO2 = UnitConverter.Convert_mmHg_to_kPa(PaO2);
    }
    string strOutPaO2 = PaO2.ToString("F1");

    // Get Values for PaCO2:
    float PaCO2 = VentilatorLogic.Instance.monitorLogic.GetMonitoredParam("MDL_O_PACO2").GetCurrentValueFloat();
    if (unit.Equals("kPa"))
    {
      PaCO2 = UnitConverter.Convert_mmHg_to_kPa(PaCO2);
    }
    string strOutPaCO2 = PaCO2.ToString("F1");

    go.GetComponent<BloodGasAnalysis_Row>().Initialize(date, time, strOutPaO2, strOutPaCO2, unit);
  }
}
