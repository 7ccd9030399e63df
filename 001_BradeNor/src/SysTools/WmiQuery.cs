#region Using Directives

#region System Namespaces

using System;
using System.Management;

#endregion

#region Obsaria Object Namespaces

using BradeNor.Data;

#endregion

#endregion

namespace BradeNor.SysTools
{
	/// <summary>
	/// This class provides access to the System Management Classes
	/// and Interfaces.
	/// </summary>
	/// <remarks>This class is able to return any WMI query result
	/// in a usable format.<seealso cref="System.Management"/>
	/// </remarks>
	public sealed class WmiQuery
	{
	 
		/// <summary>
		/// Initializes a new instance of this class.
		/// </summary>
		/// <remarks>There are <b>NO</b> public constructors to this class.  All
		/// methods for this class are Static meaning no instantiation is 
		/// required.  Private constructors can also be used on other objects
		/// to prevent instantiation of the class when the implementation seeks
		/// that effect.
		/// </remarks>
		private WmiQuery()
		{
		}
		
		/// <summary>
		/// Initializes the WmiQueryResultCollection class to a specific query.
		/// </summary>
		/// <param name="query">The query to run against the Windows Management 
		/// Instances.</param>
		/// <returns>An <b>Array</b> of the WmiQueryResultCollection object. </returns>
		public static WmiQueryResultCollection[] GetWMIData(string query)
		{		
			ManagementObjectSearcher searcher = null;
			ManagementObjectCollection queryResult = null;
			ObjectQuery oq = null;
			ConnectionOptions co = null;
			ManagementScope ms = null;
			string namespacePath = string.Empty;
			WmiQueryResultCollection[] queryCollection = null;
			int i = 0;
			int j = 0;
			
			// Any failure building the scope, query or searcher is swallowed. The searcher stays
			// null and the method returns null.
			try
			{
				// A namespace path with no server part, so the query runs against the local
				// machine.
				namespacePath = "\\root\\cimv2";
				
				co = new ConnectionOptions();
				ms = new ManagementScope(namespacePath, co);

				oq = new ObjectQuery(query);
				searcher = new ManagementObjectSearcher(ms, oq);
				
            }
			catch
			{
			}
			
			if (searcher != null)
			{
				try
				{
					queryResult= searcher.Get();
					j = queryResult.Count;
					// The array is sized before enumerating. If enumeration throws partway, the
					// array is still returned, with null slots after the last object read.
					queryCollection = new WmiQueryResultCollection[j];
					
					foreach(ManagementObject managementObject in queryResult) 
					{
						queryCollection[i] = new WmiQueryResultCollection();
						foreach (PropertyData propData in managementObject.Properties)
						{
							try
							{ 
								// Null values become typed defaults: an empty string, false, a zero
								// of the property's own type for UInt32, UInt64, UInt16, SInt16 and
								// UInt8, or the int 0 for every other type.
								if (propData.Value == null)
								{
									// We should ALWAYS handle nulls!
									if (propData.Type == CimType.String)
									{
										queryCollection[i].Add(new WmiQueryResult(propData.Name, String.Empty));
									}
									else if (propData.Type == CimType.Boolean)
									{
										queryCollection[i].Add(new WmiQueryResult(propData.Name, false));
									}
									else if (propData.Type == CimType.UInt32)
									{
										queryCollection[i].Add(new WmiQueryResult(propData.Name, 0u));
									}
									else if (propData.Type == CimType.UInt64)
									{
										queryCollection[i].Add(new WmiQueryResult(propData.Name, 0ul));
									}
									else if (propData.Type == CimType.UInt16)
									{
										queryCollection[i].Add(new WmiQueryResult(propData.Name, (ushort)0));
									}
									else if (propData.Type == CimType.SInt16)
									{
										queryCollection[i].Add(new WmiQueryResult(propData.Name, (short)0));
									}
									else if (propData.Type == CimType.UInt8)
									{
										queryCollection[i].Add(new WmiQueryResult(propData.Name, (byte)0));
									}
									else
									{
										queryCollection[i].Add(new WmiQueryResult(propData.Name, 0));
									}
								}
								else
								{
									// A property that throws while being read or added is skipped,
									// so it is absent from that object's collection rather than
									// defaulted.
									queryCollection[i].Add(new WmiQueryResult(propData.Name, 
										propData.Value));
								}
							}
							catch (Exception)
							{
							}
						}
						i++;
					}
					queryResult.Dispose();
				}
				catch (Exception)
				{
					queryResult = null;
				}
				searcher.Dispose();
			}
			searcher = null;
			oq = null;
			ms = null;
			co = null;
			queryResult = null;
			namespacePath = null;
			
			return queryCollection;
		}         
	}
}
