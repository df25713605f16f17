/*
 * These serializable classes describe layouts: a named layout type with its graphic panels and a
 * C6 default that places curves, loops and trends by position. SavedLayouts is the runtime map
 * from positions to curve buffers, curve-buffer pairs and trend array indices.
 */
using System.Collections.Generic;
using UnityEngine;
[System.Serializable]
public class LayoutType {
	public string Name;
	public GraphicPanel[] GraphicPanels;
	public DefaultLayout DefLayoutForC6;
}
[System.Serializable]
public class DefaultLayout {
	[SerializeField]
	public List<CurveDefaultDef> CurvesDefaults;
	[SerializeField]
	public List<LoopDefaultDef> LoopsDefaults;
	[SerializeField]
	public List<TrendDefaultDef> TrendsDefaults;

	/// <summary>
	/// Each of these fields starts at -1 unless the serialized data sets it.
	/// </summary>
	public int lungPos = -1, settingsPos = -1, asvPos = -1, monitoringPos = -1;
}
[System.Serializable]
public class CurveDefaultDef {
	public int position;
	public int idForCurveManager;
}
[System.Serializable]
public class LoopDefaultDef {
	public int position;
	public int idForCurveManager;
}
[System.Serializable]
public class TrendDefaultDef {
	public int position;
	public int idForTrendManagerArray;
}

public class SavedLayouts{
	public int lungPos = -1, settingsPos = -1, asvPos = -1, monitoringPos = -1;
	public Dictionary<int, CurveBuffer> positionsToCurveBuffers = new Dictionary<int, CurveBuffer>();
	/// <summary>
	/// Stores a pair of buffers for each position, as a loop is drawn from two curves.
	/// </summary>
	public Dictionary<int, KeyValuePair<CurveBuffer, CurveBuffer>> positionsToCurveBufferPair = new Dictionary<int, KeyValuePair<CurveBuffer, CurveBuffer>>();
	public Dictionary<int, int> positionToTrendArrayPosition = new Dictionary<int, int>();
}
