namespace DalreDex
{
    /// <summary>
    /// The state mssqlrbs.rbs_fn_get_rbs_state returns for a database; CheckDatabaseConnectivity
    /// goes on only when it is Connected.
    /// </summary>
    public enum RBSState
    {
        Connected
    }
}
