/*
 * Turns named, typed values into bytes and back. Each node keeps a value and a one-byte type tag
 * that indexes s_types. writeTo emits name, tag and value, and readFrom reads the same layout into
 * a node the caller supplies. Strings and arrays carry an Int32 length, with -1 marking null.
 * CDataNodeCollection writes its nodes back to back into a CByteArray, which only appends and
 * copies bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace IXRIRIO.allSbcModules
{
    /// <summary>
    /// One named, typed value of a frame. The type is kept apart from the value, so a null
    /// string or array still travels as its type.
    /// </summary>
    public class CDataNode
    {
        /// <summary>
        /// A tag is an index into this array, and the same numbers are used by the setters and by
        /// both switches, so reordering it changes the meaning of stored and received tags.
        /// </summary>
        private static readonly Type[] s_types = { typeof(byte), typeof(short), typeof(int), typeof(string),
                                                   typeof(byte[]), typeof(short[]), typeof(int[]), typeof(string[]) };
        private string m_strName = "";
        /// <summary>
        /// A new node holds byte 0 with tag 0, so it serialises as a byte value even if nothing was
        /// set.
        /// </summary>
        private object m_value = (byte)0;
        private byte m_nTypeTag = 0;

        public string name
        {
            get { return m_strName; }
            // A null name is stored as "", so the name is never written with the -1 null marker.
            set { m_strName = value ?? ""; }
        }

        public Type objectType
        {
            // The tag only ever holds 0 to 7, because the setters pass fixed tags and readFrom
            // rejects any other value.
            get { return s_types[m_nTypeTag]; }
        }

        /// <summary>
        /// The value and the tag change together, so objectType and the serialised tag always
        /// describe the value that is held.
        /// </summary>
        private void set(object a_value, byte a_nTag)
        {
            m_value = a_value;
            m_nTypeTag = a_nTag;
        }

        /// <summary>
        /// The getters cast without checking the tag: after objectInt32 = 5, reading objectByte
        /// throws InvalidCastException, because a boxed int cannot be unboxed as byte.
        /// </summary>
        public byte objectByte { get { return (byte)m_value; } set { set(value, 0); } }
        public short objectInt16 { get { return (short)m_value; } set { set(value, 1); } }
        public int objectInt32 { get { return (int)m_value; } set { set(value, 2); } }
        public string objectString { get { return (string)m_value; } set { set(value, 3); } }
        public byte[] objectByteArray { get { return (byte[])m_value; } set { set(value, 4); } }
        public short[] objectInt16Array { get { return (short[])m_value; } set { set(value, 5); } }
        public int[] objectInt32Array { get { return (int[])m_value; } set { set(value, 6); } }
        public string[] objectStringArray { get { return (string[])m_value; } set { set(value, 7); } }

        /// <summary>Writes name, type tag and value; the same bytes are signed and sent.</summary>
        internal void writeTo(BinaryWriter a_writer)
        {
            // Example: name "a" with int 5 gives 4 length bytes, 1 byte for 'a', tag 2, then 4
            // bytes for 5, which is 10 bytes in all, little-endian.
            writeString(a_writer, m_strName);
            a_writer.Write(m_nTypeTag);
            switch (m_nTypeTag)
            {
                case 0: a_writer.Write((byte)m_value); break;
                case 1: a_writer.Write((short)m_value); break;
                case 2: a_writer.Write((int)m_value); break;
                case 3: writeString(a_writer, (string)m_value); break;
                // Overload resolution picks BinaryWriter.Write for the array's element type, so
                // each element is written at its natural width.
                case 4: writeArray(a_writer, (byte[])m_value, a_writer.Write); break;
                case 5: writeArray(a_writer, (short[])m_value, a_writer.Write); break;
                case 6: writeArray(a_writer, (int[])m_value, a_writer.Write); break;
                case 7: writeArray(a_writer, (string[])m_value, s => writeString(a_writer, s)); break;
            }
        }

        /// <summary>
        /// Fills and returns the node passed in, so the formatter's createNode decides which node
        /// class receives the values.
        /// </summary>
        internal static CDataNode readFrom(BinaryReader a_reader, CDataNode a_node)
        {
            a_node.name = readString(a_reader);
            byte nTag = a_reader.ReadByte();
            switch (nTag)
            {
                case 0: a_node.objectByte = a_reader.ReadByte(); break;
                case 1: a_node.objectInt16 = a_reader.ReadInt16(); break;
                case 2: a_node.objectInt32 = a_reader.ReadInt32(); break;
                case 3: a_node.objectString = readString(a_reader); break;
                case 4: a_node.objectByteArray = readArray(a_reader, a_reader.ReadByte); break;
                case 5: a_node.objectInt16Array = readArray(a_reader, a_reader.ReadInt16); break;
                case 6: a_node.objectInt32Array = readArray(a_reader, a_reader.ReadInt32); break;
                case 7: a_node.objectStringArray = readArray(a_reader, () => readString(a_reader)); break;
                // The tag has already been consumed when this throws, so the reader cannot resume
                // at the next node.
                default: throw new InvalidDataException("Unknown node type " + nTag);
            }
            return a_node;
        }

        internal static void writeString(BinaryWriter a_writer, string a_str)
        {
            if (a_str == null)
            {
                // Null is written as length -1, while "" is written as length 0 with no bytes
                // after it, so the two stay distinct.
                a_writer.Write(-1);
                return;
            }
            byte[] data = Encoding.UTF8.GetBytes(a_str);
            // The length counts UTF-8 bytes, not characters: "é" is written as length 2.
            a_writer.Write(data.Length);
            a_writer.Write(data);
        }

        internal static string readString(BinaryReader a_reader)
        {
            int nLength = a_reader.ReadInt32();
            // Any negative length reads back as null, not only -1.
            if (nLength < 0)
                return null;
            return Encoding.UTF8.GetString(a_reader.ReadBytes(nLength));
        }

        private static void writeArray<T>(BinaryWriter a_writer, T[] a_array, Action<T> a_write)
        {
            if (a_array == null)
            {
                a_writer.Write(-1);
                return;
            }
            // The count is written first and then each item through a_write, so string arrays
            // reuse the length-prefixed string form for every element.
            a_writer.Write(a_array.Length);
            foreach (T item in a_array)
                a_write(item);
        }

        private static T[] readArray<T>(BinaryReader a_reader, Func<T> a_read)
        {
            int nCount = a_reader.ReadInt32();
            if (nCount < 0)
                return null;
            T[] array = new T[nCount];
            for (int i = 0; i < nCount; i++)
                array[i] = a_read();
            return array;
        }
    }

    /// <summary>
    /// The nodes of one frame of one stream.
    /// </summary>
    public class CDataNodeCollection : List<CDataNode>
    {
        /// <summary>The serialised nodes: the input of the frame signature.</summary>
        public CByteArray getByteArray()
        {
            // Nodes are written back to back with no count in front, unlike the frame body written
            // by CBinaryFormatter.
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            foreach (CDataNode node in this)
                node.writeTo(writer);
            writer.Flush();
            CByteArray result = new CByteArray();
            result.add(stream.ToArray());
            return result;
        }

        public int getCompleteSize()
        {
            // Measures the collection by serialising it in full, so each call costs one complete
            // serialisation.
            return getByteArray().getData().Length;
        }
    }

    public class CByteArray
    {
        private MemoryStream m_data = new MemoryStream();

        public void add(byte[] a_data)
        {
            m_data.Write(a_data, 0, a_data.Length);
        }

        public byte[] getData()
        {
            // MemoryStream.ToArray returns a copy, so later calls to add do not change arrays that
            // were already returned.
            return m_data.ToArray();
        }
    }

    /// <summary>
    /// Acknowledges a_unsendCount blocks of a stream that the receiver has consumed.
    /// </summary>
    public class CAck
    {
        public int stream;
        public int unsendCount;
    }
}
