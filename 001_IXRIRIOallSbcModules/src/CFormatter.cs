using System.IO;

namespace IXRIRIO.allSbcModules
{
    /// <summary>
    /// One frame: its stream type (data stream number or a control word), the piggy-backed
    /// acks and the data nodes. Subclasses turn it into bytes and back.
    /// </summary>
    public abstract class CFormatter
    {
        public CAck[] ack = new CAck[0];
        public CDataNodeCollection data = new CDataNodeCollection();
        public string streamType = "";

        public virtual CDataNode createNode()
        {
            return new CDataNode();
        }

        public abstract byte[] serialize();

        public abstract void deserialize(byte[] a_data);
    }

    /// <summary>
    /// Binary frame layout: stream type, ack count, (stream, count) pairs, node count, nodes.
    /// </summary>
    public class CBinaryFormatter : CFormatter
    {
        public override byte[] serialize()
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            CDataNode.writeString(writer, streamType);
            CAck[] acks = ack ?? new CAck[0];
            writer.Write(acks.Length);
            foreach (CAck a in acks)
            {
                writer.Write(a.stream);
                writer.Write(a.unsendCount);
            }
            CDataNodeCollection nodes = data ?? new CDataNodeCollection();
            writer.Write(nodes.Count);
            foreach (CDataNode node in nodes)
                node.writeTo(writer);
            writer.Flush();
            return stream.ToArray();
        }

        public override void deserialize(byte[] a_data)
        {
            BinaryReader reader = new BinaryReader(new MemoryStream(a_data));
            streamType = CDataNode.readString(reader);
            CAck[] acks = new CAck[reader.ReadInt32()];
            for (int i = 0; i < acks.Length; i++)
                acks[i] = new CAck { stream = reader.ReadInt32(), unsendCount = reader.ReadInt32() };
            ack = acks;
            int nCount = reader.ReadInt32();
            CDataNodeCollection nodes = new CDataNodeCollection();
            for (int i = 0; i < nCount; i++)
                nodes.Add(CDataNode.readFrom(reader, createNode()));
            data = nodes;
        }
    }
}
