// Stand-in for DevExpress.Xpo (DevExpress 19.1): no registry serves DevExpress and Mono has none.
// The client's designer places an XPView that its code never reads; the stand-in is an empty
// view component that keeps the properties it is given.
using System.ComponentModel;

namespace DevExpress.Xpo
{
    /// <summary>A read-only view of persistent objects; holds no data in the stand-in.</summary>
    public class XPView : Component, ISupportInitialize
    {
        public XPView() { }
        public XPView(IContainer container) : this() { container?.Add(this); }

        public void BeginInit() { }
        public void EndInit() { }
    }
}
