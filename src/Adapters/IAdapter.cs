/*
 * The lifecycle each adapter implements: two start/stop pairs, plus disposal.
 */
using System;

namespace LandaTia.DirectPTZ.Adapters
{
    public interface IAdapter : IDisposable
    {
        void Start();

        void Stop();

        void Start1();

        void Stop1();
    }
}
