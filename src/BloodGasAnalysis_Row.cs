/*
 * Fills one blood gas row's texts. Both gas values get the unit appended, so "12.3" with "kPa"
 * shows as "12.3 kPa".
 */
using UnityEngine;
using UnityEngine.UI;

public class BloodGasAnalysis_Row : MonoBehaviour
{
  [SerializeField]
  Text txt_date;
  [SerializeField]
  Text txt_time;
  [SerializeField]
  Text txt_PaO2;
  [SerializeField]
  Text txt_PaCO2;

  public void Initialize(string date, string time, string PaO2, string PaCO2, string unit)
  {
    txt_date.text = date;
    txt_time.text = time;
    txt_PaO2.text = PaO2 + " " + unit;
    txt_PaCO2.text = PaCO2 + " " + unit;
  }
}
