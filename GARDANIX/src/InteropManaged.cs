/*
 * Converts between .NET values and MAPI property data. It picks a MAPI type code for a CLR type
 * and supplies a placeholder value per type. It also copies binary blobs and GUIDs between
 * unmanaged MAPI structures and managed arrays. The binary helpers work on _SBinary, a count plus
 * a byte pointer. UpdateMAPIWithBin fills one by allocating its buffer through MapiGlobals with a
 * parent block passed along. All pointer methods are unsafe and read or write through the pointers
 * they are given without checking them beyond null.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace GARDANIX
{
	/// <summary>
	/// Summary description for InteropManaged.
	/// </summary>
	internal class InteropManaged
	{
		/// <summary>
		/// MAPI property type codes; each PT_MV_* is its single-valued code with 0x1000 set, e.g.
		/// PT_LONG 0x0003 becomes PT_MV_LONG 0x1003 and PT_BINARY 0x0102 becomes PT_MV_BINARY
		/// 0x1102.
		/// </summary>
		private const uint PT_NULL        = 0x0001;
		private const uint PT_I2          = 0x0002;
		private const uint PT_LONG        = 0x0003;
		private const uint PT_R4          = 0x0004;
		private const uint PT_DOUBLE      = 0x0005;
		private const uint PT_CURRENCY    = 0x0006;
		private const uint PT_ERROR       = 0x000A;
		private const uint PT_BOOLEAN     = 0x000B;
		private const uint PT_I8          = 0x0014;
		private const uint PT_UNICODE     = 0x001F;
		private const uint PT_SYSTIME     = 0x0040;
		private const uint PT_BINARY      = 0x0102;
		private const uint PT_MV_I2       = 0x1002;
		private const uint PT_MV_LONG     = 0x1003;
		private const uint PT_MV_R4       = 0x1004;
		private const uint PT_MV_DOUBLE   = 0x1005;
		private const uint PT_MV_CURRENCY = 0x1006;
		private const uint PT_MV_I8       = 0x1014;
		private const uint PT_MV_UNICODE  = 0x101F;
		private const uint PT_MV_SYSTIME  = 0x1040;
		private const uint PT_MV_BINARY   = 0x1102;

		/// <summary>
		/// Chooses the code from the type's TypeCode and returns PT_ERROR for anything unmapped
		/// rather than throwing; a null type has TypeCode.Empty and maps to PT_NULL.
		/// </summary>
		public static uint GetMAPIType(System.Type mType)
		{
			uint iMapiType;
			switch(System.Type.GetTypeCode(mType))
			{
				case TypeCode.Empty:
				case TypeCode.DBNull:
					iMapiType = PT_NULL;
					break;
				case TypeCode.Object:
					// Arrays map by element type to multi-valued codes. The exceptions are byte[],
					// which is one binary value (PT_BINARY), and byte[][], which is PT_MV_BINARY;
					// int[][] and other jagged arrays give PT_ERROR.
					if(mType.IsArray)
					{
						Type elType = mType.GetElementType();
						switch(System.Type.GetTypeCode(elType))
						{
							case TypeCode.Empty:
							case TypeCode.DBNull:
								iMapiType = PT_NULL;
								break;
							case TypeCode.Byte:
								iMapiType = PT_BINARY;
								break;
							case TypeCode.Object:
								if(elType.IsArray && System.Type.GetTypeCode(elType.GetElementType()) == TypeCode.Byte)
								{
									iMapiType = PT_MV_BINARY;
								}
								else
								{
									iMapiType = PT_ERROR;
								}
								break;
							// No multi-valued boolean code is defined, so bool[] is widened to
							// PT_MV_I2 with the 16-bit types; Byte is absent here because byte[]
							// was already taken as PT_BINARY.
							case TypeCode.Boolean:
							case TypeCode.Char:
							case TypeCode.SByte:
							case TypeCode.Int16:
							case TypeCode.UInt16:
								iMapiType = PT_MV_I2;
								break;
								
							case TypeCode.Int32:
							case TypeCode.UInt32:
								iMapiType = PT_MV_LONG;
								break;
							case TypeCode.Int64:
							case TypeCode.UInt64:
								iMapiType = PT_MV_I8;
								break;
							case TypeCode.Single:
								iMapiType = PT_MV_R4;
								break;
							case TypeCode.Double:
								iMapiType = PT_MV_DOUBLE;
								break;
							case TypeCode.Decimal:
								iMapiType = PT_MV_CURRENCY;
								break;
							case TypeCode.DateTime:
								iMapiType = PT_MV_SYSTIME;
								break;
							case TypeCode.String:
								iMapiType = PT_MV_UNICODE;
								break;
							default:
								iMapiType = PT_ERROR;
								break;
						}
					}
					else
					{
						iMapiType = PT_ERROR;
					}
					break;

				// A scalar bool keeps PT_BOOLEAN, unlike bool[], and a single byte becomes PT_I2
				// rather than binary.
				case TypeCode.Boolean:
					iMapiType = PT_BOOLEAN;
					break;
				case TypeCode.Char:
				case TypeCode.SByte:
				case TypeCode.Byte:
				case TypeCode.Int16:
				case TypeCode.UInt16:
					iMapiType = PT_I2;
					break;
				case TypeCode.Int32:
				case TypeCode.UInt32:
					iMapiType = PT_LONG;
					break;
				case TypeCode.Int64:
				case TypeCode.UInt64:
					iMapiType = PT_I8;
					break;
				case TypeCode.Single:
					iMapiType = PT_R4;
					break;
				case TypeCode.Double:
					iMapiType = PT_DOUBLE;
					break;
				case TypeCode.Decimal:
					iMapiType = PT_CURRENCY;
					break;
				case TypeCode.DateTime:
					iMapiType = PT_SYSTIME;
					break;
				case TypeCode.String:
					iMapiType = PT_UNICODE;
					break;
				default:
					iMapiType = PT_ERROR;
					break;
			}
			return iMapiType;
		}

		/// <summary>
		/// Returns a placeholder for a type, null unless a case below sets one. Every numeric type
		/// code yields a boxed int 0, so callers must convert rather than unbox it as the requested
		/// type, e.g. as long.
		/// </summary>
		public static object GetDefaultValue(System.Type type)
		{
			object mObject = null;
			switch(System.Type.GetTypeCode(type))
			{
				case TypeCode.Object:
				{
					// byte[] gets a one-byte array holding 0, not an empty array; other object
					// types and other arrays stay null.
					if(type.IsArray && System.Type.GetTypeCode(type.GetElementType()) == TypeCode.Byte)
					{
						mObject = new byte[]{0x00};
					}
					break;
				}
				// The position of the default label has no effect in C#; Empty, DBNull and
				// unmatched codes return null.
				default:
					break;

				case TypeCode.Boolean:
				{
					mObject = false;
					break;
				}
				case TypeCode.Char:
				case TypeCode.SByte:
				case TypeCode.Byte:
				case TypeCode.Int16:
				case TypeCode.UInt16:
				case TypeCode.Int32:
				case TypeCode.UInt32:
				case TypeCode.Int64:
				case TypeCode.UInt64:
				case TypeCode.Single:
				case TypeCode.Double:
				case TypeCode.Decimal:
				{
					mObject = 0; 
					break;
				}
				case TypeCode.DateTime:
				{
					// The default is the current local time, so two calls give different values.
					mObject = DateTime.Now;
					break;
				}
				case TypeCode.String:
				{
					mObject = "";
					break;
				}
			}
			return mObject;
		}


		/// <summary>
		/// Writes each byte as two uppercase hex digits, e.g. {0x0A, 0xFF} gives "0AFF"; a null
		/// pointer or a zero count gives null, not an empty string.
		/// </summary>
		public static unsafe string ConvertHex(_SBinary* bin)
		{
			if(null != bin)
			{
				uint cb = (uint)bin->cb;
				if(cb != 0)
				{
					byte* db = bin->lpb;
					StringBuilder sb = new StringBuilder((int)cb * 2);

					// The do-while decrements before testing, so the body runs exactly cb times:
					// with cb 2 it appends twice and stops when cb reaches 0.
					do
					{
						sb.AppendFormat("{0:X2}", *db);
						db++;
					}
					while(--cb > 0);
					return sb.ToString();
				}
			}
			return null;
		}


		/// <summary>
		/// Copies cb bytes into a new array; a zero count or a null pointer returns null.
		/// </summary>
		static public unsafe byte[] ConvertToManaged(uint cb, byte* lpb)
		{
			if (cb > 0 && lpb != null)
			{
				byte[] mValue = new byte[cb];
				Marshal.Copy(new IntPtr(lpb), mValue, 0, (int)cb);
				return mValue;
			}
			return null;
		}

		/// <summary>
		/// Unlike the (cb, lpb) overload, a non-null _SBinary with cb 0 yields an empty array; only
		/// a null pointer gives null.
		/// </summary>
		static public unsafe byte[] ConvertToManaged(_SBinary* pBin)
		{
			if(null == pBin) return null;
			byte[] value = new byte[pBin->cb];
			if(pBin->cb > 0)
				Marshal.Copy(new IntPtr(pBin->lpb), value, 0, pBin->cb);
			return value;
		}
		

		/// <summary>
		/// Reads the native GUID layout straight into System.Guid; a null pointer gives Guid.Empty.
		/// </summary>
		static public unsafe Guid ConvertToManaged(_GUID* pGuid)
		{
			if(pGuid == null) return Guid.Empty;
			return (Guid) Marshal.PtrToStructure(new IntPtr(pGuid), typeof(Guid));
		}

		/// <summary>
		/// Fills an existing _SBinary from mValue; a null mValue throws at Length. An empty array
		/// clears lpb and cb and returns 0 without allocating.
		/// </summary>
		static public unsafe int UpdateMAPIWithBin(byte[] mValue, _SBinary* pBinary, void* pParentMemory)
		{
		    int				hr		= 0;
		    
		    uint			cbValue	= (uint)mValue.Length;

		    if(0 == cbValue)
		    {
		        pBinary->lpb = null;
				pBinary->cb = 0;
				return hr;
		    }

			pBinary->cb = (Int32)cbValue;
			// The buffer is allocated with pParentMemory passed along, and cb is set before this
			// call.
			hr = MapiGlobals.MAPIAllocateMoreGlobalHack(MapiGlobals.MapiModule, cbValue, (void**)&pBinary->lpb, pParentMemory);
			// A non-negative HRESULT means success; on failure nothing is copied and hr is
			// returned unchanged.
			if(0 <= hr)
			{
				Marshal.Copy(mValue, 0, new IntPtr(pBinary->lpb), (Int32)cbValue);
			}

		    return hr;
		}
	}

	/// <summary>
	/// Sequential layout mirrors the native binary blob, a 32-bit count followed by a byte pointer,
	/// so MAPI memory can be read and written through _SBinary pointers.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal unsafe struct _SBinary
	{
		public int cb;
		public byte* lpb;
	}

	/// <summary>
	/// The fields are 4 + 2 + 2 + 8 = 16 bytes in the same order as System.Guid, which
	/// ConvertToManaged(_GUID*) relies on.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal unsafe struct _GUID
	{
		public uint Data1;
		public ushort Data2;
		public ushort Data3;
		public fixed byte Data4[8];
	}
}
