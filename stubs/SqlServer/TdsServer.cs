// Stand-in for SQL Server: the TDS listener. It speaks the part of MS-TDS that SqlClient uses for
// stored procedure calls (PRELOGIN without TLS, LOGIN7, RPC) and hands each call to Database.
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace SqlServerStandIn;

public sealed class TdsServer : IDisposable
{
    private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
    private readonly TcpListener listener;
    private readonly Database database;

    public TdsServer(int port, Database database)
    {
        // The listener binds only to the loopback address, while SQL Server can accept connections
        // from other hosts.
        listener = new TcpListener(IPAddress.Loopback, port);
        this.database = database;
    }

    public void Start()
    {
        listener.Start();
        _ = AcceptLoop();
    }

    public void Dispose() => listener.Stop();

    private async Task AcceptLoop()
    {
        while (true)
        {
            TcpClient client;
            try { client = await listener.AcceptTcpClientAsync(); }
            catch (Exception) { return; }
            _ = Task.Run(() => Serve(client));
        }
    }

    private void Serve(TcpClient client)
    {
        using (client)
        {
            var stream = client.GetStream();
            int packetSize = 4096;
            try
            {
                while (ReadMessage(stream, out byte type, out byte[] payload))
                {
                    byte[] answer = type switch
                    {
                        0x12 => Prelogin(),
                        0x10 => Login(BitConverter.ToInt32(payload, 8)),
                        0x03 => Rpc(payload),
                        _ => Error(0, "Only stored procedure calls are served.", ""),
                    };
                    Send(stream, answer, packetSize);
                    if (type == 0x10)
                    {
                        packetSize = BitConverter.ToInt32(payload, 8);
                    }
                }
            }
            catch (IOException) { }
        }
    }

    // A message is one or more packets; the last has the EOM bit (01) in its status.
    private static bool ReadMessage(Stream stream, out byte type, out byte[] payload)
    {
        var message = new MemoryStream();
        var header = new byte[8];
        type = 0;
        payload = null;
        while (true)
        {
            if (stream.ReadAtLeast(header, 8, throwOnEndOfStream: false) < 8)
            {
                return false;
            }
            type = header[0];
            var body = new byte[(header[2] << 8 | header[3]) - 8];
            stream.ReadExactly(body);
            message.Write(body);
            if ((header[1] & 0x01) != 0)
            {
                payload = message.ToArray();
                return true;
            }
        }
    }

    private static void Send(Stream stream, byte[] data, int packetSize)
    {
        int chunk = packetSize - 8;
        byte packetId = 1;
        for (int offset = 0; offset < data.Length || offset == 0; offset += chunk)
        {
            int length = Math.Min(chunk, data.Length - offset);
            bool last = offset + length >= data.Length;
            var packet = new byte[length + 8];
            packet[0] = 0x04;
            packet[1] = (byte)(last ? 0x01 : 0x00);
            packet[2] = (byte)(packet.Length >> 8);
            packet[3] = (byte)packet.Length;
            packet[6] = packetId++;
            Array.Copy(data, offset, packet, 8, length);
            stream.Write(packet);
            if (last)
            {
                break;
            }
        }
    }

    private static byte[] Prelogin()
    {
        // Options VERSION, ENCRYPTION (02: not supported), INSTOPT, THREADID (empty), MARS; offsets big-endian.
        byte[][] values = { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 0x02 }, new byte[] { 0 }, Array.Empty<byte>(), new byte[] { 0 } };
        var options = new MemoryStream();
        var data = new MemoryStream();
        int offset = values.Length * 5 + 1;
        for (int i = 0; i < values.Length; i++)
        {
            options.Write(new byte[] { (byte)i, (byte)(offset >> 8), (byte)offset, 0, (byte)values[i].Length });
            data.Write(values[i]);
            offset += values[i].Length;
        }
        options.WriteByte(0xFF);
        data.WriteTo(options);
        return options.ToArray();
    }

    private static byte[] Login(int packetSize)
    {
        var w = new BinaryWriter(new MemoryStream());
        // The reply always reports a change to the Grid database, whatever database the login
        // asked for; SQL Server switches to the requested or default database.
        EnvChange(w, 1, BVarChar("Grid"), BVarChar("master"));
        EnvChange(w, 7, new byte[] { 5 }.Concat(Collation).ToArray(), new byte[] { 0 });
        byte[] program = BVarChar("SQL Server stand-in");
        w.Write((byte)0xAD);
        w.Write((ushort)(1 + 4 + program.Length + 4));
        w.Write((byte)1);
        w.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
        w.Write(program);
        w.Write(new byte[] { 15, 0, 0x07, 0xD0 });
        EnvChange(w, 4, BVarChar(packetSize.ToString()), BVarChar("4096"));
        Done(w, 0xFD, 0, 0, 0);
        return ((MemoryStream)w.BaseStream).ToArray();
    }

    private static void EnvChange(BinaryWriter w, byte type, byte[] newValue, byte[] oldValue)
    {
        w.Write((byte)0xE3);
        w.Write((ushort)(1 + newValue.Length + oldValue.Length));
        w.Write(type);
        w.Write(newValue);
        w.Write(oldValue);
    }

    private static void Done(BinaryWriter w, byte token, ushort status, ushort command, long rows)
    {
        w.Write(token);
        w.Write(status);
        w.Write(command);
        w.Write(rows);
    }

    private static byte[] BVarChar(string text)
    {
        return new[] { (byte)text.Length }.Concat(Encoding.Unicode.GetBytes(text)).ToArray();
    }

    private static byte[] Error(int number, string message, string procedure)
    {
        var w = new BinaryWriter(new MemoryStream());
        byte[] text = Encoding.Unicode.GetBytes(message);
        byte[] server = BVarChar("");
        byte[] proc = BVarChar(procedure);
        w.Write((byte)0xAA);
        w.Write((ushort)(4 + 1 + 1 + 2 + text.Length + server.Length + proc.Length + 4));
        w.Write(number);
        w.Write((byte)1);
        w.Write((byte)16);
        w.Write((ushort)message.Length);
        w.Write(text);
        w.Write(server);
        w.Write(proc);
        w.Write(1);
        Done(w, 0xFE, 0x0002, 0x00E0, 0);
        return ((MemoryStream)w.BaseStream).ToArray();
    }

    private sealed class Parameter
    {
        public string Name;
        public bool Output;
        public byte[] TypeInfo;
    }

    private byte[] Rpc(byte[] payload)
    {
        string procedure = "";
        var parameters = new List<Parameter>();
        ProcResult result;
        try
        {
            var reader = new TdsReader(payload, BitConverter.ToInt32(payload, 0));
            procedure = reader.UsVarChar();
            reader.Skip(2);
            var args = new Args();
            while (!reader.End && reader.Peek != 0xFF && reader.Peek != 0x80)
            {
                var parameter = new Parameter { Name = reader.BVarChar() };
                byte status = reader.Byte();
                parameter.Output = (status & 0x01) != 0;
                object value = reader.TypedValue(out parameter.TypeInfo);
                args.Add(parameter.Name, (status & 0x02) != 0 ? null : value);
                parameters.Add(parameter);
            }
            result = database.Execute(procedure, args);
        }
        catch (Exception ex)
        {
            return Error(ex is SqlError sqlError ? sqlError.Number : 50000, ex.Message, procedure);
        }

        var w = new BinaryWriter(new MemoryStream());
        foreach (var set in result.Sets)
        {
            var columns = Database.Columns(set.Schema);
            w.Write((byte)0x81);
            w.Write((ushort)columns.Length);
            foreach (var (name, type) in columns)
            {
                w.Write(0);
                w.Write((ushort)0x0001);
                w.Write(ColumnTypeInfo(type));
                w.Write(BVarChar(name));
            }
            foreach (var row in set.Rows)
            {
                w.Write((byte)0xD1);
                foreach (var (name, type) in columns)
                {
                    WriteValue(w, type, row[name]);
                }
            }
            Done(w, 0xFF, 0x0011, 0x00C1, set.Rows.Count);
        }
        w.Write((byte)0x79);
        // The return status is always 0 in this stub, while SQL Server sends the value the
        // procedure returned.
        w.Write(0);
        for (int i = 0; i < parameters.Count; i++)
        {
            var parameter = parameters[i];
            if (!parameter.Output)
            {
                continue;
            }
            w.Write((byte)0xAC);
            w.Write((ushort)i);
            w.Write(BVarChar(parameter.Name));
            w.Write((byte)0x01);
            w.Write(0);
            w.Write((ushort)0x0001);
            w.Write(parameter.TypeInfo);
            WriteOutput(w, parameter.TypeInfo, result.Out[parameter.Name.TrimStart('@')]);
        }
        Done(w, 0xFE, 0, 0x00E0, 0);
        return ((MemoryStream)w.BaseStream).ToArray();
    }

    private static byte[] ColumnTypeInfo(string type) => type switch
    {
        "text" => new byte[] { 0xE7, 0x40, 0x1F }.Concat(Collation).ToArray(),
        "int" => new byte[] { 0x26, 4 },
        "bit" => new byte[] { 0x68, 1 },
        "guid" => new byte[] { 0x24, 16 },
        "datetime" => new byte[] { 0x6F, 8 },
        _ => throw new NotSupportedException("Column type " + type),
    };

    private static void WriteValue(BinaryWriter w, string type, object value)
    {
        if (value == null)
        {
            if (type == "text") w.Write((ushort)0xFFFF); else w.Write((byte)0);
            return;
        }
        switch (type)
        {
            case "text":
                string text = value.ToString();
                byte[] bytes = Encoding.Unicode.GetBytes(text.Length > 4000 ? text[..4000] : text);
                w.Write((ushort)bytes.Length);
                w.Write(bytes);
                break;
            case "int":
                w.Write((byte)4);
                w.Write(Convert.ToInt32(value));
                break;
            case "bit":
                w.Write((byte)1);
                w.Write((byte)(Convert.ToBoolean(value) ? 1 : 0));
                break;
            case "guid":
                w.Write((byte)16);
                w.Write((value is Guid id ? id : Guid.Parse(value.ToString())).ToByteArray());
                break;
            case "datetime":
                DateTime moment = Convert.ToDateTime(value);
                w.Write((byte)8);
                w.Write((moment.Date - new DateTime(1900, 1, 1)).Days);
                w.Write((uint)Math.Round((moment - moment.Date).TotalMilliseconds * 0.3));
                break;
        }
    }

    // An output goes back in the TYPE_INFO that the client declared for it.
    private static void WriteOutput(BinaryWriter w, byte[] typeInfo, object value)
    {
        switch (typeInfo[0])
        {
            case 0x26: WriteValue(w, "int", value); return;
            case 0x68: WriteValue(w, "bit", value); return;
            case 0x24: WriteValue(w, "guid", value); return;
            case 0x6F: WriteValue(w, "datetime", value); return;
            case 0xA7:
            case 0xE7:
                int maxLength = BitConverter.ToUInt16(typeInfo, 1);
                if (value == null)
                {
                    w.Write(maxLength == 0xFFFF ? BitConverter.GetBytes(ulong.MaxValue) : BitConverter.GetBytes((ushort)0xFFFF));
                    return;
                }
                byte[] bytes = (typeInfo[0] == 0xA7 ? Encoding.Latin1 : Encoding.Unicode).GetBytes(value.ToString());
                if (maxLength == 0xFFFF)
                {
                    w.Write((ulong)bytes.Length);
                    w.Write(bytes.Length);
                    w.Write(bytes);
                    w.Write(0);
                    return;
                }
                w.Write((ushort)Math.Min(bytes.Length, maxLength));
                w.Write(bytes, 0, Math.Min(bytes.Length, maxLength));
                return;
            default:
                throw new NotSupportedException("Output type 0x" + typeInfo[0].ToString("X2"));
        }
    }
}
