namespace DM2WebDB.dmInterface
{
    /// <summary>
    /// The common root of the dm* interfaces that dbFactory.getDBBase hands out.
    /// </summary>
    public interface IdmBase
    {
    }
}
