/*
 * Serves as the base for record-type data access objects built on one data actor obtained from
 * ApplicationDatabaseFactory at construction. Public Create, Read, Update and Delete pass that
 * actor and the caller's record to abstract hooks that derived classes implement. Exceptions from
 * the hooks do not propagate: System.Data.DataException raises DataException, anything else raises
 * ExceptionCaught, and the call returns false or null. Helpers convert booleans to Y/N text and
 * dates to yyyyMMdd integers. Disposing disposes the shared actor.
 */
using System;
using System.Data;
using System.Globalization;

namespace BradeNor.Data
{
	public abstract class DataObjectBase<T> : DisposableObjectBase
	{
		#region Error Events
		/// <summary>
		/// Raised only for System.Data.DataException thrown by a data hook.
		/// </summary>
		public event ExceptionEventHandler DataException;
		protected virtual void OnDataException(ExceptionEventArgs e)
		{
			if (DataException != null)
				DataException(this, e);
		}
		/// <summary>
		/// Raised for every other exception caught by the access and date helper methods.
		/// </summary>
		public event ExceptionEventHandler ExceptionCaught;
		protected virtual void OnExceptionCaught(ExceptionEventArgs e)
		{
			if (ExceptionCaught != null)
				ExceptionCaught(this, e);
		}
		#endregion
		#region Structure
		protected DataObjectBase()
			: base()
		{
			_dataAccess = ApplicationDatabaseFactory.CreateDataActor();
		}
		#endregion
		#region Class Implementations
		private DataActorBase _dataAccess;
		#region IDisposable Methods
		/// <summary>
		/// The actor is disposed only on the first explicit dispose; the field is cleared in every
		/// case so later calls find no actor.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (!this.Disposed && disposing)
			{
				if (_dataAccess != null)
					_dataAccess.Dispose();
			}
			_dataAccess = null;
			base.Dispose(disposing);
		}
		#endregion
		#region Access Methods
		/// <summary>
		/// A false result can mean the hook returned false or that an exception was caught, so
		/// callers need the events to tell these apart.
		/// </summary>
		public bool Create(T newRecordDefinition)
		{
			bool retValue = false;
			try
			{
				retValue = CreateNewRecordData(_dataAccess, newRecordDefinition);
			}
			catch (System.Data.DataException de)
			{
				OnDataException(new ExceptionEventArgs(de));
			}			
			catch (Exception e)
			{
				OnExceptionCaught(new ExceptionEventArgs(e));
			}
			return (retValue);
		}

		/// <summary>
		/// Returns null when the hook throws.
		/// </summary>
		public DataTable Read(T parameterDefinition)
		{
			DataTable retValue=null;
			try
			{
				retValue=ReadRecordData(_dataAccess, parameterDefinition);
			}
			catch (System.Data.DataException de)
			{
				OnDataException(new ExceptionEventArgs(de));
			}			
			catch (Exception e)
			{
				OnExceptionCaught(new ExceptionEventArgs(e));
			}
			return (retValue);
		}

		/// <summary>
		/// The hook receives both the old values, to locate the record, and the new values.
		/// </summary>
		public bool Update(T oldRecordDefinition, T newRecordDefinition)
		{
			bool retValue = false;
			try
			{
				retValue = UpdateRecordData(_dataAccess, oldRecordDefinition, newRecordDefinition);
			}
			catch (System.Data.DataException de)
			{
				OnDataException(new ExceptionEventArgs(de));
			}			
			catch (Exception e)
			{
				OnExceptionCaught(new ExceptionEventArgs(e));
			}
			return(retValue);
		}

		public bool Delete(T parameterDefinition)
		{
			bool retValue = false;
			try
			{
				retValue = DeleteRecordData(_dataAccess, parameterDefinition);
			}
			catch (System.Data.DataException de)
			{
				OnDataException(new ExceptionEventArgs(de));
			}			
			catch (Exception e)
			{
				OnExceptionCaught(new ExceptionEventArgs(e));
			}
			return (retValue);
		}

		public string TranslateToYN(bool original)
		{
			if (original)
				return ("Y");
			else
				return ("N");
		}
		/// <summary>
		/// Only the first character counts, case-insensitively; " y" trims to empty and yields
		/// false, as do null and empty input.
		/// </summary>
		public bool TranslateFromYN(string original)
		{
			bool retValue = false;
			if (original != null && original.Length > 0)
			{ retValue = (original.Substring(0, 1).Trim().ToLower() == "y"); }
			return (retValue);
		}

		/// <summary>
		/// Produces an eight-digit integer such as yyyyMMdd read as a number; 0 is returned if
		/// conversion throws.
		/// </summary>
		public int TranslateToDateInteger(DateTime originalDate)
		{
			int retValue = 0;
			try
			{
				retValue = Convert.ToInt32(originalDate.ToString("yyyyMMdd"));
			}
			catch (Exception e)
			{
				OnExceptionCaught(new ExceptionEventArgs(e));
			}
			return (retValue);
		}
		/// <summary>
		/// Values with fewer than eight digits return DateTime.MinValue; otherwise the digits are
		/// rearranged to MM/dd/yyyy and parsed with the invariant culture.
		/// </summary>
		public DateTime TranslateFromDateInteger(int dateValue)
		{
			DateTime retValue = DateTime.MinValue;
			string originalDate = dateValue.ToString().Trim();

			if (originalDate.Length >= 8)
			{
				try
				{
					retValue = DateTime.Parse(originalDate.Substring(4, 2) + "/" + originalDate.Substring(6, 2) + "/" + originalDate.Substring(0, 4), CultureInfo.InvariantCulture);
				}
				catch (Exception e)
				{
					OnExceptionCaught(new ExceptionEventArgs(e));
				}				
			}
			return (retValue);
		}

		public static string NotNullString(string original)
		{
			if (original != null)
				return (original);
			else
				return (string.Empty);
		}
		#endregion
		#endregion
		#region Data Affecting Methods
		/// <summary>
		/// Each hook receives the object's shared actor and must not dispose it, since Dispose does
		/// that.
		/// </summary>
		protected abstract bool CreateNewRecordData(DataActorBase dataInstance, T newRecordDefinition);
		protected abstract DataTable ReadRecordData(DataActorBase dataInstance, T parameterDefinition);
		protected abstract bool UpdateRecordData(DataActorBase dataInstance, T oldRecordDefinition, T newRecordDefinition);
		protected abstract bool DeleteRecordData(DataActorBase dataInstance, T parameterDefinition);
		#endregion
		#region Conversion Methods
		/// <summary>
		/// Fills one record, or an array of records, from a result table such as the one Read
		/// returns.
		/// </summary>
		protected abstract void PopulateData(DataTable dataContentSource, ref T newRecordDefinition);
		protected abstract void PopulateData(DataTable dataContentSource, ref T[] newRecordDefinition);
		#endregion
	}
}
