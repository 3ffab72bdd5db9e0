namespace Guest
{
    /// <summary>
    /// A guest of an event. The RSVP library only creates it.
    /// </summary>
    public class Guest
    {
    }
}
