namespace Ixnenex.XControls
{
    /// <summary>
    /// The toggle button of the program's own controls.
    /// </summary>
    public class ToggleButton : System.Windows.Controls.Primitives.ToggleButton
    {
    }
}
