/*
 * Decodes the tagged binary layout written by fsBinaryPrinter back into an fsData tree. Each value
 * starts with a one-byte type tag. Objects and arrays then give an element count, and RunParse
 * reads each child by recursing on the same reader. Parse wraps the byte array in a MemoryStream
 * and a BinaryReader for one pass and closes both afterwards.
 */
using System;
using System.IO;

namespace FullSerializer {
    public class fsBinaryParser {
        /// <summary>
        /// The reader and stream are built once per parse, and the whole recursion shares one read
        /// position.
        /// </summary>
        private fsBinaryParser(byte[] byteArray) {
            _input = byteArray;
            _stream = new MemoryStream(byteArray);
            _reader = new BinaryReader(_stream);
        }

        private byte[] _input;

        private MemoryStream _stream;

        private BinaryReader _reader;

        private fsResult RunParse(out fsData data) {
            // Reading past the end of the array throws EndOfStreamException rather than returning
            // a failed result.
            byte typeCode = _reader.ReadByte();
            var currentType = (BinaryTypes)typeCode;
            switch ( currentType ) {
                case BinaryTypes.Null:
                    data = fsData.Null;
                    break;
                case BinaryTypes.Boolean:
                    byte boolByte = _reader.ReadByte();
                    // Any non-zero byte decodes as true.
                    data = new fsData( boolByte != 0 ? true : false );
                    break;
                case BinaryTypes.Double:
                    data = new fsData( _reader.ReadDouble() );
                    break;
                case BinaryTypes.Int64:
                    // Integers are stored as four bytes, matching the printer's write, and are
                    // widened back to long here.
                    data = new fsData( (long)_reader.ReadInt32() );
                    break;
                case BinaryTypes.String:
                    // ReadString expects the length-prefixed UTF-8 form that
                    // BinaryWriter.Write(string) produces.
                    data = new fsData( _reader.ReadString() );
                    break;
                case BinaryTypes.Object:
                    data = fsData.CreateDictionary();
                    // The dictionary exists before the count is read, so a count of zero yields an
                    // empty object.
                    int dataCount = _reader.ReadInt32();
                    for ( int i = 0; i < dataCount; i++ ) {
                        string dataKey = _reader.ReadString();
                        fsData parsedData;
                        // A failure deeper in the tree stops the loop and is passed straight up,
                        // leaving the partly filled dictionary in data.
                        fsResult parseResult = this.RunParse( out parsedData );
                        if ( parseResult.Failed ) {
                            return parseResult;
                        }
                        // Add throws on a repeated key.
                        data.AsDictionary.Add( dataKey, parsedData );
                    }
                    break;
                case BinaryTypes.Array:
                    data = fsData.CreateList();
                    dataCount = _reader.ReadInt32();
                    for ( int i = 0; i < dataCount; i++ ) {
                        fsData parsedData;
                        fsResult parseResult = this.RunParse( out parsedData );
                        if ( parseResult.Failed ) {
                            return parseResult;
                        }
                        data.AsList.Add( parsedData );
                    }
                    break;
                default:
                    data = null;
                    break;
            }
            return fsResult.Success;
        }
        
        public static fsResult Parse(byte[] byteArray, out fsData data) {
            // Null and zero-length input are refused before any reader is made, since even a Null
            // value needs one tag byte.
            if ( byteArray == null || byteArray.Length == 0) {
                data = null;
                return fsResult.Fail( "No input" );
            }

            var processor = new fsBinaryParser( byteArray );
            var parseResult = processor.RunParse( out data );
            processor._stream.Close();
            processor._reader.Close();
            return parseResult;
        }

        public static fsData Parse(byte[] byteArray) {
            fsData data;
            // Convenience form that throws through AssertSuccess instead of returning the result.
            Parse( byteArray, out data ).AssertSuccess();
            return data;
        }
    }
}
