namespace FishOrDie.Core.Net
{
    /// <summary>
    /// Which server a session plays on. Auto, the default, means no mode was chosen.
    /// </summary>
    public enum ServerMode : byte { Auto, Local, Cloud, Offline }
}
