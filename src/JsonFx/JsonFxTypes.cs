/*
 * Contracts for JsonFx's pluggable readers and writers, which are looked up by content-type
 * header, Accept header or file extension. Also holds the hook for types that read and write their
 * own JSON, and the token kinds the reader produces.
 */
using System;
using System.IO;
using System.Text;

namespace JsonFx
{
	public interface IDataReader
	{
		string ContentType{ get; }
		
		object Deserialize(TextReader input, Type data);
	}
	
	public interface IDataReaderProvider
	{
		IDataReader Find(string contentTypeHeader);
	}
	
	public interface IDataWriter
	{
		Encoding ContentEncoding{ get; }
		
		string ContentType{ get; }
		
		string FileExtension{ get; }
		
		void Serialize(TextWriter output, object data);
	}
	
	public interface IDataWriterProvider
	{
		IDataWriter DefaultDataWriter{ get; }
		
		IDataWriter Find(string extension);
		
		IDataWriter Find(string acceptHeader, string contentTypeHeader);
	}
	
	public interface IJsonSerializable
	{
		void ReadJson(JsonReader reader);
		
		void WriteJson(JsonWriter writer);
	}
	
	/// <summary>
	/// End is 0, the default value of this enum.
	/// </summary>
	internal enum JsonToken
	{
		End = 0,
		Undefined,
		Null,
		False,
		True,
		NaN,
		PositiveInfinity,
		NegativeInfinity,
		Number,
		String,
		ArrayStart,
		ArrayEnd,
		ObjectStart,
		ObjectEnd,
		NameDelim,
		ValueDelim,
		UnquotedName
	}
	
	/// <summary>
	/// Lets a caller supply custom output for values of type T, given the writer and the value.
	/// </summary>
	public delegate void WriteDelegate<T>(JsonWriter writer, T value);
}
