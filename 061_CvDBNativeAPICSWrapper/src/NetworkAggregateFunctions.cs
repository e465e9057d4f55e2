/*
 * Two native-format SQL CLR aggregates that fold 64-bit values with bitwise AND and with bitwise
 * OR. Each starts from the identity of its operation, all ones for AND and zero for OR, and Merge
 * folds a partial group's result in through Accumulate.
 */
using System;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using Microsoft.SqlServer.Server;

[Serializable]
[SqlUserDefinedAggregate(
Microsoft.SqlServer.Server.Format.Native)]
public struct BitwiseAND
{
    private SqlInt64 partialResult;

    public void Init()
    {
        partialResult = (SqlInt64)(~0L);
    }

    public void Accumulate(SqlInt64 Value)
    {
        // A null SqlInt64 input makes the result null, and it stays null for the rest of the
        // group.
        partialResult &= Value;
    }

    public void Merge(BitwiseAND Group)
    {
        Accumulate(Group.Terminate());
    }

    public SqlInt64 Terminate()
    {
        return partialResult;
    }
}


[Serializable]
[SqlUserDefinedAggregate(
Microsoft.SqlServer.Server.Format.Native)]
public struct BitwiseOR
{
    private SqlInt64 partialResult;

    public void Init()
    {
        partialResult = (SqlInt64)0x0;
    }

    public void Accumulate(SqlInt64 Value)
    {
        partialResult |= Value;
    }

    public void Merge(BitwiseOR Group)
    {
        Accumulate(Group.Terminate());
    }

    public SqlInt64 Terminate()
    {
        return partialResult;
    }   
    
}
