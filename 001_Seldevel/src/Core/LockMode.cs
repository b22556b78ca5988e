namespace Core
{
    /// <summary>
    /// The lock a LockScope takes: read, upgradeable read or write.
    /// </summary>
    public enum LockMode
    {
        Read,
        UpgradeableRead,
        Write
    }
}
