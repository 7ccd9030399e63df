using System;
using System.Runtime.InteropServices ; 
using BradeNor ; 
using Obsaria ; 

namespace Obsaria.Win32
{
	#region SystemInformation Class  
	/// <summary>
	/// Wraps and manages the system infotmation struct of the win32 platform.
	/// </summary>
	public sealed partial class ProcessorInformation 
		:	
		DisposableObjectBase
	{
		#region Instance Variable Declarations
		/// <summary>
		/// The fields are only read through properties; nothing in this class writes them after
		/// construction.
		/// </summary>
		private ProcessorArchitecture _architecture; 
		private int _pageSize;

		/// <summary>
		/// Only these two address fields are reset on dispose; the remaining numeric fields keep
		/// their values.
		/// </summary>
		private IntPtr _minAddress ; 
		private IntPtr _maxAddress ; 
		private int _processorMask ; 
		private int _processorCount ; 
		private ProcessorType _processorType ; 
		private int _processorLevel ; 
		private int _processorRevision ; 
		#endregion
		
		#region Helper Methods
		/// <summary>
		/// Clears the address values so a disposed instance no longer reports them.
		/// </summary>
		private void WipeAliases ()
		{
			this._minAddress = IntPtr.Zero ; 
			this._maxAddress = IntPtr.Zero ; 
		}
		#endregion 

		#region Properties
		/// <summary>
		/// Gets the processor architecture for this system.
		/// </summary>
		public ProcessorArchitecture Architecture {get { return _architecture ; }}
		/// <summary>
		/// Gets the processor page size of the system
		/// </summary>
		public int PageSize		{get { return _pageSize; }}
		/// <summary>
		/// Gets the minimum application address of the system
		/// </summary>
		public IntPtr MinAddress	{get { return _minAddress; }}
		/// <summary>
		/// Gets the maximum application address of the system.
		/// </summary>
		public IntPtr MaxAddress	{get { return _maxAddress; }}
		/// <summary>
		/// Gets the active processor mask for the system.
		/// </summary>
		public int ProcessorMask	{get { return _processorMask; }}
		/// <summary>
		/// Gets the number of processors for the system
		/// </summary>
		public int ProcessorCount {get { return _processorCount; }}
		/// <summary>
		/// Gets the type of processor of the system
		/// </summary>
		public ProcessorType TypeOfProcessor {get { return _processorType; }}
		/// <summary>
		/// Gets the level of the processor for the system
		/// </summary>
		public int ProcessorLevel {	get { return _processorLevel; }}
		/// <summary>
		/// Gets the revision of the processor for the system
		/// </summary>
		public int ProcessorRevision	{get { return _processorRevision; }}
		#endregion
		
		#region Finalizers
		/// <summary>
		/// Cleans up resources
		/// </summary>
		protected sealed override void Dispose ( [MarshalAs(UnmanagedType.I1)]bool withExplicitCall )
		{
			// check to see if this is an explicit call
			if ( withExplicitCall ) 
			{
				// The finally block ensures the base disposal runs even if wiping the fields
				// throws.
				try 
				{
					// wipe the aliases
					WipeAliases (); 
				}
				finally
				{
					// dispose of the object
					base.Dispose ( true ) ; 
				}
			} 
			else 
			{
				// base object disposal
				base.Dispose ( withExplicitCall ) ; 
			}
		} // end of method
		#endregion 
	} // end of class 
	#endregion 
} // end of namespace
