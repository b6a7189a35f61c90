namespace MeldeRix.Util
{
    /// <summary>
    /// The state of a touch interaction; the viewer keeps a field of it and nothing more.
    /// </summary>
    public class GestureInteractionContext
    {
    }
}
