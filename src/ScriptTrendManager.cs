using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


[System.Serializable]
public class TrendKeyValuePair
{
	public string key = "";
	public List<List<float>> value = new List<List<float>>();
	public TrendKeyValuePair(string key, List<List<float>> value)
	{
		this.key = key;
		this.value = value;
	}
}

public class TrendManager : MonoBehaviour
{
	public LayoutManager myLayoutManager;
	public TrendDefinition[] trendDefinitions;


	[SerializeField]
    public List<ParamKeyToLabel> ParamIDsToLabels = new List<ParamKeyToLabel>();
	private List<IMonitorTrend> m_trends = new List<IMonitorTrend>();

    [SerializeField]
	private List<TrendKeyValuePair> list_trendValueDataPoints = new List<TrendKeyValuePair>();

    public event Action OnRedrawAxis, OnUpdateTrendData;

	private void Start()
	{
		if (myLayoutManager != null)
		{
			myLayoutManager.allParamsToLabelIds = ParamIDsToLabels.ToArray();
		}

		for (int index = 0; index < trendDefinitions.Length; index++)
		{
			TrendDefinition def = trendDefinitions[index];

			if (def.ControlName.Equals("Pcuff"))
			{
				// No monitored trend: an empty trend keeps the list indexed like the definitions
				m_trends.Add(null);
				TrendKeyValuePair pair = new TrendKeyValuePair("Pcuff", new List<List<float>>());
				list_trendValueDataPoints.Add(pair);
			}
			else if (def.FirstID != null && def.FirstID != "")
			{
				if (def.Scales_Def == null) {
					def.Scales_Def = new float[] { 1, 1.2F, 1.6F, 2, 3, 4, 5, 6, 7, 8, 10, 12, 16, 20, 32,56, 120, 240, 480, 960, 2000 };
				}

				if (def.Scales_Def.Length == 0) {
					def.Scales_Def = new float[] { 1, 1.2F, 1.6F, 2, 3, 4, 5, 6, 7, 8, 10, 12, 16, 20, 32,56, 120, 240, 480, 960, 2000 };
				}

				TrendScaleSelector trendScaleSelector = new TrendScaleSelector(def.Scales_Def);

				IMonitorTrend m;
				List<string> all_IDs = new List<string>();

				// Add First item to the string id list to use for creating trend.
				all_IDs.Add(def.FirstID);

				// Check if second item in inspector Trend Def is set. Add if it is set.
				if (def.SecondID != null && def.SecondID != ""){
					all_IDs.Add(def.SecondID);
				}

				// Check if third item in inspector Trend Def is set.  Add if it is set.
				if (def.ThirdID != null && def.ThirdID != ""){
					all_IDs.Add(def.ThirdID);
				}
				// All Trend IDs have been added --> create trend.
                m = VentilatorLogic.Instance.monitorLogic.createTrend(trendScaleSelector, all_IDs.ToArray());
				if (m == null) { Debug.Log ("m is null for " + def.FirstID + " and " + def.SecondID + " and " + def.ThirdID);}


				m_trends.Add(m);
				if (m == null) { continue; }

				// Create the list for storing the trend data in form of trendkeyvalue
				string _temp = m.getParameters()[0].UnityID;
				if (m.getParameters().Length > 1)
				{
					_temp += m.getParameters()[1].UnityID;
				}

				TrendKeyValuePair trendKeyValuePair = new TrendKeyValuePair(_temp, new List<List<float>>());
				list_trendValueDataPoints.Add(trendKeyValuePair);
			}
			else
			{
				m_trends.Add(null);
			}
		}
	}

	// Creates the trend whose control name matches the given text.
	public void CreateTrendWithTextAsset(Text t) {
		string text = t.text;
		if (text.Equals("Pcuff") || text.Equals("Oxygenation Control") || text.Equals("Ventilation Control"))
		{
			GameObject.FindObjectOfType<UserMessage>().SetActiveAndSetText("ERROR_function_not_available");
			return;
		}

		for (int i = 0; i < trendDefinitions.Length; ++i) {
			if (text.Equals(trendDefinitions[i].ControlName)) {
				CreateTrend(i);
			}
		}
	}

    public void CreateTrend(int i)
	{

		if (i > -1 && i < m_trends.Count)
		{
			if (myLayoutManager != null)
			{
				if (m_trends[i] != null)
				{
					Debug.Log("Create trend object");
					myLayoutManager.CreateTrendObject(m_trends[i]);
				}
				else
				{
					List<ParamFacade> _temp = new List<ParamFacade>();
					if (trendDefinitions[i].FirstID != ""){
						ParamFacade pf = new ParamFacade();
						pf.Label = trendDefinitions[i].FirstID;
						pf.Unit = "---";
						_temp.Add(pf);
					}

					if (trendDefinitions[i].SecondID != ""){
						ParamFacade pf = new ParamFacade();
						pf.Label = trendDefinitions[i].SecondID;
						pf.Unit = "---";
						_temp.Add(pf);
					}

					if (trendDefinitions[i].ThirdID != ""){
						ParamFacade pf = new ParamFacade();
						pf.Label = trendDefinitions[i].ThirdID;
						pf.Unit = "---";
						_temp.Add(pf);
					}

					myLayoutManager.CreateTrendObject(_temp.ToArray());
					Debug.LogWarning("Create Empty parameter Trend!");
				}

				myLayoutManager.IDTrendByArrayPosWith(i, -1); // send back an id, position -1

			}
		}
	}

	public void CreateTrend(int i, int position)
    {

        if (i > -1 && i < m_trends.Count)
        {
            if (myLayoutManager != null)
            {
                if (m_trends[i] != null)
                {
                    myLayoutManager.CreateTrendObject(m_trends[i], position);
                }
                else
                {

					List<ParamFacade> _temp = new List<ParamFacade>();
					if (trendDefinitions[i].FirstID != ""){
						ParamFacade pf = new ParamFacade();
						pf.Label = trendDefinitions[i].FirstID;
						pf.Unit = "---";
						_temp.Add(pf);
					}

					if (trendDefinitions[i].SecondID != ""){
						ParamFacade pf = new ParamFacade();
						pf.Label = trendDefinitions[i].SecondID;
						pf.Unit = "---";
						_temp.Add(pf);
					}

					if (trendDefinitions[i].ThirdID != ""){
						ParamFacade pf = new ParamFacade();
						pf.Label = trendDefinitions[i].ThirdID;
						pf.Unit = "---";
						_temp.Add(pf);
					}

					myLayoutManager.CreateTrendObject (_temp.ToArray (), position);
					Debug.Log("Create Empty parameter Trend...");
				}

				myLayoutManager.IDTrendByArrayPosWith (i, position);
            }
        }
    }


	private void Update()
	{
		if (VentilatorLogic.Instance.RunModeActive != RunMode.Running){
			return;
		}

		IMonitorTrend firstTrend = m_trends.Find(t => t != null);
		if (firstTrend == null){
			return;
		}

		MonitorTrendUpdate u = firstTrend.GetUpdate();
		if (!u.Equals(MonitorTrendUpdate.nop))
		{
			if (u.Equals(MonitorTrendUpdate.redrawAxis))
			{
				if (OnRedrawAxis != null)
				{
					OnRedrawAxis();
				}
				
			}
			else
			{
				foreach (IMonitorTrend m in m_trends)
				{
					if (m == null){
						continue;
					}
					IMonitorTrendPlots p = m.getPlots();
					float xmin = 0;
					float[] ymin;
					bool isModified = true;

					while (p.hasNext())
					{
						p.next(out xmin, out ymin);

						if (isModified)
						{
							isModified = false;

							List<float> tempValueList = new List<float>();

							// Get Data from plots and store them in the temp list
							if (ymin[0] != -1000000){
								tempValueList.Add(ymin[0]);
							}

							string key = m.getParameters()[0].UnityID;
							if (m.getParameters().Length > 1){
								key += m.getParameters()[1].UnityID;

								if (ymin[1] != -1000000){
									tempValueList.Add(ymin[1]);
								}
							}

							// Get trend data from list
							TrendKeyValuePair trendKeyValuePair = list_trendValueDataPoints.Find(entry => entry.key.Equals(key));

							// If list is empty create an inner list for the first parameter
							if (trendKeyValuePair.value.Count.Equals(0))
							{
								trendKeyValuePair.value.Add(new List<float>());
							}

							// If the first parameter has a valid value add it to the first parameter list
							if (ymin[0] != -1000000)
							{
								for (int i = 0; i < 22; i++)
								{
									trendKeyValuePair.value[0].Add(tempValueList[0]);
								}
							}

							// If the second parameter has a valid value add it to the inner list of
							// the second parameter
							if (m.getParameters().Length > 1 && ymin[1] != -1000000)
							{
								// If temp list has tow entrys but the inner list for the second param does not exit create one
								if (trendKeyValuePair.value.Count.Equals(1))
								{
									trendKeyValuePair.value.Add(new List<float>());
								}

								for (int i = 0; i < 22; i++)
								{
									trendKeyValuePair.value[1].Add(tempValueList[tempValueList.Count - 1]);
								}
							}

							// check length of list
							for (int i = 0; i < trendKeyValuePair.value.Count; i++)
							{
								if (trendKeyValuePair.value[i].Count > 3600)
								{
									trendKeyValuePair.value[i].RemoveRange(0, trendKeyValuePair.value[i].Count - 3600);
								}
							}
						}
					}
				}
				if (OnUpdateTrendData != null)
				{
					OnUpdateTrendData();
				}
			}
		}

		firstTrend.SetUpdate(MonitorTrendUpdate.nop);
	}

	public List<List<float>> GetTrendData(string key)
    {
        return list_trendValueDataPoints.Find(entry => entry.key.Equals(key)).value;
    }

	// Selects the smallest scale maximum that covers the current maximum value.
	private class TrendScaleSelector : IRangeSelector
	{
		private float[] m_max;
		private int m_select;

		public TrendScaleSelector(float[] ymax)
		{
			m_max = ymax;
			m_select = m_max.Length / 2;
		}

		bool IRangeSelector.SelectRange(float min, float max, out float rangeMin, out float rangeMax)
		{
			rangeMin = 0;
			rangeMax = m_max[m_select];
			bool changed = false;

			if (min > -1000000 && max > -1000000)
			{
				int select = m_max.Length - 1;
				for (int i = 0; i < m_max.Length; i++)
				{
					if (m_max[i] >= max)
					{
						select = i;
						break;
					}
				}

				rangeMax = m_max[select];
				changed = select != m_select;
				m_select = select;
			}

			return changed;
		}
	}
}
