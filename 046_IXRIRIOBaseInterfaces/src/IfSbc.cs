/*
 * Declares the contract a framer fulfils. Streams are opened and closed by number. Typed writes
 * fill a stream's output buffer, each with a description, and writeBuffer sends it. Typed reads
 * take values from the input buffer. Probes such as isDataAvailable, getNextType, getNextName and
 * getObjectCountInFrame let a reader look at what comes next before choosing which read to call.
 * Every buffer call names its stream explicitly, so one framer serves several streams at once.
 */
using System;

namespace IXRIRIO.BaseInterfaces
{
	/// <summary>
	/// A framed link with numbered streams: named, typed values are written to a stream's output
	/// buffer and sent as one block, and read back block by block from its input buffer.
	/// </summary>
	public interface IfSbc
	{
		void sendFrame();
		bool readNextFrame();
		int getProtocolNumber();
		/// <summary>
		/// A general timeout setting; isDataAvailable takes its own timeout for each call.
		/// </summary>
		int timeout { get; set; }

		void setSharedSecrect(int a_nStream, String a_strSharedSecret);
		void openStream(int a_nStream, bool a_bSendAck, int a_nAckBufferSize, int a_nPriority);
		void closeStream(int a_nStream);
		void closeAll();
		bool isConnected { get; }
		bool isServer { get; }
		bool keepAlivePing { get; set; }

		void writeBYTEToOutputBuffer(int a_nStream, byte a_nByte, String a_strDesc);
		void writeInt16ToOutputBuffer(int a_nStream, short a_nInt16, String a_strDesc);
		void writeInt32ToOutputBuffer(int a_nStream, int a_nInt32, String a_strDesc);
		void writeStringToOutputBuffer(int a_nStream, String a_strString, String a_strDesc);
		void writeBYTEArrayToOutputBuffer(int a_nStream, byte[] a_nBytes, String a_strDesc);
		void writeInt16ArrayToOutputBuffer(int a_nStream, short[] a_nInt16s, String a_strDesc);
		void writeInt32ArrayToOutputBuffer(int a_nStream, int[] a_nInt32s, String a_strDesc);
		void writeStringArrayToOutputBuffer(int a_nStream, String[] a_strStrings, String a_strDesc);
		void clearWriteBuffer(int a_nStream);
		void writeBuffer(int a_nStream);
		/// <summary>
		/// The extra flag lets a caller choose, send by send, whether the secret given to
		/// setSharedSecrect applies.
		/// </summary>
		void writeBuffer(int a_nStream, bool a_bUseSharedSecret);
		bool ping();
		bool pong();

		byte readBYTEFromInputBuffer(int a_nStream, String a_strDesc);
		short readInt16FromInputBuffer(int a_nStream, String a_strDesc);
		int readInt32FromInputBuffer(int a_nStream, String a_strDesc);
		String readStringFromInputBuffer(int a_nStream, String a_strDesc);
		byte[] readBYTEArrayFromInputBuffer(int a_nStream, String a_strDesc);
		short[] readInt16ArrayFromInputBuffer(int a_nStream, String a_strDesc);
		int[] readInt32ArrayFromInputBuffer(int a_nStream, String a_strDesc);
		string[] readStringArrayFromInputBuffer(int a_nStream, String a_strDesc);
		/// <summary>
		/// Lets a reader skip the rest of a block instead of reading each item.
		/// </summary>
		void dropCurrentBlockInInputBuffer(int a_nStream);
		bool isDataAvailable(int a_nStream, int a_nTimeout);
		Type getNextType(int a_nStream);
		int getObjectCountInFrame(int a_nStream);
		String getNextName(int a_nStream);

		/// <summary>
		/// Takes a second framer of the same interface; stillRouting is then polled to learn
		/// whether that routing still runs.
		/// </summary>
		void startRouting(IfSbc a_Framer);
		bool stillRouting();
	}
}
