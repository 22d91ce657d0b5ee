/*
 * Converts between .NET values and native MAPI structures. It maps CLR types to MAPI property type
 * codes and default values, copies native binary buffers and GUIDs into managed objects, and
 * copies byte arrays into native SBinary buffers. Named-property lookup runs CreateMAPIName
 * (through AllocMAPIName), passes the block to CassGetIDFromName, then frees it with
 * cassFreeBuffer in a finally. All native blocks come from cassAllocMore against GetWorkingMemory.
 */
using System;
using System.Runtime.InteropServices;

namespace GARDANIX
{
	internal partial class Interop
	{
		/// <summary>
		/// Scalars map to single-valued types and arrays to multi-valued ones. Any type not matched
		/// keeps PT_ERROR. For example, int[] gives PT_MV_LONG, byte[] gives PT_BINARY, byte[][]
		/// gives PT_MV_BINARY, and a Guid (an Object but not an array) gives PT_ERROR.
		/// </summary>
		public unsafe static uint GetMAPIType( Type mType )
		{
			uint mapiType = MAPI.PT_ERROR;

			switch( Type.GetTypeCode( mType ) )
			{
				case TypeCode.Empty:
				case TypeCode.DBNull:
					mapiType =	MAPI.PT_NULL;
					break;

				case TypeCode.Object:
				{
					if( mType.IsArray )
					{
						Type mEType =	mType.GetElementType();

						switch( Type.GetTypeCode( mEType ) )
						{
							case TypeCode.Empty:
							case TypeCode.DBNull:
								mapiType =	MAPI.PT_NULL;
								break;

							case TypeCode.Object:
							{
								// Only a jagged byte array such as byte[][] becomes multi-valued
								// binary; any other array of objects stays PT_ERROR.
								if( mEType.IsArray &&
									( Type.GetTypeCode( mEType.GetElementType() ) == TypeCode.Byte ) )
									mapiType =	MAPI.PT_MV_BINARY;
							}
							break;

							// A bool[] falls in with the short types, while a scalar bool maps to
							// PT_BOOLEAN.
							case TypeCode.Boolean:
							case TypeCode.Char:
							case TypeCode.SByte:
							case TypeCode.Int16:
							case TypeCode.UInt16:
								mapiType =	MAPI.PT_MV_SHORT;
								break;

							// A byte[] is one binary value, not a multi-valued short.
							case TypeCode.Byte:
								mapiType =	MAPI.PT_BINARY;
								break;

							case TypeCode.Int32:
							case TypeCode.UInt32:
								mapiType =	MAPI.PT_MV_LONG;
								break;

							case TypeCode.Int64:
							case TypeCode.UInt64:
								mapiType =	MAPI.PT_MV_I8;
								break;

							case TypeCode.Single:
								mapiType =	MAPI.PT_MV_R4;
								break;

							case TypeCode.Double:
								mapiType =	MAPI.PT_MV_R8;
								break;

							case TypeCode.Decimal:
								mapiType =	MAPI.PT_MV_CURRENCY;
								break;

							case TypeCode.DateTime:
								mapiType =	MAPI.PT_MV_SYSTIME;
								break;

							case TypeCode.String:
								mapiType =	MAPI.PT_MV_UNICODE;
								break;
						}
					}
				}
				break;

				case TypeCode.Boolean:
					mapiType =	MAPI.PT_BOOLEAN;
					break;

				// A scalar byte widens to PT_SHORT, unlike byte[], which is PT_BINARY.
				case TypeCode.Char:
				case TypeCode.SByte:
				case TypeCode.Byte:
				case TypeCode.Int16:
				case TypeCode.UInt16:
					mapiType =	MAPI.PT_SHORT;
					break;

				case TypeCode.Int32:
				case TypeCode.UInt32:
					mapiType =	MAPI.PT_LONG;
					break;

				case TypeCode.Int64:
				case TypeCode.UInt64:
					mapiType =	MAPI.PT_I8;
					break;

				case TypeCode.Single:
					mapiType =	MAPI.PT_R4;
					break;

				case TypeCode.Double:
					mapiType =	MAPI.PT_R8;
					break;

				case TypeCode.Decimal:
					mapiType =	MAPI.PT_CURRENCY;
					break;

				case TypeCode.DateTime:
					mapiType =	MAPI.PT_SYSTIME;
					break;

				case TypeCode.String:
					mapiType =	MAPI.PT_UNICODE;
					break;
			}

			return mapiType;
		}

		/// <summary>
		/// Every numeric type gets a boxed Int32 zero rather than a zero of its own type; for a
		/// double the result is an int, not 0.0. A byte[] gets a one-element array. DateTime gets
		/// the current local time. DBNull, other arrays and other objects get null.
		/// </summary>
		public static object GetDefaultValue( Type type )
		{
			object value = null;

			switch( Type.GetTypeCode( type ) )
			{
				case TypeCode.Object:
				{
					if( type.IsArray &&
						( Type.GetTypeCode( type.GetElementType() ) == TypeCode.Byte ) )
						value  = new byte[1];
				}
				break;

				case TypeCode.Boolean:
					value = false;
					break;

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
					value = 0;
					break;

				case TypeCode.DateTime:
					value = DateTime.Now;
					break;

				case TypeCode.String:
					value = String.Empty;
					break;
			}

			return value;
		}

		/// <summary>
		/// Writes two uppercase hex digits per byte, so the bytes 0x0A, 0xFF give "0AFF". A null
		/// pointer or a zero length returns null, not an empty string.
		/// </summary>
		public unsafe static string ConvertHex( _SBinary* bin )
		{
			if( bin != null )
			{
				uint count = (uint)( bin->cb );

				if( count != 0 )
				{
					byte* lpb = bin->lpb;

					// The capacity of count << 1 matches the output length exactly.
					System.Text.StringBuilder str = new System.Text.StringBuilder( (int)( count << 1 ) );

					if( count > 0 )
					{
						// The pre-decrement runs the body count times; for count 3 it loops while
						// count is 3, 2 and 1.
						do 
						{
							str.AppendFormat( "{0:X2}", *lpb );

							lpb++;
						}
						while( --count > 0 );
					}

					return str.ToString();
				}
			}

			return null;
		}

		/// <summary>
		/// Returns null when either the length is zero or the pointer is null.
		/// </summary>
		public unsafe static byte[] ConvertToManaged( uint cb, byte* lpb )
		{
			if( ( cb != 0 ) && ( lpb != null ) )
			{
				byte[] bytes = new byte[cb];

				IntPtr nativeBytes = new IntPtr( lpb );

				Marshal.Copy( nativeBytes, bytes, 0, (int)cb );

				return bytes;
			}
			else
				return null;
		}

		/// <summary>
		/// A null pointer gives null, but a zero-length binary gives an empty array, unlike the
		/// overload above.
		/// </summary>
		public unsafe static byte[] ConvertToManaged( _SBinary* pBin )
		{
			if( pBin == null )
				return null;

			byte[] bytes = new byte[pBin->cb];

			IntPtr nativeBytes = new IntPtr( pBin->lpb );

			if( pBin->cb > 0 )
				Marshal.Copy( nativeBytes, bytes, 0, (int)pBin->cb );

			return bytes;
		}

		/// <summary>
		/// Reads the native GUID by marshaling it into a managed Guid; a null pointer yields
		/// Guid.Empty.
		/// </summary>
		public unsafe static Guid ConvertToManaged( _GUID* pGuid )
		{
			if( pGuid == null )
				return Guid.Empty;

			IntPtr nativeGuid = new IntPtr( pGuid );
			return (Guid)Marshal.PtrToStructure( nativeGuid, typeof( Guid ) );
		}
		
		/// <summary>
		/// Builds the MAPINAMEID of a numeric named property in one block of working memory, which
		/// the caller frees with cassFreeBuffer. No flags are defined; callers pass 0.
		/// </summary>
		public static unsafe _MAPINAMEID* CreateMAPIName( Guid guid, uint namedID, uint ulFlags )
		{
			// Numeric names need no trailing storage. namedID is cast to int, so values above
			// int.MaxValue become negative.
			_MAPINAMEID* pNamedID	=	AllocMAPIName( guid, 0 );
			pNamedID->ulKind		=	MAPI.MNID_ID;
			pNamedID->lID			=	(int)namedID;
			return pNamedID;
		}

		/// <summary>
		/// Same as above, for a string-named property; the name is copied into the block.
		/// </summary>
		public static unsafe _MAPINAMEID* CreateMAPIName( Guid guid, string namedName, uint ulFlags )
		{
			// The extra bytes hold the name and its terminator in UTF-16, so "Subject" (7 chars)
			// needs 16 bytes.
			_MAPINAMEID* pNamedID	=	AllocMAPIName( guid, ( namedName.Length + 1 ) * sizeof( char ) );
			pNamedID->ulKind		=	MAPI.MNID_STRING;
			// The string starts right after the GUID, which itself follows the struct.
			pNamedID->lpwstrName	=	(char*)( pNamedID->lpguid + 1 );
			for( int i = 0; i < namedName.Length; i++ )
				pNamedID->lpwstrName[i]	=	namedName[i];
			pNamedID->lpwstrName[namedName.Length]	=	'\0';
			return pNamedID;
		}

		/// <summary>
		/// One zeroed block: the MAPINAMEID, its GUID, then extra bytes.
		/// </summary>
		private static unsafe _MAPINAMEID* AllocMAPIName( Guid guid, int extra )
		{
			void* pBlock			=	null;
			// The block holds the struct, then the GUID, then the extra bytes, so one
			// cassFreeBuffer releases all of them. No parent block is passed. Any negative HRESULT
			// is reported as OutOfMemoryException.
			int hr					=	OMAPI.cassAllocMore( OMAPI.GetWorkingMemory(), (uint)( sizeof( _MAPINAMEID ) + sizeof( Guid ) + extra ), &pBlock, null );
			if( hr < 0 )
				throw new OutOfMemoryException();

			_MAPINAMEID* pNamedID	=	(_MAPINAMEID*)pBlock;
			pNamedID->lpguid		=	(Guid*)( pNamedID + 1 );
			*pNamedID->lpguid		=	guid;
			return pNamedID;
		}

		/// <summary>
		/// The bool becomes 1 or 0 for the native call. The result is whatever CassGetIDFromName
		/// returns. The finally frees the name block even when the lookup throws.
		/// </summary>
		public static unsafe uint GetIDFromName( Guid guid, uint namedID, [MarshalAs( UnmanagedType.U1 )] bool bCreate, IUnknown* pUnk )
		{			
			_MAPINAMEID* pNamedID	=	null;
			uint		 lpPropTag	=	0;

			try
			{				
				pNamedID = CreateMAPIName( guid, namedID, 0 );
				lpPropTag =	OMAPI.CassGetIDFromName( pNamedID, bCreate?1:0, pUnk );
			}
			finally
			{
				if( pNamedID != null )
					OMAPI.cassFreeBuffer( OMAPI.GetWorkingMemory(), pNamedID );
			}
			
			return lpPropTag;			
		}
		
		/// <summary>
		/// Same as the numeric overload, but the name string is copied into the block.
		/// </summary>
		public static unsafe uint GetIDFromName( Guid guid, string namedName, [MarshalAs( UnmanagedType.U1 )] bool bCreate, IUnknown* pUnk )
		{			
			_MAPINAMEID* pNamedID	=	null;
			uint		 lpPropTag	=	0;

			try
			{				
				pNamedID = CreateMAPIName( guid, namedName, 0 );
				lpPropTag =	OMAPI.CassGetIDFromName( pNamedID, bCreate?1:0, pUnk );
			}
			finally
			{
				if( pNamedID != null )
					OMAPI.cassFreeBuffer( OMAPI.GetWorkingMemory(), pNamedID );
			}
			
			return lpPropTag;			
		}
		
		/// <summary>
		/// mValue must not be null because its Length is read first. An empty array sets cb to 0
		/// and lpb to null, allocates nothing and returns 0. Otherwise cb bytes are allocated with
		/// the caller's parent pointer and stored in lpb. The bytes are copied only when that
		/// HRESULT is non-negative, and the HRESULT is returned.
		/// </summary>
		public unsafe static int UpdateMAPIWithBin( byte[] mValue, _SBinary* pBinary, void* pParentMemory )
		{
			uint cb							=	(uint)( mValue.Length );

			int iResult						=	0;
			if( cb == 0 )
			{
				pBinary->cb					=	0;
				pBinary->lpb				=	null;
			}
			else
			{
				pBinary->cb					=	(int)cb;

				iResult						=	OMAPI.cassAllocMore( OMAPI.GetWorkingMemory(), cb, (void **)( &(pBinary->lpb) ), pParentMemory );

				if( iResult >= 0 )
				{
					// Copy data to allocated memory in the appropriate structure for MAPI
					IntPtr nativeBytes			=	new IntPtr( pBinary->lpb );
					Marshal.Copy( mValue, 0, nativeBytes, (int)cb );
				}
			}

			return iResult;
		}
	}
}
