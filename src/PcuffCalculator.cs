using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PcuffCalculator : MonoBehaviour
{
    [SerializeField] private int i_minPressure = 20;
    private Text txt_myText;
    private Text txt_pPeak;

    private ControlledParameter maxCuffPressure;
    private static int currentPCuffValue = 0;

    void OnEnable()
    {
        if (!txt_myText)
        {
            txt_myText = GetComponent<Text>();
        }
        maxCuffPressure = VentilatorLogic.Instance.parameterLogic.getControlledParameter("Cuff_Pressure_max");
        StartCoroutine(PCuffUpdate());
    }

    IEnumerator PCuffUpdate()
    {
        while (true)
        {
            yield return new WaitForSeconds(2.5f);
            if(txt_pPeak == null)
            {
                GameObject temp = GameObject.Find("MDL_O_PMAX");
                if (temp)
                {
                    txt_pPeak = temp.GetComponent<Text>();
                    if (txt_pPeak.text.StartsWith("-"))
                    {
                        continue;
                        // temp objects of pPeak are used in this level, but their text gets "-" after for a while,
                        // so we keep waiting till they get up-to-date value, and get that value
                    }
                }
            }
            if (txt_pPeak != null)
            {
                if (txt_pPeak.text.StartsWith("-"))
                {
                    continue;
                }
                int pPeak = 0;
                int.TryParse(txt_pPeak.text, out pPeak);

                int currentMaxCuffPressure = maxCuffPressure.GetActiveValueInt();

                if (pPeak > currentMaxCuffPressure)
                {
                    if(currentMaxCuffPressure <= i_minPressure)
                    {
                        currentPCuffValue = i_minPressure;
                    }
                    else
                    { 
                        currentPCuffValue = currentMaxCuffPressure;
                    }
                    // if pCuff is higher than pPeak, it checks whether ControlledParameter (Cuff_Pressure_max) is higher than minimum (fixed) cuff pressure, if not it also returns the same fixedCuffPressure,
                    // because pPeak and pCuff may be inconsistent, and the cuff pressure would appear under minimum because of that, so we avoid this by returning the fixedCuffPressure;
                }
                else
                {
                    // so even that 4 x the breaths are pressure control, this pPeak < fixedCuffPressureValue case may still happen when 1) the PSV parameters are configured considerably higher, and 2) the patient is not active enough
                    if (pPeak >= i_minPressure)
                    {
                        currentPCuffValue = pPeak;
                    }
                    else
                    {
                        currentPCuffValue = i_minPressure;
                    }
                }
                
                txt_myText.text = currentPCuffValue.ToString();
                yield return null;
            }
        }
    }
}
