namespace Seldevel.Persistence
{
    /// <summary>
    /// How a stored session is kept: an AdHoc session leaves the local session store when it
    /// closes (a file it was saved to keeps it), the others stay in the store.
    /// </summary>
    public enum SessionPersistenceMode
    {
        AdHoc = 0,
        PersistLocally = 1
    }

    /// <summary>
    /// The dynamic DNS update mode a session takes from the server settings.
    /// </summary>
    public enum DynamicDnsMode
    {
        Disabled = 0,
        UpdateOnChange = 1,
        AlwaysUpdate = 2
    }

    /// <summary>
    /// The running state stored for a squad's session: 1 means it was running and is started
    /// again when the squad opens.
    /// </summary>
    public enum CollectorRunState : byte
    {
        stopped = 0,
        restarting = 1,
        adminPaused = 2
    }

    public enum OpenSquadResultStatus
    {
        Success,
        AlreadyOpen,
        SquadNotFound
    }

    public class OpenSquadResult
    {
        public OpenSquadResultStatus Status { get; set; }
    }
}
