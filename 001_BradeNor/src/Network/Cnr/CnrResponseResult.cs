namespace BradeNor.Network.CnR
{
    /// <summary>
    /// Summary description for CnrResponseResult.
    /// </summary>
    internal class CnrResponseResult
    {
        /// <summary>
        /// The class declares no fields, so an instance carries no data.
        /// </summary>
        public CnrResponseResult()
        {
        }
    }
}
