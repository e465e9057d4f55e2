/*
 * Declares two comparison choices for rules: GreaterThan and LessThan.
 */
namespace Rules
{        
    #region RuleOperator Enumeration
    public enum RuleOperator { GreaterThan, LessThan }
    #endregion

}
