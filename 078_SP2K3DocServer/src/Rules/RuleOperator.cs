/*
 * Two comparison operators for rules, greater-than and less-than, numbered 0 and 1.
 */
namespace Rules
{
    public enum RuleOperator
    {
        GreaterThan = 0,
        LessThan = 1,
    }
}
