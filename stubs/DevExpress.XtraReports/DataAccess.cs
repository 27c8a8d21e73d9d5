// Stand-in for DevExpress.DataAccess.ObjectBinding (DevExpress 19.1), kept with the reports stand-in whose designer
// files create it: no registry serves DevExpress and Mono has none. An object data source names the type a report
// is designed against; the code gives the report its rows.
using System;
using System.ComponentModel;

namespace DevExpress.DataAccess.ObjectBinding
{
    /// <summary>Marks a class that the designer's data source wizard lists first.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class HighlightedClassAttribute : Attribute
    {
    }

    /// <summary>How an object data source makes its object: the constructor's parameters.</summary>
    public class ObjectConstructorInfo
    {
        public ObjectConstructorInfo(params object[] parameters) { Parameters = parameters; }
        public object[] Parameters { get; private set; }
    }

    /// <summary>A data source that stands for objects of a type.</summary>
    public class ObjectDataSource : Component, ISupportInitialize
    {
        public ObjectDataSource() { }
        public ObjectDataSource(IContainer container) { if (container != null) container.Add(this); }
        public string Name { get; set; }
        public object DataSource { get; set; }
        public ObjectConstructorInfo Constructor { get; set; }
        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }
}
