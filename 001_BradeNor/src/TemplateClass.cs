namespace BradeNor
{
	/// <summary>
	/// Summary description for TemplateClass.
	/// </summary>
	public class TemplateClass : DisposableObjectBase
	{
		//###########################################
		//###########################################
		public TemplateClass()
		{
		}

        /// <summary>
        /// This is the dispose order the classes here follow: zero sensitive data, then release
        /// unmanaged objects, then managed ones, and call base.Dispose last.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            //#######################################################
            //#######################################################

            if ((Disposed == false) && (disposing == true))
            {
                //#### Zero fill and release all Sensitive Data
                
                //#### Release all Unmanaged Objects

                //#### Release all Managed Objects

            }

            //#### WARNING MUST HAVE
            base.Dispose(disposing);
        }
	
		//###########################################
		//###########################################
		public void Clear()
		{
		}
	}
}
