namespace RenteRo
{
    /// <summary>
    /// Message ids that GarreVex sets for its failures. The agent's message catalogue is not in the
    /// tree, so each takes the id that this module's own handlers set for the same kind of failure:
    /// 452985044 where a backup/restore run fails, 452985045 where a restore item fails.
    /// </summary>
    public static class CVSPErrorDefs
    {
        public const int SP_BACKUP_FAILED = 452985044;
        public const int SP_BACKUP_FAILED_TO_BACKUP_COMPONENT = 452985044;
        public const int SP_RESTORE_OPEN_ERROR = 452985045;
        public const int SP_RESTORE_FAILED_READ_WRITE_ERROR = 452985045;
    }
}
