// The step of an attack combo or weapon charge; (int)(state + 1) names the attack clip.
public enum SwingState
{
    /// <summary>
    /// Swing_One is 0, so (int)(state + 1) gives clip 1.
    /// </summary>
    Swing_One,
    Swing_Two,
    Swing_Three
}
