/*
 * A byte buffer that grows as values are appended and is read back through a cursor. Appends write
 * after the last written byte (one overload takes a destination index), growing the array to
 * exactly the needed length unless the size is locked. Numbers go through BitConverter in the
 * machine's byte order. Reads need BeginRead, are bounds-checked against the written size by
 * CanRead, advance currentIndex and return a default value when data runs out. lastError records
 * append and read failures and stays set, blocking further reads, until EndRead or Clear resets
 * it.
 */
using System;
using System.IO;
using System.Text;

using pellaNo.Serialization;
using pellaNo.Utilities;
using UnityEngine;

namespace pellaNo
{
    // Provides a general purpose, fixed or dynamically resizing buffer with support for
    // encoding and decoding common data types.
    public class gtBuffer
    {
        /// <summary>
        /// Sticky: once it holds a failure, CanRead refuses every read until EndRead or Clear sets
        /// it back to kSuccess.
        /// </summary>
        public BlErrorCode lastError;

        /// <summary>
        /// kRead is entered by BeginRead, and kClosed is set by the constructors, Clear and
        /// EndRead; appends do not depend on this state, only reads check it.
        /// </summary>
        private enum EBufferState
        {
            kRead,
            kWirte,
            kClosed
        }

        // Every AS3::SizeOf except bool, using typed .Net array
        private const int sizeOfBool = 1;
        private const int sizeOfInt = 4;
        private const int sizeOfInt16 = 2;
        private const int sizeOfInt32 = 4;
        private const int sizeOfInt64 = 8;
        private const int sizeOfUInt = 4;
        private const int sizeOfUInt16 = 2;
        private const int sizeOfUInt32 = 4;
        private const int sizeOfUInt64 = 8;
        private const int sizeOfFloat = 4;
        private const int sizeOfByte = 1;

        private const int sizeOfDouble = 8;

        // Custom type sizeofs
        private const int sizeOfDoubleFloat = 8;
        private const int sizeOfQuadFloat   = 16;
        private const int sizeOfTriFloat    = 12;
        private const int sizeOfHexaFloat   = 24;

        private byte[ ] bufferData;
        /// <summary>
        /// Number of bytes written, which is the limit for reads; bufferCapacity is the array
        /// length and may be larger.
        /// </summary>
        private int bufferSize;
        private int bufferCapacity;
        /// <summary>
        /// Read cursor, moved only by reads and Increment; appends never use it.
        /// </summary>
        private int currentIndex;
        private EBufferState bufferState;

        private string fileName;
        private bool isLockedSize = false;
        /// <summary>
        /// Only a flag toggled by Lock, Unlock and EndRead; nothing in this class waits on it.
        /// </summary>
        private bool isBusy = false;

        private gtStringTable stringTable = null;

        /// <summary>
        /// Starts with no array; the first append allocates one through EnsureCapacity.
        /// </summary>
        public gtBuffer( )
        {
            bufferData			= null;
            bufferCapacity		= 0;
            bufferSize			= 0;
            currentIndex		= 0;
            bufferState			= EBufferState.kClosed;
        }

        // Wraps an existing array; its whole length counts as data.
        public gtBuffer( byte[ ] data )
        {
            bufferData			= data;
            bufferCapacity		= data.Length;
            bufferSize			= data.Length;
            currentIndex		= 0;
            bufferState			= EBufferState.kClosed;
        }

        // Creates a buffer of the given capacity, doubled on 2x devices, optionally locked to that size.
        public gtBuffer( int capacity, bool lockedSize = false )
        {
            if( gtHelpers.GetIs2xDevice( ) )
            {
                capacity		*= 2;
            }

            if( capacity < 1 )
            {
                capacity		= 1;
            }

            bufferData			= new byte[capacity];
            bufferCapacity		= capacity;
            bufferSize			= 0;
            currentIndex		= 0;
            bufferState			= EBufferState.kClosed;
            isLockedSize		= lockedSize;
        }

        public bool IsBusy
        {
            get { return isBusy; }
            set { isBusy = value; }
        }

        public gtStringTable StringTable
        {
            get { return stringTable; }
            set { stringTable = value; }
        }

        // Exposes the point-to buffer data.
        public byte[ ] Data
        {
            get
            {
                return bufferData;
            }
        }

        // Exposes the size of the buffer.
        public int Size
        {
            get
            {
                return bufferSize;
            }
        }

        //exposes the current index of the current write or read
        public int Index
        {
            get
            {
                return currentIndex;
            }
        }

        // Exposes the file name if memory is loaded from a AS3 memory stream
        public string FileName
        {
            get
            {
                return this.fileName;
            }
            set
            {
                this.fileName = value;
            }
        }

        // Memory copy helper wrapping Buffer.BlockCopy.
        public static void MemoryCopy( Array src, int srcOffset,
                                       Array dst, int dstOffset, int size )
        {
            Buffer.BlockCopy( src, srcOffset, dst, dstOffset, size );
        }

        /// <summary>
        /// Appends size bytes of src, starting at src's read cursor, to dst; a size below 1 copies
        /// all of src from offset 0. src's cursor is not moved. Example: src holds 10 bytes with
        /// its cursor at 4 and size is 8, so bytes up to 12 are needed and kEndOfFile is logged and
        /// returned.
        /// </summary>
        public static BlErrorCode CopyBuffer( gtBuffer src, gtBuffer dst, int size )
        {
            int startIndex	= src.currentIndex;

            if( size < 1 )
            {
                size		= src.bufferSize;
                startIndex	= 0;
            }

            if( startIndex + size > src.bufferSize )
            {
                return gtLogger.LogError( "pellaNo", BlErrorCode.kEndOfFile );
            }

            dst.AppendData( src.bufferData, startIndex, size );
            return BlErrorCode.kSuccess;
        }

        // Provided so as to encode directly into an existing buffer
        public static int ReadInt( byte[ ] data, int index )
        {
            return BitConverter.ToInt32( data, index );
        }
         
        /// <summary>
        /// A bool stored as a 4-byte int, where any nonzero value is true.
        /// </summary>
        public static bool ReadBlBool( byte[ ] data, int index )
        {
            bool result = false;
            int value = BitConverter.ToInt32( data, index );
            
            if( value != 0 )
            {
                result = true;
            }
            
            return result;
        }

        public static float ReadFloat( byte[ ] data, int index )
        {
            return BitConverter.ToSingle( data, index );
        }
        
        public static Color ReadBlColour( byte[] data, int index )
        {
            uint colour = BitConverter.ToUInt32( data, index );
            return gtHelpers.blColourToUnityColour( colour );
        }

        /// <summary>
        /// Returns null for a size of 0 or less instead of calling the deserializer.
        /// </summary>
        public static object ReadAsObject( byte[ ] data, int startIndex, int size )
        {
            if( size <= 0 )
            {
                return null;
            }

            return Serialization.gtBinarySerializeReader.DeserializeObject( data, startIndex, size );
        }

        // Primary Operations

        // Used when the fixed size constructor is called.
        public void Init( int size )
        {
            if( bufferData != null )
            {
                // If we're expanding the buffer, we must take into account
                // whether the buffer is locked or not.
                return;
            }

            bufferData		= new byte[size];
            bufferCapacity	= size;
        }

        // Ensures the buffer is at least of the specified size.
        public BlErrorCode EnsureCapacity( int newSize )
        { 
            if( bufferCapacity >= newSize )
            {
                return BlErrorCode.kSuccess;
            }

            if( isLockedSize )
            {
                return gtLogger.LogError( "pellaNo", BlErrorCode.kOutOfSpace );
            }

            int capacity			= ( newSize );
            byte[ ] buffer			= new byte[ capacity ];

            if( bufferData != null )
            {
                MemoryCopy( bufferData, 0, buffer, 0, bufferCapacity );
            }

            bufferData		= buffer;
            bufferCapacity	= capacity;

            return BlErrorCode.kSuccess;
        }

        // Removes size from the head and shifts the rest of the data to the start
        public void ClearData( int size )
        {
            int newSize = bufferSize - size;

            if( newSize < 1 )
            {
                Clear( );
            }
            else
            {
                byte[ ] data = new byte[ newSize ];

                MemoryCopy( bufferData, size > 0 ? size : 0, data, 0, data.Length );
                Clear( );
                AppendData( data );
            }
        }

        // Clears all buffer data.
        public void Clear( )
        {
            bufferSize			= 0;
            currentIndex		= 0;
            bufferState			= EBufferState.kClosed;
            stringTable			= null;

            lastError			= BlErrorCode.kSuccess;
        }

        public void Unlock( )
        {
            isBusy = false;
        }

        public void Lock( )
        {
            isBusy = true;
        }

        // Appends data contained in the passed in buffer.
        public void AppendBuffer( gtBuffer source )
        {
            AppendData( source.Data, 0, source.Size );
        }

        // Appends data contained in the passed in array.
        public void AppendData( byte[ ] data )
        {
            if( data == null )
            {
                return;
            }

            AppendData( data, 0, data.Length );
        }

        // Appends the given number of bytes from the passed in array.
        public void AppendData( byte[ ] data, int size )
        {
            AppendData( data, 0, size );
        }

        // Appends the given number of bytes from the passed in array.
        public void AppendData( byte[ ] data, int startIndex, int size )
        {
            if( data == null || size <= 0 )
            {
                return;
            }

            BlErrorCode error		= this.EnsureCapacity( bufferSize + size );
            
            if( error != BlErrorCode.kSuccess )
            {
                lastError			= error;
                return;
            }

            MemoryCopy( data, startIndex, bufferData, bufferSize, size );
            bufferSize				+= size;
        }

        // Appends the given number of bytes from the passed in array into a specific destination index.
        public void AppendData( byte[ ] data, int startIndex, int destIndex, int size )
        {
            if( data == null || size <= 0 )
            {
                return;
            }

            BlErrorCode error		= this.EnsureCapacity( bufferSize + size );
            
            if( error != BlErrorCode.kSuccess )
            {
                lastError			= error;
                return;
            }

            MemoryCopy( data, startIndex, bufferData, destIndex, size );
            bufferSize				+= size;
        }

        public void AppendValue( int value )
        {
            byte[ ] data			= BitConverter.GetBytes( value );
            AppendData( data );
        }

        public void AppendValue( uint value )
        {
            byte[ ] data			= BitConverter.GetBytes( value );
            AppendData( data );
        }

        public void AppendValue( double value )
        {
            byte[ ] data			= BitConverter.GetBytes( value );
            AppendData( data );
        }

        public void AppendValue( float value )
        {
            byte[ ] data			= BitConverter.GetBytes( value );
            AppendData( data );
        }

        /// <summary>
        /// With useBlBool the flag takes 4 bytes (int 1 or 0), matching ReadBlBool; otherwise it
        /// takes 1 byte, matching ReadBool.
        /// </summary>
        public void AppendValue( bool value, bool useBlBool = true )
        {
            byte[ ] data			= null;

            if( useBlBool )
            {
                data				= BitConverter.GetBytes( ( value ? 1 : 0 ) );
            }
            else
            {
                data				= BitConverter.GetBytes( value );
            }

            AppendData( data );
        }

        // This does not use a string separator like .Net, the string is directly encoded and optionally
        // resized with nulls at the end to match the requiredSize
        public void AppendValue( String value, int requiredSize = -1 )
        {
            if( value == null )
            {
                if( requiredSize != -1 )
                {
                    AppendValue( new String( new char[requiredSize] ) );
                }

                return;
            }

            if( requiredSize != -1 && value.Length < requiredSize )
            {
                int numChars = value.Length;

                // Append null terminators until we get to our required size
                for( int index = numChars; index < requiredSize; index++ )
                {
                    value += '\0';
                }
            }

            Encoding ascii			= Encoding.ASCII;
            Encoding unicode		= Encoding.Unicode;
            byte[ ] unicodeBytes	= unicode.GetBytes( value );
            // Converting to ASCII replaces any character outside ASCII with '?', so such text does
            // not read back as written.
            byte[ ] asciiBytes		= Encoding.Convert( unicode, ascii, unicodeBytes );

            AppendData( asciiBytes );
        }

        /// <summary>
        /// useBlColour packs the colour into one 4-byte value, which ReadBlColour reads back;
        /// otherwise r, g, b and a are written as four floats, 16 bytes, for ReadColour. Capacity
        /// is reserved first so that the separate appends do not each reallocate.
        /// </summary>
        public void AppendValue( Color value, bool useBlColour = true )
        {
            if( useBlColour )
            {
                EnsureCapacity( bufferSize + sizeOfInt32 );
                byte[] colour = BitConverter.GetBytes( gtHelpers.UnityColourToBlColour( value ) );
                AppendData( colour );
            }
            else
            {
                EnsureCapacity( bufferSize + sizeOfQuadFloat );
                AppendData( BitConverter.GetBytes( value.r ) );
                AppendData( BitConverter.GetBytes( value.g ) );
                AppendData( BitConverter.GetBytes( value.b ) );
                AppendData( BitConverter.GetBytes( value.a ) );
            }
        }

        /// <summary>
        /// Writes x then y as 4-byte floats, the layout ReadVector2 expects.
        /// </summary>
        public void AppendValue( Vector2 value )
        {
            EnsureCapacity( bufferSize + sizeOfDoubleFloat );
            AppendData( BitConverter.GetBytes( value.x ) );
            AppendData( BitConverter.GetBytes( value.y ) );
        }

        // This does not use a string separator like .Net, the string is directly encoded and optionally
        // resized with nulls at the end to match the requiredSize
        public void AppendValue( char[ ] value )
        {
            Encoding ascii			= Encoding.ASCII;
            Encoding unicode		= Encoding.Unicode;
            byte[ ] unicodeBytes	= unicode.GetBytes( value );
            byte[ ] asciiBytes		= Encoding.Convert( unicode, ascii, unicodeBytes );

            AppendData( asciiBytes );
        }

        // Appends a single character translated to an unsigned byte.
        public void AppendValue( char value )
        {
            byte[ ] data			= BitConverter.GetBytes( value );
            AppendData( data );
        }
        
        /// <summary>
        /// Lets the object write itself into this buffer; a failure is logged and rethrown.
        /// </summary>
        public void AppendValue( IGtSerializable value )
        {
            try
            {
                value.SerializeOut( this );
            }
            catch( Exception exception )
            {
                gtLogger.LogError( "pellaNo", "Failed to append IGtSerializable object" );
                throw exception;
            }
        }

        // Note that this will not append any type info to the file so you MUST have the same data or read 
        // will produce garbage or mismanaged data
        public int AppendObject( object obj )
        {
            byte[ ] data = null;
            
            try
            {
                data		= Serialization.gtBinarySerializeWriter.SerializeObject( obj );
            }
            catch( Exception exception )
            {
                gtLogger.LogError( "pellaNo", "Failed to append object using .Net" );
                throw new pellaNo.Objects.gtException( "Failed to serialize object " + obj.ToString( ), exception );
            }
            
            int size = data.Length;
            AppendData( BitConverter.GetBytes( size ) );
            AppendData( data, size );

            return size;
        }

        // Reading

        public void BeginRead( int startIndex )
        {
            if( bufferState == EBufferState.kRead )
            {
				// Do not re-read buffer...
                return;
            }

            currentIndex			= startIndex;
            bufferState				= EBufferState.kRead;
        }

        public void BeginRead( )
        {
            BeginRead( 0 );
        }

        /// <summary>
        /// Returns the error recorded during the read, then resets the error, the cursor and the
        /// state, and clears the busy flag.
        /// </summary>
        public BlErrorCode EndRead( )
        {
            BlErrorCode resultCode	= lastError;
            lastError				= BlErrorCode.kSuccess;
            currentIndex			= 0;
            bufferState				= EBufferState.kClosed;

            Unlock( );

            return resultCode;
        }

        /// <summary>
        /// Skips amount bytes only when that many are readable; otherwise the cursor stays where it
        /// is.
        /// </summary>
        public void Increment( int amount )
        {
            if( CanRead( amount ) )
            {
                MoveReadCursor( amount );
            }
        }

        /// <summary>
        /// Reads a 4-byte length followed by that many UTF-8 bytes.
        /// </summary>
        public virtual String ReadUnityString( )
        {
            int size	= ReadInt32( );
            byte[ ] data = ReadBytes( size );
            return Encoding.UTF8.GetString( data );
        }
        
        // Reads an ASCII string of the specified length that is then converted to unicode.
        // The length does NOT support encoded lengths.
        public virtual String ReadString( int size )
        {
            if( CanRead( size ) == false )
            {
                return null;
            }

            byte[ ] asciiBytes		= new byte[size];
            MemoryCopy( bufferData, currentIndex, asciiBytes, 0, size );

            // Convert to unicode
            int unicodeSize			= size * 2;
            byte[ ] unicodeBytes	= new byte[unicodeSize];
            char[ ] stringResult	= new char[size];
            unicodeBytes			= Encoding.Convert( Encoding.ASCII, Encoding.Unicode, asciiBytes );
            MemoryCopy( unicodeBytes, 0, stringResult, 0, unicodeSize );
            
            MoveReadCursor( size );
            
            return new String( stringResult );
        }

        // Reads an ASCII string of the specified length that is then converted to unicode.
        // The length does NOT support encoded lengths.
        public virtual char[ ] ReadCharArray( int size )
        {
            if( CanRead( size ) == false )
            {
                return null;
            }
            
            byte[ ] asciiBytes		= new byte[size];
            MemoryCopy( bufferData, currentIndex, asciiBytes, 0, size );
            
            // Convert to unicode
            int unicodeSize			= size * 2;
            byte[ ] unicodeBytes	= new byte[unicodeSize];
            char[ ] stringResult	= new char[size];
            unicodeBytes			= Encoding.Convert( Encoding.ASCII, Encoding.Unicode, asciiBytes );
            MemoryCopy( unicodeBytes, 0, stringResult, 0, unicodeSize );
            
            MoveReadCursor( size );
            
            return stringResult;
        }

        /// <summary>
        /// Reads a 4-byte hash and maps it to text through the string table; without a table it
        /// returns null and reads nothing.
        /// </summary>
        public string GetStringFromTable( )
        {
            if( stringTable == null )
            {
                return null;
            }

            int hash = ReadInt32( );
            return stringTable.RemapString( hash );
        }

        /// <summary>
        /// The integer, float, double and bool readers below return 0 or false and leave the cursor
        /// unchanged when CanRead fails.
        /// </summary>
        public virtual Int16 ReadInt16( )
        {
            if( CanRead( sizeOfInt16 ) == false )
            {
                return 0;
            }
            
            Int16 result			= BitConverter.ToInt16( bufferData, currentIndex );
            
            MoveReadCursor( sizeOfInt16 );
            
            return result;
        }
        
        public virtual Int32 ReadInt32( )
        {
            if( CanRead( sizeOfInt32 ) == false )
            {
                return 0;
            }
            
            Int32 result			= BitConverter.ToInt32( bufferData, currentIndex );
            
            MoveReadCursor( sizeOfInt32 );
            
            return result;
        }
        
        public virtual Int64 ReadInt64( )
        {
            if( CanRead( sizeOfInt64 ) == false )
            {
                return 0;
            }
            
            Int64 result			= BitConverter.ToInt64( bufferData, currentIndex );
            
            MoveReadCursor( sizeOfInt64 );
            
            return result;
        }
        
        public virtual UInt16 ReadUInt16( )
        {
            if( CanRead( sizeOfUInt16 ) == false )
            {
                return 0;
            }
            
            UInt16 result			    = BitConverter.ToUInt16( bufferData, currentIndex );
            
            MoveReadCursor( sizeOfUInt16 );
            
            return result;
        }
        
        public virtual UInt32 ReadUInt32( )
        {
            if( CanRead( sizeOfUInt32 ) == false )
            {
                return 0;
            }
            
            UInt32 result			    = BitConverter.ToUInt32( bufferData, currentIndex );
            
            MoveReadCursor( sizeOfUInt32 );
            
            return result;
        }

        public virtual UInt64 ReadUInt64( )
        {
            if( CanRead( sizeOfUInt64 ) == false )
            {
                return 0;
            }
            
            UInt64 result			    = BitConverter.ToUInt64( bufferData, currentIndex );
            
            MoveReadCursor( sizeOfUInt64 );
            
            return result;
        }

        public virtual float ReadFloat( )
        {
            if( CanRead( sizeOfFloat ) == false )
            {
                return 0;
            }
            
            float result			= BitConverter.ToSingle( bufferData, currentIndex );
            
            MoveReadCursor( sizeOfFloat );
            
            return result;
        }
        
        public virtual double ReadDouble( )
        {
            if( CanRead( sizeOfDouble ) == false )
            {
                return 0;
            }
            
            double result           = BitConverter.ToDouble( bufferData, currentIndex );
            
            MoveReadCursor( sizeOfDouble );
            
            return result;
        }

        /// <summary>
        /// Reads 4 bytes, the counterpart of AppendValue(bool) with useBlBool.
        /// </summary>
        public virtual bool ReadBlBool( )
        {
            if( CanRead( sizeOfInt32 ) == false )
            {
                return false;
            }

            bool result				= false;
            int value				= BitConverter.ToInt32( bufferData, currentIndex );
            MoveReadCursor( sizeOfInt32 );

            if( value != 0 )
            {
                result				= true;
            }

            return result;
        }
        
        public virtual bool ReadBool( )
        {
            if( CanRead( sizeOfBool ) == false )
            {
                return false;
            }
            
            bool result				= BitConverter.ToBoolean( bufferData, currentIndex );
            
            MoveReadCursor( sizeOfBool );
            
            return result;
        }

        public virtual byte[ ] ReadBytes( int size )
        {
            if( CanRead( size ) == false )
            {
                return null;
            }

            byte[ ] data			= new byte[size];
            MemoryCopy( bufferData, currentIndex, data, 0, size );
            MoveReadCursor( size );

            return data;
        }

        public virtual byte ReadByte( )
        {
            if( CanRead( sizeOfByte ) == false )
            {
                return 0;
            }

            byte result				= bufferData[currentIndex];
            MoveReadCursor( sizeOfByte );

            return result;
        }

        /// <summary>
        /// The stream wraps the buffer's own array over the given range without copying it.
        /// </summary>
        public MemoryStream ReadToMemoryStream( int size )
        {
            if( CanRead( size ) == false )
            {
                return null;
            }

            MemoryStream memStream	= new MemoryStream( bufferData, currentIndex, size );
            MoveReadCursor( size );
            
            return memStream;
        }

        /// <summary>
        /// Creates a new T and lets it read itself starting at the current cursor.
        /// </summary>
        public void ReadSerializedObject<T>( out T value ) where T : IGtSerializable, new() 
        {
            value					= new T( );
            
            try
            {
                value.SerializeIn( this );
            }
            catch( Exception exception )
            {
                throw exception;
            }
        }

        /// <summary>
        /// The cast fails if the stored object is not a T.
        /// </summary>
        public virtual T ReadObject<T>( )
        {
            object obj				= ReadToObject( );
            
            return ( T )obj;
        }

        public virtual object ReadToObject( )
        {
            int size				= ReadInt32( );
            return ReadToObject( size );
        }

        /// <summary>
        /// The cursor advances only after deserializing succeeds, so a thrown exception leaves it
        /// at the start of the object.
        /// </summary>
        public virtual object ReadToObject( int size )
        {
            if( size <= 0 || CanRead( size ) == false )
            {
                return null;
            }
            
            try
            {
                object obj				= Serialization.gtBinarySerializeReader.DeserializeObject( bufferData, currentIndex, size );
                MoveReadCursor( size );
                return obj;
            }
            catch( Exception exception )
            {
                throw exception;
            }
        }

        // Note that this does not return a null reference if it fails. We don't want to incur the
        // hit of generating new Vector objects every call.
        public Vector2 ReadVector2( )
        {
            Vector2 result = new Vector2();

            if( CanRead( sizeOfDoubleFloat ) == false )
            {
                result.Set( 0, 0 );
                return result;
            }

            result.x					= BitConverter.ToSingle( bufferData, currentIndex );
            MoveReadCursor( sizeOfFloat );
            result.y					= BitConverter.ToSingle( bufferData, currentIndex );
            MoveReadCursor( sizeOfFloat );

            return result;
        }

        // Note that this does not return a null reference if it fails. We don't want to incur the
        // hit of generating new Vector objects every call.
        public virtual Vector3 ReadVector3( )
        {
            if( CanRead( sizeOfTriFloat ) == false )
            {
                return Vector3.zero;
            }

            Vector3 result;
            result.x				= BitConverter.ToSingle( bufferData, currentIndex );
            MoveReadCursor( sizeOfFloat );
            result.y				= BitConverter.ToSingle( bufferData, currentIndex );
            MoveReadCursor( sizeOfFloat );
            result.z				= BitConverter.ToSingle( bufferData, currentIndex );
            MoveReadCursor( sizeOfFloat );

            return result;
        }

        /// <summary>
        /// Reads four floats, 16 bytes; when fewer remain it returns white rather than a partial
        /// colour.
        /// </summary>
        public virtual Color ReadColour( )
        {
            if( CanRead( sizeOfQuadFloat ) == false )
            {
                return Color.white;
            }
            
            Color colour;
            colour.r				= BitConverter.ToSingle( bufferData, currentIndex );
            MoveReadCursor( sizeOfFloat );
            colour.g				= BitConverter.ToSingle( bufferData, currentIndex );
            MoveReadCursor( sizeOfFloat );
            colour.b				= BitConverter.ToSingle( bufferData, currentIndex );
            MoveReadCursor( sizeOfFloat );
            colour.a				= BitConverter.ToSingle( bufferData, currentIndex );
            MoveReadCursor( sizeOfFloat );
            
            return colour;
        }

        /// <summary>
        /// One packed 4-byte colour, the counterpart of AppendValue(Color) with useBlColour.
        /// </summary>
        public virtual Color ReadBlColour( )
        {
            if( CanRead( sizeOfInt32 ) == false )
            {
                return Color.white;
            }
            
            uint colour				= ReadUInt32( );
            return gtHelpers.blColourToUnityColour( colour );
        }

        /// <summary>
        /// Reads three Vector2 values, 24 bytes, into Cx, Cy and Cw; with fewer bytes the matrix is
        /// set to identity.
        /// </summary>
        public void ReadMatrix2x3( ref Matrix2x3 matrix )
        {
            if( CanRead( sizeOfHexaFloat ) == false )
            {
                matrix				= Matrix2x3.identity;
                return;
            }

            matrix.Cx				= ReadVector2( );
            matrix.Cy				= ReadVector2( );
            matrix.Cw				= ReadVector2( );
        }

        public Matrix2x3 ReadMatrix2x3( )
        {
            if( CanRead( sizeOfHexaFloat ) == false )
            {
                return Matrix2x3.identity;
            }
            
            return new Matrix2x3
            {
                Cx					= ReadVector2( ),
                Cy					= ReadVector2( ),
                Cw					= ReadVector2( )
            };
        }


        // Moves the read cursor as necessary.
        private void MoveReadCursor( int size )
        {
            currentIndex			+= size;
        }

        // We check again all reads in case they try bypassing the read by only accessing the buffer directly.
        private bool CanRead( int size )
        {
            if( lastError != BlErrorCode.kSuccess )
            {
                return false;
            }

            if( bufferState != EBufferState.kRead )
            {
                gtLogger.LogError( "pellaNo", "BeginRead() was never called." );
                lastError			= gtLogger.LogError( "pellaNo", BlErrorCode.kBadOperation );
                return false;
            }

            if( size < 0 )
            {
                lastError			= gtLogger.LogError( "pellaNo", BlErrorCode.kIndexOutOfBounds );
                return false;
            }

            if( currentIndex + size > bufferSize )
            {
                return false;
            }

            return true;
        }
    }
}
