/*
 * Opens a TCP connection, frames outgoing messages, and splits the incoming byte stream into
 * messages on a background thread. The reader thread and the main thread share only the received
 * queue, always under its lock. Update drains the queue and hands each message to MessageHandler,
 * so parsers and everything they notify run on the thread that calls Update. Connect first closes
 * any previous connection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Assets.Scripts.Core.Base;
using UnityEngine;

namespace Assets.Scripts.Game.Message
{
    /// <summary>
    /// The game server connection. A message is an int32 length, an int16 id and a body written
    /// by BinaryWriter. Replies and pushes are read on a background thread and handled in Update.
    /// </summary>
    public class NetClient
    {
        private TcpClient m_Client;
        private NetworkStream m_Stream;
        /// <summary>
        /// The reader thread fills this queue and Update drains it; every access takes a lock on
        /// the queue.
        /// </summary>
        private readonly Queue<KeyValuePair<short, byte[]>> m_Received = new Queue<KeyValuePair<short, byte[]>>();

        public static NetClient Instance
        {
            get { return SingletonProvider<NetClient>.Instance; }
        }

        public void Connect(string host, int port)
        {
            Close();
            try
            {
                m_Client = new TcpClient(host, port);
                // NoDelay turns off Nagle batching, so small messages go out at once.
                m_Client.NoDelay = true;
                m_Stream = m_Client.GetStream();
                // The stream is passed as the thread argument, so the loop keeps reading the
                // stream it started on even after the fields are reset.
                new Thread(ReadLoop) { IsBackground = true }.Start(m_Stream);
            }
            catch (Exception e)
            {
                Debug.LogError("cannot connect to the game server " + host + ":" + port + ": " + e.Message);
            }
        }

        public void Close()
        {
            if (m_Client != null)
                m_Client.Close();
            m_Client = null;
            m_Stream = null;
            lock (m_Received)
                m_Received.Clear();
        }

        public void Send(short id, Action<BinaryWriter> writeBody)
        {
            if (m_Stream == null)
            {
                Debug.LogError("not connected, message " + id + " dropped");
                return;
            }
            MemoryStream body = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(body);
            writer.Write(id);
            if (writeBody != null)
                writeBody(writer);
            MemoryStream frame = new MemoryStream();
            // The length prefix counts the id and body but not itself, so an id with a 4-byte body
            // gives length 6.
            new BinaryWriter(frame).Write((int)body.Length);
            body.WriteTo(frame);
            m_Stream.Write(frame.ToArray(), 0, (int)frame.Length);
        }

        private void ReadLoop(object stream)
        {
            BinaryReader reader = new BinaryReader((Stream)stream);
            try
            {
                while (true)
                {
                    int length = reader.ReadInt32();
                    short id = reader.ReadInt16();
                    // Subtracting 2 skips the id already read, so length 6 reads a 4-byte body.
                    byte[] body = reader.ReadBytes(length - 2);
                    lock (m_Received)
                        m_Received.Enqueue(new KeyValuePair<short, byte[]>(id, body));
                }
            }
            catch (Exception e)
            {
                // Any read failure, including the stream closing, ends the loop, and the thread
                // exits after logging.
                Debug.Log("game server connection closed: " + e.Message);
            }
        }

        /// <summary>
        /// Handles what has come in since the last frame.
        /// </summary>
        public void Update()
        {
            while (true)
            {
                KeyValuePair<short, byte[]> msg;
                lock (m_Received)
                {
                    if (m_Received.Count == 0)
                        return;
                    msg = m_Received.Dequeue();
                }
                MessageHandler.Handle(msg.Key, new BinaryReader(new MemoryStream(msg.Value)));
            }
        }
    }
}
