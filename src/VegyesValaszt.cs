namespace Ixnenex
{
    /// <summary>
    /// Element type of the unused DataGridAdat lists of ElemzesJelentes and ElemzesMintavetel; they
    /// read no member of it.
    /// </summary>
    public class VegyesValaszt
    {
    }
}
