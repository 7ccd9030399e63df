/*
 * Base for wrappers of a native GDI object handle, recording whether the wrapper owns the handle
 * and so must delete it. Delete, Attach and Dispose delete through DeleteObject only when the
 * handle is owned; otherwise they just forget it. Detach and the op_Implicit conversion expose the
 * raw handle, and Detach also gives up ownership. GetObject copies the object's native description
 * into a managed array, one byte per element.
 */
using System;
using System.Runtime.InteropServices;
using BradeNor;

namespace Obsaria.Win32.Gdi
{
	public abstract class GdiObjectBase : AiObjectBase
	{
        unsafe void* _objectHandle;
        /// <summary>
        /// 1 means the handle is owned and is deleted by Delete; 0 means it is only borrowed.
        /// </summary>
        int _destroyFlag;

        unsafe void ReleaseObjectHandle()
        {
            if ((!Disposed))
            {
                Delete();
                _objectHandle = null;
            }
        }
        /// <summary>
        /// Returns true if this is valid.
        /// </summary>
        public unsafe bool IsValid
        {
            [return:MarshalAs(UnmanagedType.U1)]
            get
            {
                return _objectHandle != null;
            }
        }
        public unsafe void Attach(System.IntPtr gdiObjectHandle, [System.Runtime.InteropServices.MarshalAs(UnmanagedType.U1)]bool destroy)
        {
            // The current handle is released first, deleted only if owned, before the new handle
            // and its ownership flag replace it.
            Delete();
            _objectHandle = (void*)gdiObjectHandle;
            _destroyFlag = (destroy) ? 1 : 0;
        }
        public virtual unsafe void Delete()
        {
            // Only an owned, non-null handle reaches DeleteObject. A borrowed handle is dropped
            // without a native call.
            if ((_objectHandle != null && _destroyFlag != 0))
            {
                DeleteObject();
            }
            else
            {
                _objectHandle = null;
            }
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool DeleteObject()
        {
            int retValue;
            retValue = 0;
            if ((_objectHandle != null))
            {
                // This ignores the ownership flag, so calling DeleteObject directly deletes even a
                // borrowed handle. It returns true only when the native result is greater than 0.
                retValue = NativeCalls.DeleteObject(_objectHandle);
            }
            _objectHandle = null;
            return retValue > 0;
        }
        public unsafe System.IntPtr Detach()
        {
            // Nulling the field hands the handle to the caller, so a later Delete or Dispose will
            // not delete it.
            System.IntPtr handle = new System.IntPtr(_objectHandle);
            _objectHandle = null;
            return handle;
        }
        protected unsafe GdiObjectBase(void* objectHandle, int destroyWhenDone) : base()
        {
            bool flag = false;
            try
            {
                _objectHandle = objectHandle;

                _destroyFlag = destroyWhenDone;

                flag = true;
            }
            finally
            {
                if (!flag) base.Dispose(true);


            }
        }
        
        protected unsafe GdiObjectBase(System.IntPtr objectHandle, [System.Runtime.InteropServices.MarshalAs(UnmanagedType.U1)]bool destroyWhenDone) : base()
        {
            bool flag = false;
            try
            {
                _objectHandle = (void*)objectHandle;

                _destroyFlag = (destroyWhenDone) ? 1 : 0;

                flag = true;
            }
            finally
            {
                if (!flag) base.Dispose(true);


            }
        }
        /// <summary>
        /// A wrapper built from only a handle never owns it, so disposal leaves the native object
        /// alive.
        /// </summary>
        protected unsafe GdiObjectBase(System.IntPtr objectHandle) : base()
        {
            bool flag = false;
            try
            {
                _objectHandle = (void*)objectHandle;

                _destroyFlag = 0;

                flag = true;
            }
            finally
            {
                if (!flag) base.Dispose(true);
            }
        }
        protected unsafe int GetObject(int sizeofData, System.ValueType[] storageData)
		{
			int index;
			byte* rawData = null;
			void* mptr = null;
			int result = 0;
			// storageData must hold at least sizeofData elements. For example, a size of 4 fills
			// elements 0 to 3 with boxed bytes, whatever GetObject wrote.
			rawData = (byte*) NativeCalls.AllocZeroed((uint) sizeofData);
			NativeCalls.memset((void*) rawData, 0, (uint) sizeofData);
			mptr = (void*) rawData;
			result = NativeCalls.GetObject( this._objectHandle, sizeofData, mptr );
			index = 0;
			
			while ((index < sizeofData))
			{
				storageData[index] = (System.ValueType) (*(rawData + index));
				index++;
			}      
			
			NativeCalls.Free((void*)rawData);
            rawData = null;
            mptr = null;
            
			
			// The raw native result is returned unchanged. The bytes are copied whatever that
			// result is.
			return result;
		}
		
    
        //Conversions
        [System.Runtime.CompilerServices.SpecialName]
        protected unsafe IntPtr op_Implicit()
        {
            return new System.IntPtr(this._objectHandle);
        }

        /// <summary>
        /// Disposing deletes an owned handle once, and base.Dispose(true) runs even if the deletion
        /// throws.
        /// </summary>
        protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool __disposing)
        {
            if ((__disposing))
            {
                try
                {
                    ReleaseObjectHandle();


                }
                finally
                {
                    base.Dispose(true);

                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
