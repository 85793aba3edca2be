namespace Gardalor
{
    /// <summary>
    /// The video streams of a camera. Agents send the names ("Main", "Alt") as dictionary keys.
    /// </summary>
    public enum StreamTypes
    {
        Main,
        Alt
    }
}
