namespace QuantumSystem.Insight.FreeBusyCore.Interfaces
{
    /// <summary>
    /// A data source of free/busy data, named by an address type's config.
    /// </summary>
    public interface IFreeBusyDataSource
    {
        IFreeBusyBlocks GetFreeBusyByName(string emailAddress);
    }

    /// <summary>
    /// The free/busy blocks of one address, as its data source returns them.
    /// </summary>
    public interface IFreeBusyBlocks
    {
    }
}
