/*
 * Event data carrying a database connection and a success flag; the one-argument constructor
 * always reports success, the two-argument one takes the flag from the caller.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace BradeNor.Data
{
	public class ConnectionEventArgs : EventArgs
	{
		private IDbConnection _connection = null;

		private bool _success = false;

		public ConnectionEventArgs(IDbConnection connection)
		{
			_connection = connection;
			_success = true;
		}

		public ConnectionEventArgs(IDbConnection connection, bool success)
		{
			_connection = connection;
			_success = success;
		}

		/// <summary>
		/// The finalizer only drops the reference and does not close the connection.
		/// </summary>
		~ConnectionEventArgs()
		{
			_connection = null;
		}

		public IDbConnection Connection
		{
			get {return _connection;}
		}

		public bool Success
		{
			get {return _success;}
		}
		
	}
}
