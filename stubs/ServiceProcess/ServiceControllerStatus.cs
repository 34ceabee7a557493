// Stand-in for System.ServiceProcess.ServiceControllerStatus of the Windows service control manager
// (Mono's System.ServiceProcess does not work here); see ServiceController.cs.
namespace System.ServiceProcess
{
    /// <summary>
    /// サービスの状態。
    /// </summary>
    public enum ServiceControllerStatus
    {
        Stopped = 1,
        StartPending = 2,
        StopPending = 3,
        Running = 4,
        ContinuePending = 5,
        PausePending = 6,
        Paused = 7,
    }
}
