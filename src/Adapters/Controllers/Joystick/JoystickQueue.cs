using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace LandaTia.DirectPTZ.Adapters.Controllers.Joystick
{
    /// <summary>
    /// Turns a raw joystick byte stream into packets. It resyncs on header bytes and raises
    /// PacketAvailable from a background worker thread.
    /// </summary>
    public class JoystickQueue
    {
        private static readonly List<byte> VALID_HEADER_BYTES = new List<byte> { JoystickPacket.HEADER_BYTE_PRIMARY, JoystickPacket.HEADER_BYTE_SECONDARY };
        private Queue<byte> bytes;
        private Queue<JoystickPacket> packets;
        private EventHandler packetAvailable;
        private BackgroundWorker queueWorker;

        /// <summary>
        /// Initializes a new instance of the JoystickQueue class.
        /// </summary>
        public JoystickQueue()
        {
            bytes = new Queue<byte>();
            packets = new Queue<JoystickPacket>();

            // Init packet exporting worker 
            queueWorker = new BackgroundWorker();
            queueWorker.DoWork += this.GeneratePackets;
        }

        /// <summary>
        /// Occurs when at least one joystick packet is available for reading.
        /// </summary>
        public event EventHandler PacketAvailable
        {
            add { this.packetAvailable += value; }
            remove { this.packetAvailable -= value; }
        }

        /// <summary>
        /// Gets the number of generated packets waiting to be read.
        /// </summary>
        /// <returns>The number of packets waiting.</returns>
        /// <remarks>This property is threadsafe.</remarks>
        public int NumPackets
        {
            get
            {
                int numPackets;
                lock (packets)
                {
                    numPackets = packets.Count;
                }
                return numPackets;
            }
        }

        /// <summary>
        /// Appends a joystick byte to the queue.
        /// </summary>
        /// <param name="b">The byte to append.</param>
        public void Enqueue(byte b)
        {
            lock (bytes)
            {
                bytes.Enqueue(b);
            }

            // Count is read outside the lock. A missed start is harmless, because the next byte
            // checks again.
            if (bytes.Count >= JoystickPacket.PACKET_SIZE)
            {
                if (!queueWorker.IsBusy)
                {
                    // The worker is started only once a full packet's worth of bytes may be
                    // waiting; bytes that arrive while it runs are handled by its own loop.
                    queueWorker.RunWorkerAsync();
                }
            }

        }

        /// <summary>
        /// Returns and removes the next available packet.
        /// </summary>
        /// <returns>The next available packet.</returns>
        /// <remarks>This method can be considered threadsafe.</remarks>
        public JoystickPacket Dequeue()
        {
            JoystickPacket packet;
            lock (packets)
            {
                packet = packets.Dequeue();
            }
            return packet;
        }

        /// <summary>
        /// Dequeues all available bytes and generates packets.
        /// </summary>
        private void GeneratePackets(object sender, DoWorkEventArgs e)
        {
            do
            {
                // Remove top bytes until a header byte is at the top
                lock (bytes)
                {
                    while (bytes.Count > 0 && !VALID_HEADER_BYTES.Contains(bytes.Peek()))
                    {
                        bytes.Dequeue();
                    }
                }

                // Once resynced, an incomplete packet stays queued until more bytes arrive.
                if (bytes.Count < JoystickPacket.PACKET_SIZE)
                {
                    return;
                }

                // We have enough bytes in the queue to generate a packet
                byte[] nextBytes = new byte[JoystickPacket.PACKET_SIZE];
                int i;
                lock (bytes)
                {
                    for (i = 0; i < JoystickPacket.PACKET_SIZE; i++)
                    {
                        nextBytes[i] = bytes.Dequeue();
                    }
                }
                // Generate the packet type
                JoystickPacket packet = PacketCreator.CreatePacket(nextBytes);
                // Assign packet if creation was successful
                if (packet != null)
                {
                    lock (packets)
                    {
                        packets.Enqueue(packet);
                    }
                    // Notify of the next available packet(s)
                    if (packetAvailable != null)
                    {
                        // Raised on the worker thread, once for each packet produced.
                        packetAvailable(this, EventArgs.Empty);
                    }
                }
            } while (bytes.Count >= JoystickPacket.PACKET_SIZE);
        }
    }
}
