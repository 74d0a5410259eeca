// Stand-in for SQL Server: reads the parts of an RPC request (names, TYPE_INFO and parameter values).
using System.Text;

namespace SqlServerStandIn;

public sealed class TdsReader
{
    private readonly byte[] data;
    private int position;

    public TdsReader(byte[] data, int position)
    {
        this.data = data;
        this.position = position;
    }

    public bool End => position >= data.Length;

    public byte Peek => data[position];

    public byte Byte() => data[position++];

    public void Skip(int count) => position += count;

    private ushort UShort()
    {
        position += 2;
        return BitConverter.ToUInt16(data, position - 2);
    }

    private byte[] Bytes(int count)
    {
        position += count;
        return data[(position - count)..position];
    }

    private string Unicode(int chars) => Encoding.Unicode.GetString(Bytes(chars * 2));

    public string BVarChar() => Unicode(Byte());

    public string UsVarChar() => Unicode(UShort());

    // Reads TYPE_INFO and the value after it; NULL gives null.
    public object TypedValue(out byte[] typeInfo)
    {
        int start = position;
        byte type = Byte();
        int maxLength = 0;
        switch (type)
        {
            case 0x26: case 0x68: case 0x24: case 0x6F: case 0x2B:
                Skip(1);
                break;
            case 0xA7: case 0xE7:
                maxLength = UShort();
                Skip(5);
                break;
            case 0xF1:
                if (Byte() != 0)
                {
                    BVarChar();
                    BVarChar();
                    UsVarChar();
                }
                break;
            case 0x28:
                break;
            // Only the parameter types listed above are read here; any other type, such as
            // decimal, float or varbinary, throws NotSupportedException in this stub, while SQL
            // Server accepts those types in RPC calls.
            default:
                throw new NotSupportedException("Parameter type 0x" + type.ToString("X2"));
        }
        typeInfo = data[start..position];

        if (type == 0xF1 || maxLength == 0xFFFF)
        {
            byte[] text = Plp();
            return text == null ? null : (type == 0xA7 ? Encoding.Latin1 : Encoding.Unicode).GetString(text).TrimStart('\uFEFF');
        }
        if (type == 0xA7 || type == 0xE7)
        {
            int length = UShort();
            return length == 0xFFFF ? null : (type == 0xA7 ? Encoding.Latin1 : Encoding.Unicode).GetString(Bytes(length));
        }
        byte[] value = Bytes(Byte());
        if (value.Length == 0)
        {
            return null;
        }
        switch (type)
        {
            case 0x26: return value.Length == 8 ? BitConverter.ToInt64(value) : BitConverter.ToInt32(value);
            case 0x68: return value[0] != 0;
            case 0x24: return new Guid(value);
            case 0x6F: return new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(value)).AddMilliseconds(BitConverter.ToUInt32(value, 4) / 0.3);
            case 0x28: return new DateTime(1, 1, 1).AddDays(value[0] | value[1] << 8 | value[2] << 16);
            default:
                // datetimeoffset: time in 10^-scale seconds (UTC), 3-byte date, offset minutes.
                int scale = typeInfo[1];
                int timeLength = value.Length - 5;
                long time = 0;
                for (int i = timeLength - 1; i >= 0; i--) time = time << 8 | value[i];
                for (int i = scale; i < 7; i++) time *= 10;
                int days = value[timeLength] | value[timeLength + 1] << 8 | value[timeLength + 2] << 16;
                var utc = new DateTimeOffset(new DateTime(1, 1, 1).AddDays(days).AddTicks(time), TimeSpan.Zero);
                return utc.ToOffset(TimeSpan.FromMinutes(BitConverter.ToInt16(value, timeLength + 3))).LocalDateTime;
        }
    }

    // PLP: 8-byte total length (all FF: NULL), then chunks of 4-byte length and data, ended by 0.
    private byte[] Plp()
    {
        if (BitConverter.ToUInt64(data, position) == ulong.MaxValue)
        {
            Skip(8);
            return null;
        }
        Skip(8);
        var text = new MemoryStream();
        int chunk;
        while ((chunk = BitConverter.ToInt32(Bytes(4))) != 0)
        {
            text.Write(Bytes(chunk));
        }
        return text.ToArray();
    }
}
