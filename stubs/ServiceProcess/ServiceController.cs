// Stand-in for System.ServiceProcess.ServiceController (Windows service control manager) under Mono,
// whose own GetServices throws NotImplementedException. The services and their states are kept in a
// small text file named by the environment variable NX_SERVICES_FILE, one service a line:
//   NAME STATUS        e.g.  W3SVC Running
// Lines starting with '#' are comments. Only the members the project calls are here.
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace System.ServiceProcess
{
    /// <summary>
    /// サービスを制御する（サービス一覧ファイル上のサービス）。
    /// </summary>
    public class ServiceController
    {
        /// <summary>
        /// サービス一覧ファイルを指す環境変数名。
        /// </summary>
        public const string ServicesFileVariable = "NX_SERVICES_FILE";

        private static readonly object fileLock = new object();

        private readonly string serviceName;
        private ServiceControllerStatus status;

        private ServiceController(string serviceName, ServiceControllerStatus status)
        {
            this.serviceName = serviceName;
            this.status = status;
        }

        /// <summary>
        /// サービス名。
        /// </summary>
        public string ServiceName
        {
            get { return serviceName; }
        }

        /// <summary>
        /// 取得した時点（または最後に待機した時点）のサービスの状態。
        /// </summary>
        public ServiceControllerStatus Status
        {
            get { return status; }
        }

        /// <summary>
        /// 登録されているサービスをすべて取得する。
        /// </summary>
        /// <returns>サービスの一覧。</returns>
        public static ServiceController[] GetServices()
        {
            List<ServiceController> list = new List<ServiceController>();
            lock (fileLock)
            {
                foreach (KeyValuePair<string, ServiceControllerStatus> entry in Read())
                {
                    list.Add(new ServiceController(entry.Key, entry.Value));
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// サービスを開始する。
        /// </summary>
        public void Start()
        {
            // Start here moves the file entry straight from Stopped to Running with no
            // StartPending step, and it throws InvalidOperationException for any other current
            // state; the real class sends a start request to the service control manager, and the
            // service then normally reports StartPending before Running.
            Change(ServiceControllerStatus.Stopped, ServiceControllerStatus.Running, "開始");
        }

        /// <summary>
        /// サービスを停止する。
        /// </summary>
        public void Stop()
        {
            // Likewise, Stop jumps from Running to Stopped at once, with no StopPending step in
            // between.
            Change(ServiceControllerStatus.Running, ServiceControllerStatus.Stopped, "停止");
        }

        /// <summary>
        /// サービスが指定の状態になるまで待機する。
        /// </summary>
        /// <param name="desiredStatus">待機する状態。</param>
        public void WaitForStatus(ServiceControllerStatus desiredStatus)
        {
            WaitForStatus(desiredStatus, DateTime.MaxValue);
        }

        /// <summary>
        /// サービスが指定の状態になるまで、指定の時間だけ待機する。
        /// </summary>
        /// <param name="desiredStatus">待機する状態。</param>
        /// <param name="timeout">待機する時間。過ぎると TimeoutException。</param>
        public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
        {
            WaitForStatus(desiredStatus, DateTime.UtcNow + timeout);
        }

        private void WaitForStatus(ServiceControllerStatus desiredStatus, DateTime until)
        {
            while (true)
            {
                lock (fileLock)
                {
                    status = CurrentStatus();
                }
                if (status == desiredStatus)
                {
                    return;
                }
                if (DateTime.UtcNow >= until)
                {
                    throw new TimeoutException("サービス " + serviceName + " が " + desiredStatus + " になりません（状態: " + status + "）。");
                }
                Thread.Sleep(250);
            }
        }

        private void Change(ServiceControllerStatus from, ServiceControllerStatus to, string action)
        {
            lock (fileLock)
            {
                Dictionary<string, ServiceControllerStatus> services = Read();
                ServiceControllerStatus current = CurrentStatus(services);
                if (current != from)
                {
                    throw new InvalidOperationException("サービス " + serviceName + " を" + action + "できません（状態: " + current + "）。");
                }
                services[serviceName] = to;
                Write(services);
            }
        }

        private ServiceControllerStatus CurrentStatus()
        {
            return CurrentStatus(Read());
        }

        private ServiceControllerStatus CurrentStatus(Dictionary<string, ServiceControllerStatus> services)
        {
            ServiceControllerStatus current;
            if (!services.TryGetValue(serviceName, out current))
            {
                throw new InvalidOperationException("サービス " + serviceName + " は存在しません。");
            }
            return current;
        }

        private static string FilePath()
        {
            return Environment.GetEnvironmentVariable(ServicesFileVariable);
        }

        private static Dictionary<string, ServiceControllerStatus> Read()
        {
            Dictionary<string, ServiceControllerStatus> services = new Dictionary<string, ServiceControllerStatus>();
            string path = FilePath();
            // With the variable unset or its file absent, the stub reports no services at all,
            // where the real GetServices lists the services installed on the machine.
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return services;
            }
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                string[] fields = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                ServiceControllerStatus value = ServiceControllerStatus.Stopped;
                if (fields.Length > 1)
                {
                    value = (ServiceControllerStatus)Enum.Parse(typeof(ServiceControllerStatus), fields[1], true);
                }
                services[fields[0]] = value;
            }
            return services;
        }

        private static void Write(Dictionary<string, ServiceControllerStatus> services)
        {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, ServiceControllerStatus> entry in services)
            {
                lines.Add(entry.Key + " " + entry.Value);
            }
            File.WriteAllLines(FilePath(), lines.ToArray());
        }
    }
}
