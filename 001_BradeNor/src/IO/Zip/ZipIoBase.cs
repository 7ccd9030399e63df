/*
 * Base for objects that load themselves from a BinaryReader and save to a BinaryWriter, each call
 * returning a bool. Subclasses report read or write failures through the two exception events,
 * which are raised only when a handler is attached.
 */
using System.IO;


namespace BradeNor.IO.Zip
{
	public abstract class ZipIoBase : AiObjectBase, IStorable
	{
		public event IoExceptionEventHandler ReadException;

		public event IoExceptionEventHandler WriteException;

		public abstract bool Load(BinaryReader reader);

		public abstract bool Save(BinaryWriter writer);

		//constructors ///////////////////////////////////////////////////////////////
		protected ZipIoBase()
		{
		}

		//protected methods //////////////////////////////////////////////////////////
		protected virtual void OnReadException(IoExceptionEventArgs e)
		{
			if (ReadException != null)
				ReadException(this, e);
		}

		protected virtual void OnWriteException(IoExceptionEventArgs e)
		{
			if (WriteException != null)
				WriteException(this, e);
		}
	}
}
