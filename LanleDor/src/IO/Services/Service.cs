/*
 * Wraps the Windows service control manager for one service name. The static helpers open a new
 * ServiceController on each call and dispose it afterwards. BeginStart and BeginStop share Begin.
 * Begin marks the instance busy, then on a thread-pool thread it sends the command and waits, with
 * no timeout, for the target status. It then clears the busy flag and raises the given event, or
 * raises ServiceError on any exception.
 */
using System;
using System.Linq;
using System.ServiceProcess;
using System.Threading;

namespace LanleDor.IO.Services
{
    /// <summary>
    /// An installed Windows service, started and stopped through the service control manager.
    /// BeginStart and BeginStop return at once; Started, Stopped or ServiceError is raised from
    /// another thread when the service has reached its new state or failed to.
    /// </summary>
    public class Service
    {
        private readonly string name;
        /// <summary>
        /// This is volatile because a pool thread writes it while IsBusy reads it on any thread.
        /// </summary>
        private volatile bool isBusy;

        public Service(string name)
        {
            this.name = name;
        }

        public event EventHandler Started;

        public event EventHandler Stopped;

        public event EventHandler<ServiceErrorEventArgs> ServiceError;

        public bool IsInstalled
        {
            get { return IsServiceInstalled(this.name); }
        }

        public bool IsRunning
        {
            get { return IsServiceRunning(this.name); }
        }

        public bool IsBusy
        {
            get { return this.isBusy; }
        }

        public static bool IsServiceInstalled(string name)
        {
            // This compares ServiceName exactly, including case, against every installed service.
            return ServiceController.GetServices().Any(s => s.ServiceName == name);
        }

        public static bool IsServiceRunning(string name)
        {
            using (var controller = new ServiceController(name))
            {
                // For a name that is not installed, reading Status throws
                // InvalidOperationException.
                return controller.Status == ServiceControllerStatus.Running;
            }
        }

        public static void Start(string name)
        {
            using (var controller = new ServiceController(name))
            {
                controller.Start();
                controller.WaitForStatus(ServiceControllerStatus.Running);
            }
        }

        public void BeginStart()
        {
            // this.Started is read at this moment, so handlers added after BeginStart returns are
            // not called for this start.
            this.Begin(c => c.Start(), ServiceControllerStatus.Running, this.Started);
        }

        public void BeginStop()
        {
            this.Begin(c => c.Stop(), ServiceControllerStatus.Stopped, this.Stopped);
        }

        private void Begin(Action<ServiceController> command, ServiceControllerStatus status, EventHandler done)
        {
            this.isBusy = true;
            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    using (var controller = new ServiceController(this.name))
                    {
                        command(controller);
                        controller.WaitForStatus(status);
                    }

                    // The flag is cleared before the event so handlers already see IsBusy as
                    // false. An exception thrown by a handler lands in the catch and is reported
                    // as ServiceError.
                    this.isBusy = false;
                    if (done != null)
                    {
                        done(this, EventArgs.Empty);
                    }
                }
                catch (Exception ex)
                {
                    this.isBusy = false;
                    if (this.ServiceError != null)
                    {
                        this.ServiceError(this, new ServiceErrorEventArgs(ex));
                    }
                }
            });
        }
    }
}
