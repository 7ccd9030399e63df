/*
 * Carries a parameter's name, DbType and a free value slot for event handlers to read or fill.
 */
using System;
using System.Data;

namespace BradeNor.Data
{
	public class SqlParameterEventArgs : System.EventArgs
	{
		private IDataParameter _parameter;
		private string _name;
		private DbType _dataType;
		private object _parameterData;

		/// <summary>
		/// Name and type are copied once, so later changes to the parameter are not reflected; a
		/// null parameter leaves the name null and the type at DbType's default.
		/// </summary>
		public SqlParameterEventArgs(IDataParameter parameter)
		{
			_parameter=parameter;
			if (parameter != null)
			{
				_name=_parameter.ParameterName;
				_dataType=_parameter.DbType;
			}
		}
		public SqlParameterEventArgs(string parameterName)
		{
			_name=parameterName;
		}
		public SqlParameterEventArgs(string parameterName, DbType dataType)
		{
			_name=parameterName;
			_dataType=dataType;
		}
		~SqlParameterEventArgs()
		{
			_name=null;
			_parameter=null;
			_parameterData=null;
		}
		public IDataParameter Parameter
		{
			get { return (_parameter); }
		}
		/// <summary>
		/// Setting Name or DataType changes only these event arguments, never the wrapped
		/// parameter.
		/// </summary>
		public string Name
		{
			get { return (_name); }
			set { _name=value; }
		}
		public DbType DataType
		{
			get { return (_dataType); }
			set { _dataType=value; }
		}
		/// <summary>
		/// Not set by any constructor; starts null until a handler assigns it.
		/// </summary>
		public object ParameterData
		{
			get { return (_parameterData); }
			set { _parameterData=value; }
		}
	}
}
