/*
 * Walks the rows of a DataTable one at a time through a cursor index and reads typed column values
 * from the row under it. The Move methods change only that index, and CurrentRow, Eof and every
 * Read method check it against the table's live Rows.Count on each call. The index runs from -1
 * (no row) through Rows.Count (past the last row). Each Read method gives back a default instead
 * of throwing when there is no current row, the cell is DBNull or the stored value will not
 * convert. Dispose drops the table, after which every member behaves as if the table had no rows.
 */
#region Using
using System;
using System.Data;
#endregion

namespace BradeNor.Data
{
	public sealed class TableRowReader : DisposableObjectBase
	{
		public TableRowReader(DataTable sourceTable)
		{
			// Only the reference is kept, so rows added to or removed from the table later are
			// seen by every member on its next call.
			this._sourceTable = sourceTable;
			
			// With rows present the cursor starts on the first row, so reading can begin without
			// calling MoveFirst; otherwise it stays at the field's -1.
			if(sourceTable != null && sourceTable.Rows.Count > 0)
				this._currentRowIndex = 0;
		}
		#region Overrides
		protected override void Dispose(bool disposing)
		{
			// Clearing both fields makes Length 0, CurrentRow null and Eof true, and makes every
			// Read return its default after disposal.
			this._currentRowIndex = -1;
			this._sourceTable = null;
			
			base.Dispose (disposing);
		}
		#endregion

		#region Properties
		/// <summary>
		/// True once MoveNext has stepped past the last row, where the index equals Rows.Count, and
		/// for a table without rows, where the index stays -1.
		/// </summary>
		public bool Eof
		{
			get {return (this.CurrentRow == null);}
		}
	
		public int Length
		{
			// Zero both for a null table and for a table that has no rows.
			get {return (this._sourceTable == null ? 0 : this._sourceTable.Rows.Count);}
		}
		
		public int Position
		{
			get{return this._currentRowIndex;}
		}
		
		public DataRow CurrentRow
		{
			get
			{
				// Null when the index is -1 or has run past the end. With 3 rows, indices 0 to 2
				// give a row and index 3 gives null.
				return ((this._sourceTable == null || 
							(this._currentRowIndex == -1) || 
							(this._currentRowIndex > this._sourceTable.Rows.Count - 1)) ? 
								null : this._sourceTable.Rows[this._currentRowIndex]);
			}
		}
		#endregion
		#region Public_Methods
		public void MoveFirst()
		{
			if(this._sourceTable != null && this._sourceTable.Rows.Count > 0)
				this._currentRowIndex = 0;
			else
				this._currentRowIndex = -1;
		}
		public void MoveNext()
		{
			if(this._sourceTable != null && this._sourceTable.Rows.Count > 0)
			{
				// The index may go one step past the last row so that Eof turns true. With 3 rows
				// and the index at 2, it becomes 3; a further call would make 4, which is clamped
				// back to 3.
				++this._currentRowIndex;
				if(this._currentRowIndex > this._sourceTable.Rows.Count)
					this._currentRowIndex = this._sourceTable.Rows.Count;
			}
			else
				this._currentRowIndex = -1;
		}
		public void MovePrevious()
		{
			if(this._sourceTable != null && this._sourceTable.Rows.Count > 0)
			{
				// Clamped at 0 rather than -1, so stepping back from the first row or from past
				// the end always lands on a real row. From 3 (past the end of 3 rows) it goes to
				// 2.
				--this._currentRowIndex;
				if(this._currentRowIndex < 0)
					this._currentRowIndex = 0;
			}
			else
				this._currentRowIndex = -1;
		}
		public void MoveLast()
		{
			if(this._sourceTable != null && this._sourceTable.Rows.Count > 0)
				this._currentRowIndex = this._sourceTable.Rows.Count - 1;
			else
				this._currentRowIndex = -1;
		}
		
		/// <summary>
		/// A failed precondition returns null, but a DBNull cell or a value that is not a string
		/// returns an empty string, so callers can tell "no current row" apart from "empty value".
		/// </summary>
		public string ReadString(int columnIndex)
		{
			string retVal = string.Empty;
			// Of the column index, only a negative value is screened here; the row index must lie
			// in 0 to Rows.Count - 1.
			if(columnIndex >= 0 &&
				this._sourceTable != null &&
				this._currentRowIndex > -1 &&  this._currentRowIndex < this._sourceTable.Rows.Count)
			{
				if(!this._sourceTable.Rows[this._currentRowIndex].IsNull(columnIndex))
				{
					try
					{

						// The cast unboxes, so only a value stored as a string succeeds; any other
						// type lands in the catch.
						retVal = (string)this._sourceTable.Rows[this._currentRowIndex][columnIndex];
					}
					catch
					{
						retVal = string.Empty;
					}
				}
			}
			else
				retVal = null;

			return retVal;
		}

		public string ReadString(string columnName)
		{
			string retVal = string.Empty;
			// The column lookup by name returns null for an unknown name, so a misspelled column
			// yields null here instead of an exception.
			if(columnName != null &&
				this._sourceTable != null &&
				columnName.Length > 0 && this._sourceTable.Columns[columnName] != null && this.CurrentRow != null)
			{
				if(!this._sourceTable.Rows[this._currentRowIndex].IsNull(columnName))
				{
					try
					{
						retVal = (string)this._sourceTable.Rows[this._currentRowIndex][columnName];
					}
					catch
					{
						retVal = string.Empty;
					}
				}
			}
			else
				retVal = null;
			
			return retVal;
		}

		/// <summary>
		/// Every failure path returns false, so a stored false cannot be told apart from a missing
		/// row, an unknown column or DBNull.
		/// </summary>
		public bool ReadBoolean(int columnIndex)
		{
			bool retVal = false;
			if(columnIndex >= 0 &&
				this._sourceTable != null &&
				this._currentRowIndex > -1 &&  this._currentRowIndex < this._sourceTable.Rows.Count)
			{
				if(!this._sourceTable.Rows[this._currentRowIndex].IsNull(columnIndex))
				{
					try
					{

						// The cast needs a value boxed as bool; anything else gives false through
						// the catch.
						retVal = (bool)this._sourceTable.Rows[this._currentRowIndex][columnIndex];
					}
					catch
					{
						retVal = false;
					}
				}
			}
			else
				retVal = false;

			return retVal;
		}

		public bool ReadBoolean(string columnName)
		{
			bool retVal = false;
			if(columnName != null &&
				this._sourceTable != null &&
				columnName.Length > 0 && this._sourceTable.Columns[columnName] != null && this.CurrentRow != null)
			{
				if(!this._sourceTable.Rows[this._currentRowIndex].IsNull(columnName))
				{
					try
					{
						retVal = (bool)this._sourceTable.Rows[this._currentRowIndex][columnName];
					}
					catch
					{
						retVal = false;
					}
				}
			}
			else
				retVal = false;

			return retVal;
		}

		public short ReadInt16(int columnIndex)
		{
			short retVal = 0;
			if(columnIndex >= 0 &&
				this._sourceTable != null &&
				this._currentRowIndex > -1 &&  this._currentRowIndex < this._sourceTable.Rows.Count)
			{
				if(!this._sourceTable.Rows[this._currentRowIndex].IsNull(columnIndex))
				{
					try
					{

						// Unboxing needs an exact Int16, so a column stored as Int32 gives 0 even
						// when its value would fit.
						retVal = (short)this._sourceTable.Rows[this._currentRowIndex][columnIndex];
					}
					catch
					{
						retVal = 0;
					}
				}
			}
			else
				retVal = 0;

			return retVal;
		}

		public int ReadInt32(string columnName)
		{
			int retVal = 0;
			if(columnName != null &&
				this._sourceTable != null &&
				columnName.Length > 0 && this._sourceTable.Columns[columnName] != null && this.CurrentRow != null)
			{
				if(!this._sourceTable.Rows[this._currentRowIndex].IsNull(columnName))
				{
					try
					{
						// Convert.ToInt32 accepts other numeric types and numeric strings. A
						// stored short 7 or the string "42" converts, while "abc" or a value
						// beyond the Int32 range throws and gives 0.
						retVal = Convert.ToInt32(this._sourceTable.Rows[this._currentRowIndex][columnName]);
					}
					catch
					{
						retVal = 0;
					}
				}
			}
			else
				retVal = 0;
			
			return retVal;
		}

		public long ReadInt64(string columnName)
		{
			long retVal = 0;
			if(columnName != null &&
				this._sourceTable != null &&
				columnName.Length > 0 && this._sourceTable.Columns[columnName] != null && this.CurrentRow != null)
			{
				if(!this._sourceTable.Rows[this._currentRowIndex].IsNull(columnName))
				{
					try
					{
						// The cast needs a value boxed as Int64, so an Int32 column gives 0 here.
						retVal = (long)this._sourceTable.Rows[this._currentRowIndex][columnName];
					}
					catch
					{
						retVal = 0;
					}
				}
			}
			else
				retVal = 0;
			
			return retVal;
		}

		public decimal ReadDecimal(int columnIndex)
		{
			decimal retVal = 0;
			if(columnIndex >= 0 &&
				this._sourceTable != null &&
				this._currentRowIndex > -1 &&  this._currentRowIndex < this._sourceTable.Rows.Count)
			{
				if(!this._sourceTable.Rows[this._currentRowIndex].IsNull(columnIndex))
				{
					try
					{

						// Only a boxed decimal unboxes; a double or an int in the cell falls into
						// the catch and gives 0.
						retVal = (decimal)this._sourceTable.Rows[this._currentRowIndex][columnIndex];
					}
					catch
					{
						retVal = 0;
					}
				}
			}
			else
				retVal = 0;

			return retVal;
		}

		public decimal ReadDecimal(string columnName)
		{
			decimal retVal = 0;
			if(columnName != null &&
				this._sourceTable != null &&
				columnName.Length > 0 && this._sourceTable.Columns[columnName] != null && this.CurrentRow != null)
			{
				if(!this._sourceTable.Rows[this._currentRowIndex].IsNull(columnName))
				{
					try
					{
						retVal = (decimal)this._sourceTable.Rows[this._currentRowIndex][columnName];
					}
					catch
					{
						retVal = 0;
					}
				}
			}
			else
				retVal = 0;
			
			return retVal;
		}

		public Single ReadSingle(int columnIndex)
		{
			Single retVal = 0;
			if(columnIndex >= 0 &&
				this._sourceTable != null &&
				this._currentRowIndex > -1 &&  this._currentRowIndex < this._sourceTable.Rows.Count)
			{
				if(!this._sourceTable.Rows[this._currentRowIndex].IsNull(columnIndex))
				{
					try
					{

						// The index overload unboxes and so needs a boxed Single, while the name
						// overload below goes through Convert.ToSingle and also accepts doubles,
						// integers and numeric strings.
						retVal = (Single)this._sourceTable.Rows[this._currentRowIndex][columnIndex];
					}
					catch
					{
						retVal = 0;
					}
				}
			}
			else
				retVal = 0;

			return retVal;
		}

		public Single ReadSingle(string columnName)
		{
			Single retVal = 0;
			if(columnName != null &&
				this._sourceTable != null &&
				columnName.Length > 0 && this._sourceTable.Columns[columnName] != null && this.CurrentRow != null)
			{
				if(!this._sourceTable.Rows[this._currentRowIndex].IsNull(columnName))
				{
					try
					{
						retVal = Convert.ToSingle(this._sourceTable.Rows[this._currentRowIndex][columnName]);
					}
					catch
					{
						retVal = 0;
					}
				}
			}
			else
				retVal = 0;
			
			return retVal;
		}

		public DateTime ReadDateTime(int columnIndex)
		{
			// DateTime.MinValue stands for every failure: no current row, DBNull, or a cell that
			// is not a boxed DateTime.
			DateTime retVal = DateTime.MinValue;
			if(columnIndex >= 0 &&
				this._sourceTable != null &&
				this._currentRowIndex > -1 &&  this._currentRowIndex < this._sourceTable.Rows.Count)
			{
				if(!this._sourceTable.Rows[this._currentRowIndex].IsNull(columnIndex))
				{
					try
					{

						retVal = (DateTime)this._sourceTable.Rows[this._currentRowIndex][columnIndex];
					}
					catch
					{
						retVal = DateTime.MinValue;
					}
				}
			}
			else
				retVal = DateTime.MinValue;

			return retVal;
		}

		public DateTime ReadDateTime(string columnName)
		{
			DateTime retVal = DateTime.MinValue;
			if(columnName != null &&
				this._sourceTable != null &&
				columnName.Length > 0 && this._sourceTable.Columns[columnName] != null && this.CurrentRow != null)
			{
				if(!this._sourceTable.Rows[this._currentRowIndex].IsNull(columnName))
				{
					try
					{
						retVal = (DateTime)this._sourceTable.Rows[this._currentRowIndex][columnName];
					}
					catch
					{
						retVal = DateTime.MinValue;
					}
				}
			}
			else
				retVal = DateTime.MinValue;
			
			return retVal;
		}
		#endregion
		#region Instance_Variables
		private DataTable _sourceTable;
		/// <summary>
		/// The value -1 means no current row; a value equal to Rows.Count means past the end.
		/// </summary>
		private int _currentRowIndex = -1;
		#endregion
	}
}
