/*
 * Encodes an fsData tree into the compact tagged format that fsBinaryParser reads: a one-byte type
 * tag per value, then its payload. Objects and arrays write their element count before recursing
 * into each child. Each dictionary key is written as a length-prefixed string just before its
 * value.
 */
using System;
using System.IO;

namespace FullSerializer {
    public static class fsBinaryPrinter {
        
        static void BuildBinary( fsData data, BinaryWriter stream ) {
            fsDataType type = data.Type;
            switch ( type ) {
                case fsDataType.Null:
                    stream.Write( (byte)BinaryTypes.Null );
                    break;
                case fsDataType.Boolean:
                    stream.Write( (byte)BinaryTypes.Boolean );
                    // A boolean takes a full byte, 1 or 0.
                    byte boolByte = (byte)(data.AsBool ? 1 : 0);  
                    stream.Write( boolByte );
                    break;
                case fsDataType.Double:
                    stream.Write( (byte)BinaryTypes.Double );
                    stream.Write( data.AsDouble );
                    break;
                case fsDataType.Int64:
                    stream.Write( (byte)BinaryTypes.Int64 );
                    // Only four bytes are written for Int64 values, so the parser reads them back
                    // with ReadInt32.
                    stream.Write( (int)data.AsInt64 );
                    break;
                case fsDataType.String:
                    stream.Write( (byte)BinaryTypes.String );
                    stream.Write( data.AsString );
                    break;
                case fsDataType.Object:
                    stream.Write( (byte)BinaryTypes.Object );
                    // The count goes first so the parser knows how many key/value pairs to read.
                    stream.Write( data.AsDictionary.Count );
                    foreach (var pair in data.AsDictionary) {
                        stream.Write( pair.Key );
                        BuildBinary( pair.Value, stream );
                    }
                    break;
                case fsDataType.Array:
                    stream.Write( (byte)BinaryTypes.Array );
                    stream.Write( data.AsList.Count );
                    for ( int i = 0; i < data.AsList.Count; ++i ) {
                        BuildBinary( data.AsList[ i ], stream );
                    }
                    break;
            }
        }

        /// <summary>
        /// Writes into a writer the caller owns and leaves it open; nothing is flushed here.
        /// </summary>
        public static void ToBinary( fsData data, BinaryWriter outputStream )
        {
            BuildBinary( data, outputStream );
        }

        public static byte[] ToBinary( fsData data )
        {
            MemoryStream memoryStream = new MemoryStream(128000);
            using (BinaryWriter writer = new BinaryWriter(memoryStream))
            {
                BuildBinary(data, writer);
                // ToArray copies only the written bytes, not the whole buffer capacity, and it
                // runs before the using block disposes the writer.
                return memoryStream.ToArray();
            }
        }
    }
}
