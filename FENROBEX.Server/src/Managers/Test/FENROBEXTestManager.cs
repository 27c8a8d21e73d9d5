using FENROBEX.Service;

namespace FENROBEX.Server.Managers.Test
{
    /// <summary>
    /// The test manager (FENROBEXServiceType.TestManager) that the managers hub creates, starts and
    /// stops with the others. Nothing in the server hands it work, so it registers no operation.
    /// </summary>
    public class FENROBEXTestManager : FENROBEXService
    {
        private static volatile FENROBEXTestManager _instance;
        private static readonly object _Lock = new object();

        private FENROBEXTestManager()
            : base(FENROBEXServiceType.TestManager.ToString())
        {
        }

        public static FENROBEXTestManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_Lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new FENROBEXTestManager();
                        }
                    }
                }
                return _instance;
            }
        }

        public override void Init()
        {
        }
    }
}
