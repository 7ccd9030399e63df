/*
 * Holds a private copy of a byte array, encrypted in place by ProtectedMemory with SameProcess
 * scope so that only this process can decrypt it. The setter zeroes and drops any earlier copy
 * before storing the new one, and the getter decrypts, copies out and re-encrypts on every read.
 */
using System;
using System.Security.Cryptography;

namespace BradeNor.Security
{
	public sealed class ProtectedByteArray : DisposableObjectBase
	{
		private byte[] _protectedValue;

		public ProtectedByteArray() : base()
		{
		}

		public ProtectedByteArray(byte[] value)
		{
			Value = value;
		}

		protected override void Dispose(bool disposing)
		{
			if(!Disposed && disposing)
			{
				if(_protectedValue != null)
				{
					UnlockData();
					Array.Clear(_protectedValue, 0, _protectedValue.Length);
					_protectedValue = null;
				}
			}
			_protectedValue = null;
			base.Dispose(disposing);
		}

		public byte[] Value
		{
			get
			{
				byte[] returnResult = null;

				if(_protectedValue != null)		returnResult = ReadStoredData();

				return returnResult;
			}
			set
			{
				if(_protectedValue != null)
				{
					UnlockData();
					Array.Clear(_protectedValue, 0, _protectedValue.Length);
					_protectedValue = null;
				}

				if(value == null)	_protectedValue = null;
				else				StoreData(value);
			}
		}

		private void UnlockData()
		{
			if(_protectedValue != null)
			{
				// Errors are ignored so that callers still go on to zero the buffer.
				try { ProtectedMemory.Unprotect(_protectedValue, MemoryProtectionScope.SameProcess); }
				catch {}
			}
		}

		private void StoreData(byte[] dataValue)
		{
			if(dataValue == null)
			{
				_protectedValue = null;
			}
			else
			{
				_protectedValue = new byte[dataValue.Length];
				Array.Copy(dataValue, _protectedValue, dataValue.Length);
				// Protect needs a length that is a multiple of 16 bytes; for example, a 20-byte
				// value makes it throw, and the exception reaches the caller of the Value setter.
				ProtectedMemory.Protect(_protectedValue, MemoryProtectionScope.SameProcess);
			}
		}

		private byte[] ReadStoredData()
		{
			byte[] returnResult = null;

			if(_protectedValue != null)
			{
				ProtectedMemory.Unprotect(_protectedValue, MemoryProtectionScope.SameProcess);
				returnResult = new byte[_protectedValue.Length];
				Array.Copy(_protectedValue, returnResult, returnResult.Length);
				ProtectedMemory.Protect(_protectedValue, MemoryProtectionScope.SameProcess);
			}

			return returnResult;
		}
	}
}
