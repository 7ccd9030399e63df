namespace BradeNor.Network.Cnr
{
    /// <summary>
    /// This is used to validate a set of rules against a data packet before  
    /// taking an action on the data as defined by the rules.
    /// </summary>
    public class CnrValidationRuleBase
    {
        /// <summary>
        /// Nothing is initialised here, and the type declares no members of its own.
        /// </summary>
        public CnrValidationRuleBase()
        {

        }
    }
}
