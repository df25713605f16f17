/// <summary>
/// Corner of a panel that a label position is measured from.
/// </summary>
public enum AnchorPos
{
    TL,
    TR,
    BL,
    BR
}
