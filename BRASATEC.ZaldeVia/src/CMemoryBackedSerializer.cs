/*
 * Serves as a base for items that turn themselves into a byte array and back, and adds
 * length-prefixed forms of that round trip for memory-mapped views and streams. Subclasses supply
 * the array forms of Serialize and Deserialize. The view and stream overloads store a 4-byte
 * length ahead of the bytes and read it back to size the buffer, so data must be read with the
 * overload that wrote it. Three lazily built tables map the supported primitives and string to
 * one-byte type codes and back, and give each primitive's byte width.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.MemoryMappedFiles;

namespace BRASATEC.ZaldeVia {
	public abstract class CMemoryBackedSerializer : IMemoryBackedSerializer {
		public const byte TypeSbyte = 0x00;
		public const byte TypeByte = 0x01;
		public const byte TypeInt16 = 0x02;
		public const byte TypeUInt16 = 0x03;
		public const byte TypeInt32 = 0x04;
		public const byte TypeUInt32 = 0x05;
		public const byte TypeInt64 = 0x06;
		public const byte TypeUInt64 = 0x07;
		public const byte TypeChar = 0x08;
		public const byte TypeFloat = 0x09;
		public const byte TypeDouble = 0x0A;
		public const byte TypeDecimal = 0x0B;
		public const byte TypeBoolean = 0x0C;
		public const byte TypeString = 0x0D;
		public const byte TypeArray = 0x0E;
		public const byte TypeUnknown = 0x0F;
		/// <summary>
		/// String has a code here but no entry in TypeSize. TypeArray and TypeUnknown map to no
		/// type in either direction.
		/// </summary>
		public static readonly Lazy<Dictionary<Type, byte>> TypeNumber = new Lazy<Dictionary<Type, byte>>(() => new Dictionary<Type, byte> { { typeof(sbyte), TypeSbyte }, { typeof(Byte), TypeByte }, { typeof(Int16), TypeInt16 }, { typeof(UInt16), TypeUInt16 }, { typeof(Int32), TypeInt32 }, { typeof(UInt32), TypeUInt32 }, { typeof(Int64), TypeInt64 }, { typeof(UInt64), TypeUInt64 }, { typeof(Char), TypeChar }, { typeof(Single), TypeFloat }, { typeof(Double), TypeDouble }, { typeof(Decimal), TypeDecimal }, { typeof(Boolean), TypeBoolean }, { typeof(string), TypeString } });
		public static readonly Lazy<Dictionary<byte, Type>> NumberType = new Lazy<Dictionary<byte, Type>>(() => new Dictionary<byte, Type> { { TypeSbyte, typeof(sbyte) }, { TypeByte, typeof(Byte) }, { TypeInt16, typeof(Int16) }, { TypeUInt16, typeof(UInt16) }, { TypeInt32, typeof(Int32) }, { TypeUInt32, typeof(UInt32) }, { TypeInt64, typeof(Int64) }, { TypeUInt64, typeof(UInt64) }, { TypeChar, typeof(Char) }, { TypeFloat, typeof(Single) }, { TypeDouble, typeof(Double) }, { TypeDecimal, typeof(Decimal) }, { TypeBoolean, typeof(Boolean) }, { TypeString, typeof(string) } });
		/// <summary>
		/// The widths match sizeof for each type: Char is 2, Decimal 16 and Boolean 1.
		/// </summary>
		public static readonly Lazy<Dictionary<Type, byte>> TypeSize = new Lazy<Dictionary<Type, byte>>(() => new Dictionary<Type, byte> { { typeof(sbyte), 1 }, { typeof(Byte), 1 }, { typeof(Int16), 2 }, { typeof(UInt16), 2 }, { typeof(Int32), 4 }, { typeof(UInt32), 4 }, { typeof(Int64), 8 }, { typeof(UInt64), 8 }, { typeof(Char), 2 }, { typeof(Single), 4 }, { typeof(Double), 8 }, { typeof(Decimal), 16 }, { typeof(Boolean), 1 } });

		public abstract byte[] Serialize();
		public abstract long Deserialize(byte[] buffer);

		/// <summary>
		/// Returns the offset just past the record. For example, 10 bytes written at offset 100
		/// take bytes 100 to 113, and 114 is returned.
		/// </summary>
		public long Serialize(MemoryMappedViewAccessor accessor, long offset) {
			byte[] data = Serialize();
			accessor.Write(offset, data.Length);
			accessor.WriteArray(offset + sizeof(int), data, 0, data.Length);
			return offset + sizeof(int) + data.Length;
		}

		public void Serialize(Stream stream) {
			byte[] data = Serialize();
			stream.Write(data.Length);
			stream.Write(data);
		}

		/// <summary>
		/// The returned offset can be passed straight back in to read the next record.
		/// </summary>
		public long Deserialize(MemoryMappedViewAccessor accessor, long offset) {
			var data = new byte[accessor.ReadInt32(offset)];
			accessor.ReadArray(offset+sizeof(int), data, 0, data.Length);
			Deserialize(data);
			return offset + sizeof(int) + data.Length;
		}

		public void Deserialize(Stream stream) {
			var data = new byte[stream.ReadInt32()];
			stream.Read(data);
			Deserialize(data);
		}

		/// <summary>
		/// Gives the compile-time type argument, which can differ from the runtime type the object
		/// overload returns; that overload gives null for a null argument.
		/// </summary>
		public Type DetermineType<T>(T obj) {
			return typeof (T);
		}

		public Type DetermineType(object obj) {
			return obj == null ? null : obj.GetType();
		}
	}
}
