/*
 * Pairs a ServiceController with a requested status and a completion flag whose setter raises
 * eFinished. The flag is read and written under ServiceLock, a public object that outside code can
 * also lock on.
 */
namespace FENROBEX.Client.Winform {
    public class WinService {
        private System.ServiceProcess.ServiceController _Service;
    
        public System.ServiceProcess.ServiceController Service
        {
            get { return _Service;}
            set { _Service = value;}
        }
    
        private System.ServiceProcess.ServiceControllerStatus _Operation;
    
        public System.ServiceProcess.ServiceControllerStatus Operation
        {
            get { return _Operation;}
            set { _Operation = value;}
        }

        public object ServiceLock = new object();
        private volatile bool _IsFinished;
    
        public bool IsFinished
        {
            get {
                bool temp;
                lock (ServiceLock) {
                    temp = _IsFinished;
                }
                return temp;
            }
            set {
                lock (ServiceLock) {
                    _IsFinished = value;
                }
                // Raised after the lock is released, on the setting thread, on every set,
                // including false or an unchanged value.
                NotifyFinished();
            }
        }

        public delegate void FinishedHandler(WinService Sender);
        public event FinishedHandler eFinished;

        private void NotifyFinished() {
            if (eFinished != null) {
                eFinished(this);
            }
        }
    }
}
