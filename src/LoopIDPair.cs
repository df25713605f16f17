using System;

/// <summary>
/// Maps a pair of graph controllers
/// </summary>
[Serializable]
public struct LoopIDPair
{
    // Vertical Curve Definition: 0 = Paw, 1 = Paw_Min, 2 = Peso, 3 = Flow, 4 = Volume
    public int VertCurveDefID;
    
    //Horizontal Curve Definition: 0 = Volume, 1 = Peso
    public int HorizontalDefID;
}
