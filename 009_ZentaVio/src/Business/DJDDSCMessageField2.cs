/*
 * Packs and unpacks fixed-width messages whose layout comes from per-field byte sizes and type
 * codes given to Init, using code page 950 unless Encoding is replaced. On the send side,
 * SetSendMessage stores each field already padded or cut to its width, and GetSendBuffer joins the
 * fields end to end into exactly SendTotalSize bytes. On the receive side, SetRecvMessage reads
 * the leading head fields once from the buffer start, then cuts the remainder into equal records
 * and parses each record's fields into RecvBodys and RecvBodyMesgs. Init must run first, because
 * it sizes every array and calls Clean to put empty values in each slot. Records from earlier
 * calls stay in the lists until Clean runs with bit 1 set.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace ZentaVio.Business
{
    public class DJDDSCMessageField2
    {
        /// <summary>
        /// Code page 950 is used both to turn field strings into bytes and to build padding bytes.
        /// </summary>
        private Encoding m_encoding = Encoding.GetEncoding(950);
        /// <summary>
        /// Both counts are the lengths of the size arrays passed to Init.
        /// </summary>
        private int m_count_send = 0;
        private int m_count_recv = 0;
        /// <summary>
        /// Byte offset of each send field, the running sum of the sizes before it.
        /// </summary>
        private int[] m_start_send = new int[0];
        /// <summary>
        /// Receive offsets run across the head fields and then one body record, which is why
        /// SetRecvMessage puts the head bytes in front of each record before parsing it.
        /// </summary>
        private int[] m_start_recv = new int[0];
        private int[] m_size_send = new int[0];
        private int[] m_size_recv = new int[0];
        /// <summary>
        /// 1 for a field typed 'X', 2 for any other char; type 2 pads left with '0' and strips
        /// leading '0', every other code pads right with spaces and strips trailing spaces.
        /// </summary>
        private int[] m_type_send = new int[0];
        private int[] m_type_recv = new int[0];
        private byte[][] m_field_send = new byte[0][];
        /// <summary>
        /// The head slots are sized by recv_head_count, and SetRecvMessage reads the head field
        /// count from this array's length.
        /// </summary>
        private byte[][] m_field_recv_head = new byte[0][];
        private string[] m_field_send_mesg = new string[0];
        private string[] m_field_recv_head_mesg = new string[0];
        /// <summary>
        /// One entry per kept record, each holding only the body fields, stored at field index
        /// minus the head count.
        /// </summary>
        private List<byte[][]> m_field_recv_bodys = new List<byte[][]>();
        private List<string[]> m_field_recv_bodys_mesg = new List<string[]>();
        public static int RECV_HEAD_COUNT = 19;

        /// <summary>
        /// Sum of the sizes of the first recv_head_count receive fields; the body size is the sum
        /// of the remaining ones, and it is the length of one record.
        /// </summary>
        private int m_recv_head_size = 0;
        private int m_recv_body_size = 0;

        private int m_send_total_size = 0;
        public int SendTotalSize { get { return this.m_send_total_size; } }
        private int m_recv_total_size = 0;

        public List<byte[][]> RecvBodys { get { return this.m_field_recv_bodys; } }
        public List<string[]> RecvBodyMesgs { get { return this.m_field_recv_bodys_mesg; } }
        public Encoding Encoding { get { return this.m_encoding; } set { this.m_encoding = value; } }

        /// <summary>
        /// Builds the layout from parallel arrays. For example, size_send {3,5,2} gives send
        /// offsets {0,3,8} and SendTotalSize 10. Receive sizes {4,6,10,10} with recv_head_count 2
        /// give a head size of 10 and a body record size of 20.
        /// </summary>
        public void Init(int[] size_send, char[] type_send, int[] size_recv, char[] type_recv, int recv_head_count)
        {
            this.m_count_send = size_send.Length;
            this.m_count_recv = size_recv.Length;

            this.m_start_send = new int[this.m_count_send];
            this.m_start_recv = new int[this.m_count_recv];
            this.m_size_send = new int[this.m_count_send];
            this.m_size_recv = new int[this.m_count_recv];

            this.m_type_send = new int[this.m_count_send];
            this.m_type_recv = new int[this.m_count_recv];

            this.m_field_send = new byte[this.m_count_send][];
            this.m_field_recv_head = new byte[recv_head_count][];
            this.m_field_send_mesg = new string[this.m_count_send];
            this.m_field_recv_head_mesg = new string[recv_head_count];

            Array.Copy(size_send, this.m_size_send, this.m_count_send);
            Array.Copy(size_recv, this.m_size_recv, this.m_count_recv);

            int startIndex = 0;
            for (int index = 0; index < this.m_size_send.Length; index++)
            {
                this.m_start_send[index] = startIndex;
                startIndex += this.m_size_send[index];
            }
            startIndex = 0;
            for (int index = 0; index < this.m_size_recv.Length; index++)
            {
                this.m_start_recv[index] = startIndex;
                startIndex += this.m_size_recv[index];
            }

            int send_total_size1 = 0;
            for (int index = 0; index < this.m_size_send.Length; index++)
            {
                send_total_size1 += this.m_size_send[index];
            }
            this.m_send_total_size = send_total_size1;

            int recv_total_size = 0;
            int recv_head_size = 0;
            for (int index = 0; index < this.m_size_recv.Length; index++)
            {
                // Head fields are the leading ones in declaration order.
                if (index < recv_head_count)
                {
                    recv_head_size += this.m_size_recv[index];
                }
                recv_total_size += this.m_size_recv[index];
            }
            this.m_recv_total_size = recv_total_size;
            this.m_recv_head_size = recv_head_size;
            this.m_recv_body_size = recv_total_size - recv_head_size;

            // Only as many types are set as the char array holds. Fields past its end keep code 0,
            // which the padding and trimming code treats like 'X'.
            for (int index = 0; index < type_send.Length; index++)
            {
                this.m_type_send[index] = (type_send[index] == 'X') ? 1 : 2;
            }
            for (int index = 0; index < type_recv.Length; index++)
            {
                this.m_type_recv[index] = (type_recv[index] == 'X') ? 1 : 2;
            }

            // Bits 0 and 1 are both set, so every send and head slot gets an empty array and
            // string instead of null. FillAllSendMessage reads those lengths.
            this.Clean(3);
        }

        /// <summary>
        /// type is a bit mask: 1 empties the send fields, 2 empties the head fields and drops all
        /// records, 3 does both, and a value with neither bit does nothing.
        /// </summary>
        public void Clean(int type)
        {
            if ((type & ((int)Math.Pow(2, 0))) > 0)
            {
                int index = 0;
                for (index = 0; index < this.m_field_send.Length; index++)
                {
                    this.m_field_send[index] = new byte[0];
                    this.m_field_send_mesg[index] = string.Empty;
                }
            }
            if ((type & ((int)Math.Pow(2, 1))) > 0)
            {
                int index = 0;
                for (index = 0; index < this.m_field_recv_head.Length; index++)
                {
                    this.m_field_recv_head[index] = new byte[0];
                    this.m_field_recv_head_mesg[index] = string.Empty;
                }
                this.m_field_recv_bodys.Clear();
                this.m_field_recv_bodys_mesg.Clear();
            }
        }

        /// <summary>
        /// Returns the bytes at exactly the field width. With width 5, type 2 turns "12" into
        /// "00012", type 1 turns "AB" into "AB   ", and "1234567" becomes its first 5 bytes. When
        /// the length already matches, the input array itself is returned.
        /// </summary>
        private byte[] GetFillBuffer(int index, byte[] buffer)
        {
            byte[] result = new byte[0];

            int size = this.m_size_send[index];
            int type = this.m_type_send[index];
            byte[] value = buffer;
            string value_mesg = string.Empty;

            // Input longer than the field is cut to the field size, so the built message stays
            // within SendTotalSize.
            int t_size = Math.Max(0, size - buffer.Length);
            if (t_size > 0)
            {
                value = new byte[size];
                if (type == 2)
                {
                    // The padding is t_size single-byte ASCII chars, so its encoded length is
                    // t_size and the two copies fill the field exactly.
                    value_mesg = string.Empty.PadLeft(t_size, '0');
                    byte[] t_bs = this.m_encoding.GetBytes(value_mesg);
                    int t_size2 = 0;
                    int t_index = 0;
                    t_size2 = t_bs.Length;
                    Array.Copy(t_bs, 0, value, t_index, t_size2);
                    t_index += t_size2;
                    t_size2 = buffer.Length;
                    Array.Copy(buffer, 0, value, t_index, t_size2);
                    t_index += t_size2;
                }
                else
                {
                    value_mesg = string.Empty.PadRight(t_size, ' ');
                    byte[] t_bs = this.m_encoding.GetBytes(value_mesg);
                    int t_size2 = 0;
                    int t_index = 0;
                    t_size2 = buffer.Length;
                    Array.Copy(buffer, 0, value, t_index, t_size2);
                    t_index += t_size2;
                    t_size2 = t_bs.Length;
                    Array.Copy(t_bs, 0, value, t_index, t_size2);
                    t_index += t_size2;
                }
            }
            else if (buffer.Length > size)
            {
                value = new byte[size];
                Array.Copy(buffer, 0, value, 0, size);
            }
            result = value;
            return result;
        }

        /// <summary>
        /// Pads every field whose stored length differs from its width. Fields set through
        /// SetSendMessage already fit, so in practice this fills unset fields: a type 2 field of
        /// width 4 becomes "0000", and other types become spaces.
        /// </summary>
        private void FillAllSendMessage()
        {
            int index = 0;
            for (index = 0; index < this.m_field_send.Length; index++)
            {
                int t_fieldIndex = index;
                int t_size = this.m_size_send[t_fieldIndex];
                byte[] t_value = this.m_field_send[t_fieldIndex];
                if (t_size != t_value.Length)
                {
                    t_value = this.GetFillBuffer(t_fieldIndex, t_value);
                    this.m_field_send[t_fieldIndex] = t_value;
                    this.m_field_send_mesg[t_fieldIndex] = this.m_encoding.GetString(t_value);
                }
            }
        }

        /// <summary>
        /// True when every byte is a space or NUL, and also for a zero-length buffer.
        /// </summary>
        private bool IsEmptyMessage(byte[] buffer)
        {
            bool result = true;
            foreach (byte b in buffer)
            {
                if (b != 0x20 && b != 0x00)
                {
                    result = false;
                    break;
                }
            }
            return result;
        }

        public void SetSendMessage(int index, string value)
        {
            // The string from FenroDex.GetDataValue is encoded and passed to the byte overload.
            value = FenroDex.GetDataValue(value, string.Empty, 0);
            this.SetSendMessage(index, this.m_encoding.GetBytes(value));
        }
        /// <summary>
        /// A null buffer is treated as empty, so the field is stored as full padding. index must be
        /// a valid send field.
        /// </summary>
        public void SetSendMessage(int index, byte[] buffer)
        {
            buffer = (buffer == null) ? new byte[0] : buffer;

            buffer = this.GetFillBuffer(index, buffer);

            this.m_field_send[index] = buffer;
            this.m_field_send_mesg[index] = this.m_encoding.GetString(buffer);
        }
        public string GetSendMessage()
        {
            byte[] buffer = this.GetSendBuffer();
            return this.m_encoding.GetString(buffer);
        }
        /// <summary>
        /// FillAllSendMessage runs first so that each field's length equals its width. The copies
        /// then land at the cumulative offsets and end exactly at the result's length.
        /// </summary>
        public byte[] GetSendBuffer()
        {
            // The result length is fixed at the declared total. Each field is padded or cut to its
            // declared size.
            byte[] result = new byte[this.m_send_total_size];
            this.FillAllSendMessage();
            int startIndex = 0;
            int size = 0;
            int index = 0;
            for (index = 0; index < this.m_field_send.Length; index++)
            {
                int t_fieldIndex = index;
                byte[] t_value = this.m_field_send[t_fieldIndex];
                size = t_value.Length;
                Array.Copy(t_value, 0, result, startIndex, size);
                startIndex += size;
            }
            return result;
        }

        public void SetRecvMessage(string value)
        {
            value = FenroDex.GetDataValue(value, string.Empty, 0);
            this.SetRecvMessage(this.m_encoding.GetBytes(value));
        }
        /// <summary>
        /// Head fields are read straight from the buffer at their offsets, so the buffer must cover
        /// at least the head size; the head values are replaced on each call. A buffer exactly the
        /// head size yields head values and no records.
        /// </summary>
        public void SetRecvMessage(byte[] buffer)
        {
            int t_fieldIndex = 0;
            buffer = (buffer == null) ? new byte[0] : buffer;
            int head_count = this.m_field_recv_head.Length;
            int body_count = this.m_count_recv - this.m_field_recv_head.Length;
            for (int index = 0; index < head_count; index++)
            {
                t_fieldIndex = index;
                string value_t = this.ProcessRecvField(t_fieldIndex, buffer);
                this.m_field_recv_head[index] = this.m_encoding.GetBytes(value_t);
                this.m_field_recv_head_mesg[index] = value_t;
            }
            if (buffer.Length > this.m_recv_head_size)
            {
                int startIndex = 0;
                int size = 0;
                size = this.m_recv_head_size;
                byte[] head_buffer = new byte[size];
                Array.Copy(buffer, startIndex, head_buffer, 0, size);
                startIndex += size;
                size = buffer.Length - this.m_recv_head_size;
                byte[] body_buffer_t = new byte[size];
                Array.Copy(buffer, startIndex, body_buffer_t, 0, size);
                startIndex += size;
                size = 0;
                startIndex = 0;
                // Integer division drops a short tail. For example, with head 20 and body 30, a
                // 95-byte buffer leaves 75 body bytes, which gives 2 records; the last 15 bytes
                // are ignored.
                int body_count_t = body_buffer_t.Length / this.m_recv_body_size;
                for (int t_count = 0; t_count < body_count_t; t_count++)
                {
                    size = this.m_recv_body_size;
                    byte[] body_buffer = new byte[size];
                    Array.Copy(body_buffer_t, startIndex, body_buffer, 0, size);
                    startIndex += size;
                    bool isEmptyMessage = this.IsEmptyMessage(body_buffer);
                    // The head is placed in front because receive offsets count from the head's
                    // start. With a 10-byte head, a body field at offset 12 starts 2 bytes into
                    // the record.
                    byte[] body_buffer_tt = new byte[(head_buffer.Length + body_buffer.Length)];
                    Array.Copy(head_buffer, 0, body_buffer_tt, 0, head_buffer.Length);
                    Array.Copy(body_buffer, 0, body_buffer_tt, head_buffer.Length, body_buffer.Length);
                    // Each record array holds only the body fields, at field index minus head
                    // count, matching the lookup in GetRecvBodyMessage.
                    byte[][] t_f_bodys = new byte[body_count][];
                    string[] t_f_bodys_mesg = new string[body_count];
                    for (int index = 0; index < body_count; index++)
                    {
                        t_fieldIndex = head_count + index;
                        t_f_bodys_mesg[index] = this.ProcessRecvField(t_fieldIndex, body_buffer_tt);
                        t_f_bodys[index] = this.m_encoding.GetBytes(t_f_bodys_mesg[index]);
                    }
                    // Blank records are parsed but not kept; kept records are appended after any
                    // already held.
                    if (!isEmptyMessage)
                    {
                        this.m_field_recv_bodys.Add(t_f_bodys);
                        this.m_field_recv_bodys_mesg.Add(t_f_bodys_mesg);
                    }
                }
            }
        }

        public string GetRecvHeadMessage(int index)
        {
            string value = string.Empty;
            if (index >= 0 && this.m_field_recv_head.Length > index)
            {
                value = FenroDex.GetDataValue(this.m_field_recv_head_mesg[index], string.Empty, 0);
            }
            return value;
        }
        /// <summary>
        /// index is the overall field index. With 19 head fields, index 21 reads body[2]. An index
        /// below the body range, or past its end, falls back to the head lookup, which returns
        /// empty when the index is out of range there too.
        /// </summary>
        public string GetRecvBodyMessage(string[] body, int index)
        {
            int index2 = index - this.m_field_recv_head.Length;
            string value = string.Empty;
            if (index2 >= 0 && body.Length > index2)
            {
                value = FenroDex.GetDataValue(body[index2], string.Empty, 0);
            }
            else
            {
                value = this.GetRecvHeadMessage(index);
            }
            return value;
        }
        public bool IsData()
        {
            // Checks head field 17.
            return this.IsData(17);
        }
        public bool IsData(int index)
        {
            bool result = false;
            if (index == -1)
            {
                // -1 skips the check and reports true.
                result = true;
            }
            else
            {
                // The head value compared here has already been trimmed by ProcessRecvField.
                result = this.GetRecvHeadMessage(index) == "*DATA";
            }
            return result;
        }

        /// <summary>
        /// Decodes size bytes at the field's offset. For type 2 it strips leading '0', so "00120"
        /// becomes "120" and "0000" becomes an empty string. Other types strip trailing spaces, so
        /// "AB   " becomes "AB". If the buffer does not reach offset plus size, GetString throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private string ProcessRecvField(int index, byte[] buffer)
        {
            int startIndex = this.m_start_recv[index];
            int size = this.m_size_recv[index];
            int type = this.m_type_recv[index];
            string value = this.m_encoding.GetString(buffer, startIndex, size);
            if (type == 2)
            {
                value = value.TrimStart(new char[] { '0' });
            }
            else
            {
                value = value.TrimEnd(new char[] { ' ' });
            }
            return value;
        }
    }
}
