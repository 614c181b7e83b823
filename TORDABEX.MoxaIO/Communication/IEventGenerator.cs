/*
 * Implementations receive settings, a shared concurrent message queue and an AutoResetEvent
 * through Init, and are controlled through Start and Stop.
 */
using QConnect.Entities;
using TORDABEX.MoxaIO.Configuration;
using TORDABEX.MoxaIO.Definitions;
using TORDABEX.UtilsMoxa;
using TORDABEX.UtilsMoxa.Log;
using System.Collections.Concurrent;
using System.Threading;

namespace TORDABEX.MoxaIO.Communication
{
    public interface IEventGenerator
    {
        void Init(MoxaSettings settings, ConcurrentQueue<InterProcessMessage> sharedQueue, AutoResetEvent are);
        void Start();
        void Stop();
    }
}
