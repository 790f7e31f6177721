/*
 * Wraps one MemoryStream whose single position is shared by reads and writes. A buffer is
 * therefore either built with the write methods and taken out with ToArray, or wrapped and read
 * through in order. Running out of bytes throws EndOfStreamException instead of giving back a
 * partial value.
 */
using System;
using System.IO;
using System.Text;

namespace DS.Core {
    /// <summary>
    /// Big-endian reader and writer: ints of 4 bytes, UTF strings as an unsigned 16-bit length and UTF-8 bytes.
    /// </summary>
    public class ByteArray {
        private readonly MemoryStream _stream;

        public ByteArray() {
            _stream = new MemoryStream();
        }

        public ByteArray(byte[] bytes) {
            _stream = new MemoryStream(bytes);
        }

        public int ReadInt() {
            // The four ReadByte calls run left to right, so the first byte lands in the top 8
            // bits: 00 00 01 02 gives 258, and a first byte of 0x80 or more gives a negative int.
            return (ReadByte() << 24) | (ReadByte() << 16) | (ReadByte() << 8) | ReadByte();
        }

        public string ReadUTF() {
            int length = (ReadByte() << 8) | ReadByte();
            byte[] bytes = new byte[length];
            // On a MemoryStream a short count happens only at the end of the data, so it means the
            // string was cut off.
            if (_stream.Read(bytes, 0, length) != length) {
                throw new EndOfStreamException();
            }
            return Encoding.UTF8.GetString(bytes);
        }

        public void WriteInt(int value) {
            // The byte casts keep the low 8 bits of each shift, so -1 becomes FF FF FF FF.
            _stream.Write(new byte[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value }, 0, 4);
        }

        public void WriteUTF(string value) {
            // A null string is written like an empty one, as the two bytes 00 00.
            byte[] bytes = Encoding.UTF8.GetBytes(value ?? string.Empty);
            _stream.WriteByte((byte)(bytes.Length >> 8));
            _stream.WriteByte((byte)bytes.Length);
            _stream.Write(bytes, 0, bytes.Length);
        }

        public byte[] ToArray() {
            return _stream.ToArray();
        }

        private int ReadByte() {
            int b = _stream.ReadByte();
            if (b < 0) {
                throw new EndOfStreamException();
            }
            return b;
        }
    }
}
