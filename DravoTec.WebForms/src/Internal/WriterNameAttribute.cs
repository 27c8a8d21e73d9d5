using System;

namespace DravoTec.WebForms.Internal {
  /// <summary>
  /// A <see cref="Attribute"/> to name the <see cref="OutputWriter"/>.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class)]
  public sealed class WriterNameAttribute : Attribute {
    string name;

    /// <summary>
    /// Initializes a new instance of the <see cref="WriterNameAttribute"/> class.
    /// </summary>
    /// <param name="sName">Name of the writer.</param>
    public WriterNameAttribute(string sName) {
      // The name is stored as given, so ToString may return null.
      name = sName;
    }

    /// <summary>
    /// Gets the name of the writer.
    /// </summary>
    public string Name {
      get { return name; }
    }

    /// <summary>
    /// Converts the <see cref="WriterNameAttribute"/> to a string.
    /// </summary>
    /// <returns>A <see cref="string"/> that represents the <see cref="WriterNameAttribute"/>.</returns>
    public override string ToString() {
      return name;
    }
  }
}
