/*
 * Turns a stream of serial bytes into joystick packets on a background thread. Enqueue adds one
 * byte under a lock, and once at least a packet's worth of bytes is buffered it starts the worker
 * unless it is already running. The worker drops bytes until a header byte is at the front, cuts a
 * fixed-size block, hands it to PacketCreator and queues any non-null result. Each queued packet
 * raises PacketAvailable, and consumers then call Dequeue. Both queues are shared across threads,
 * so each is locked on itself.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using LandaTia.DirectPTZ.Adapters.Controllers.Joystick;


namespace LandaTia.DirectPTZ.Adapters.Controllers.Joystick1
{
    //=============================================================
    /// <summary>
    /// Basic encapsulation of a queue that raises an event when
    /// a new object has been added.
    /// </summary>
    //=============================================================
    public class JoystickQueue1
    {
        //=============================================================
        /// <summary>
        /// Constructor.  Hooks up BackgroundWorker.
        /// </summary>
        //=============================================================
        public JoystickQueue1()
        {
            bytes = new Queue<Byte>();
            packets = new Queue<JoystickPacket>();
            queueWorker = new BackgroundWorker();
            // DoWork runs on a thread-pool thread, so GeneratePackets and PacketAvailable handlers
            // run off the caller's thread.
            queueWorker.DoWork += this.GeneratePackets;
        }

        #region Public Members
        //=============================================================
        /// <summary>
        /// Notify anything that subscribes to the event that an new
        /// packet is available.
        /// </summary>
        //=============================================================
        public event EventHandler PacketAvailable;

        //=============================================================
        /// <summary>
        /// Number of packets in the queue.
        /// </summary>
        //=============================================================
        public Int32 NumPackets
        {
            get
            {
                // The worker writes to packets concurrently, so the count is read under the same
                // lock.
                lock (packets)
                {
                    return packets.Count;
                }
            }
        }

        //=============================================================
        /// <summary>
        /// Enqueue a new byte.
        /// </summary>
        /// <param name="b"></param>
        //=============================================================
        public void Enqueue(Byte b)
        {
            lock (bytes)
            {
                bytes.Enqueue(b);
            }

            // The IsBusy check matters because RunWorkerAsync throws while the worker is still
            // running. A run already in progress keeps looping while enough bytes remain.
            if (bytes.Count >= JoystickPacket.PACKET_SIZE)
            {
                if (!queueWorker.IsBusy)
                    queueWorker.RunWorkerAsync();
            }
        }

        //=============================================================
        /// <summary>
        /// De-queue the next available packet.
        /// </summary>
        //=============================================================
        public JoystickPacket Dequeue()
        {
            JoystickPacket retVal;

            lock (packets)
            {
                // Queue.Dequeue throws InvalidOperationException when empty, so callers should
                // check NumPackets or respond to PacketAvailable first.
                retVal = packets.Dequeue();
            }

            return retVal;
        }
        #endregion

        #region Private Members

        /// <summary>
        /// Either header byte marks a possible packet start and is used to resynchronise after
        /// garbage or lost bytes.
        /// </summary>
        private static readonly List<Byte> VALID_HEADER_BYTES = new List<Byte>(new Byte[]{JoystickPacket.HEADER_BYTE_PRIMARY, JoystickPacket.HEADER_BYTE_SECONDARY});

        private void GeneratePackets(Object sender, DoWorkEventArgs e)
        {
            do
            {
                lock (bytes)
                {
                    // For example, buffered bytes junk, junk, header, and so on lose the two junk
                    // bytes, leaving the header at the front.
                    while (bytes.Count > 0 && VALID_HEADER_BYTES.Contains(bytes.Peek()) == false)
                    {
                        bytes.Dequeue();
                    }
                }

                // Too few bytes left after resync ends this run, and a later Enqueue starts a new
                // one.
                if (bytes.Count < JoystickPacket.PACKET_SIZE)
                    return;

                Byte[] packetBytes = new Byte[JoystickPacket.PACKET_SIZE];

                lock (bytes)
                {
                    for (Int32 x = 0; x < JoystickPacket.PACKET_SIZE; x++)
                    {
                        packetBytes[x] = bytes.Dequeue();
                    }
                }

                // A null result means the block was rejected, so it is silently dropped and its
                // bytes are not reused.
                JoystickPacket p = PacketCreator.CreatePacket(packetBytes);

                if (p != null)
                {
                    lock (packets)
                    {
                        packets.Enqueue(p);
                    }

                    // The event fires once per queued packet, on the worker thread.
                    if (this.PacketAvailable != null)
                        this.PacketAvailable(this, EventArgs.Empty);
                }
            }
            while (bytes.Count >= JoystickPacket.PACKET_SIZE);
        }
        #endregion

        #region Objects
        private Queue<Byte> bytes;					//Serial bytes
        private Queue<JoystickPacket> packets;		//Created packets, waiting to be handled
        private BackgroundWorker queueWorker;		//Just in case..
        #endregion
    }
}
