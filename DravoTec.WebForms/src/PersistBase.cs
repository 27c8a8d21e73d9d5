/*
 * Reads a stored object graph back into live objects through IPersistBase, while a derived class
 * supplies the storage navigation: finding, loading and releasing elements, and reading values,
 * attributes and children. The typed Serialize overloads look up a named value and parse it with
 * the configured culture. When the value is absent they leave the target alone under the ReadOnly
 * flag, and otherwise write a default. ReadObject is the central path: it opens a named element,
 * resolves a type from an explicit name or from stored attributes, fills collections or arrays,
 * then hands this reader to the object's own Serialize before closing the element. Open elements
 * sit on an element stack and swapped assemblies on an assembly stack. Objects returned by
 * non-reference reads are appended to a list that Start clears and that Reference entries index
 * into.
 */
namespace DravoTec.WebForms
{
  using DravoTec.WebForms.Internal;
  using System;
  using System.Collections;
  using System.ComponentModel;
  using System.Drawing;
  using System.Globalization;
  using System.Reflection;

  internal abstract class PersistBase : IPersistBase
  {
    /// <summary>
    /// Assembly used to resolve type names; ReadObject swaps it while reading an element that names
    /// its own assembly, and restores it afterwards.
    /// </summary>
    private Assembly currentAssembly;
    /// <summary>
    /// Fixed to the owner's assembly and passed to every TypeHelper.CreateInstance call, even while
    /// currentAssembly is swapped.
    /// </summary>
    private Assembly mainAssembly;
    /// <summary>
    /// Owner namespace plus a trailing dot, prefixed to explicit type names; an owner in namespace
    /// A.B with typeName "Grid" resolves "A.B.Grid".
    /// </summary>
    private string typeNamespace;
    /// <summary>
    /// Holds the assemblies replaced by ReadObject; each push is popped in the same call, and the
    /// stack is created only when an owner is given.
    /// </summary>
    private Stack assemblyStack;
    private PersFlags flags;
    private int fileContents;
    private int fileVersion;
    private EventHandler createObjectDelegate;
    /// <summary>
    /// Created on first need and handed to IPersistable objects whose element is absent, so they
    /// can reset themselves; it is disposed in Dispose.
    /// </summary>
    private SerializerStub emptySerializer;
    private CultureInfo culture;
    /// <summary>
    /// Prefix built up by nested Inline reads and exposed through CurrentContent.
    /// </summary>
    private string currentPath;
    private Stack elementStack;
    /// <summary>
    /// Objects in read order since Start; a Reference value of "2" returns the third object
    /// recorded.
    /// </summary>
    private ArrayList objects;
    
    /// <summary>
    /// The typed Serialize overloads treat a null result as an absent value.
    /// </summary>
    protected abstract string ReadValue(string name);
    protected abstract object LoadObject(object item);
    protected abstract void ReleaseElement(object element);
    protected abstract string GetItemName(object item);
    protected abstract object FindObject(string name);
    protected abstract void EndObject(object element);
    protected abstract string ReadAttribute(string name);

    /// <summary>
    /// Yields the children of the current element; the collection and array readers load each
    /// child, read it, then release it.
    /// </summary>
    protected abstract IEnumerable EnumerateChildren();

    protected PersistBase() : this(null, null)
    {
    }

    /// <summary>
    /// Culture falls back to the current culture; without an owner, the namespace and assembly
    /// fields stay null.
    /// </summary>
    protected PersistBase(object owner, CultureInfo culture)
    {
      this.culture = (culture == null) ? CultureInfo.CurrentCulture : culture;
      if (owner != null)
      {
        Type type = owner.GetType();
        this.typeNamespace = type.Namespace + ".";
        this.currentAssembly = type.Assembly;
        this.mainAssembly = this.currentAssembly;
        this.assemblyStack = new Stack();
      }
      // ReadOnly makes absent values keep the caller's current value instead of the supplied
      // default.
      this.flags = PersFlags.ReadOnly | PersFlags.Culture;
      this.elementStack = new Stack();
      this.objects = new ArrayList();
    }

    /// <summary>
    /// Clearing the object list makes reference indexes restart at zero for each read.
    /// </summary>
    public virtual bool Start(object obj, string name, PersFlags flags)
    {
      objects.Clear();
      return true;
    }

    /// <summary>
    /// Enumerating a Stack yields the most recently opened element first, so elements are ended
    /// from innermost outward.
    /// </summary>
    public virtual void CloseAllElements()
    {
      foreach (object element in this.elementStack)
      {
        this.EndObject(element);
      }
    }

    public void Dispose()
    {
      this.CloseAllElements();
      if (this.emptySerializer != null)
      {
        this.emptySerializer.Dispose();
      }
    }

    protected string CurrentContent()
    {
      return this.currentPath;
    }

    /// <summary>
    /// Returns true only when a value was found; the text is parsed by DrawingHelper.TryParseBool.
    /// </summary>
    public bool Serialize(string name, ref bool value, bool defaultValue)
    {
      string text = this.ReadValue(name);
      if (text == null)
      {
        if ((this.flags & PersFlags.ReadOnly) == 0)
        {
          value = defaultValue;
        }
        return false;
      }
      DrawingHelper.TryParseBool(text, out value);
      return true;
    }
    
    /// <summary>
    /// Parsing uses the configured culture, and text that is not an integer makes int.Parse throw
    /// FormatException.
    /// </summary>
    bool IPersistBase.Serialize(string name, ref int value, int defaultValue)
    {
      string text = this.ReadValue(name);
      if (text == null)
      {
        if ((this.flags & PersFlags.ReadOnly) == 0)
        {
          value = defaultValue;
        }
        return false;
      }
      value = int.Parse(text, this.culture);
      return true;
    }

    bool IPersistBase.Serialize(string name, ref short value, short defaultValue)
    {
      string text = this.ReadValue(name);
      if (text == null)
      {
        if ((this.flags & PersFlags.ReadOnly) == 0)
        {
          value = defaultValue;
        }
        return false;
      }
      value = short.Parse(text, this.culture);
      return true;
    }

    /// <summary>
    /// Culture matters here: under de-DE the text "1,5" parses to 1.5.
    /// </summary>
    bool IPersistBase.Serialize(string name, ref double value, double defaultValue)
    {
      string text = this.ReadValue(name);
      if (text == null)
      {
        if ((this.flags & PersFlags.ReadOnly) == 0)
        {
          value = defaultValue;
        }
        return false;
      }
      value = double.Parse(text, this.culture);
      return true;
    }

    bool IPersistBase.Serialize(string name, ref float value, float defaultValue)
    {
      string text = this.ReadValue(name);
      if (text == null)
      {
        if ((this.flags & PersFlags.ReadOnly) == 0)
        {
          value = defaultValue;
        }
        return false;
      }
      value = float.Parse(text, this.culture);
      return true;
    }

    /// <summary>
    /// Unlike the numeric overloads, an absent value outside ReadOnly sets null rather than a
    /// caller-given default.
    /// </summary>
    public bool Serialize(string name, ref string value)
    {
      string text = this.ReadValue(name);
      if (text == null)
      {
        if ((this.flags & PersFlags.ReadOnly) != 0)
        {
          return false;
        }
        value = null;
        return false;
      }
      value = text;
      return true;
    }

    /// <summary>
    /// An absent value outside ReadOnly gives Color.Empty; present text is parsed as an HTML
    /// colour.
    /// </summary>
    bool IPersistBase.Serialize(string name, ref Color value)
    {
      string text = this.ReadValue(name);
      if (text == null)
      {
        if ((this.flags & PersFlags.ReadOnly) != 0)
        {
          return false;
        }
        value = Color.Empty;
        return false;
      }
      value = DrawingHelper.ParseHtmlColor(text);
      return true;
    }

    bool IPersistBase.Serialize(string name, ref Point value)
    {
      string text = this.ReadValue(name);
      if (text == null)
      {
        if ((this.flags & PersFlags.ReadOnly) != 0)
        {
          return false;
        }
        value = Point.Empty;
        return false;
      }
      value = DrawingHelper.ParsePoint(text);
      return true;
    }

    /// <summary>
    /// The stored string is a file name; any existing image is disposed before the replacement is
    /// loaded from that file.
    /// </summary>
    bool IPersistBase.Serialize(string name, ref Image value)
    {
      string Filename = null;
      if (!Serialize(name, ref Filename))
      {
        return false;
      }
      if (value != null)
      {
        value.Dispose();
      }
      value = Image.FromFile(Filename);
      return false;
    }

    /// <summary>
    /// A font is stored as a child element with Name, Size and style members; the current font's
    /// values seed those members, so under ReadOnly missing members keep them.
    /// </summary>
    bool IPersistBase.Serialize(string name, ref Font value)
    {
      float Size;
      bool Bold, Italic, Underline, Strikeout;
      FontStyle f;

      if (!this.OpenElement(name))
      {
        return false;
      }

      Bold = Italic = Underline = Strikeout = false;
      Size = 8f;

      // With no current font, the name starts as Arial at 8 points.
      if (value == null)
      {
        name = "Arial";
      }
      else
      {
        name = value.Name;
        Bold = value.Bold;
        Underline = value.Underline;
        Strikeout = value.Strikeout;
        Size = value.Size;
      }

      this.Serialize("Name", ref name);
      // An absent Name outside ReadOnly comes back null, so Arial is used again.
      if (name == null)
      {
        name = "Arial";
      }

      ((IPersistBase)this).Serialize("Size", ref Size, 8f);
      this.Serialize("Bold", ref Bold, false);
      this.Serialize("Italic", ref Italic, false);
      this.Serialize("Underline", ref Underline, false);
      this.Serialize("Strikeout", ref Strikeout, false);
      // Style bits combine, so Bold and Underline both true give FontStyle.Bold |
      // FontStyle.Underline.
      f = FontStyle.Regular;

      if (Italic)
      {
        f |= FontStyle.Italic;
      }
      if (Bold)
      {
        f |= FontStyle.Bold;
      }
      if (Underline)
      {
        f |= FontStyle.Underline;
      }
      if (Strikeout)
      {
        f |= FontStyle.Strikeout;
      }

      value = new Font(name, Size, f, GraphicsUnit.Point);
      // Closes the element opened at the start, keeping the element stack balanced.
      this.CloseElement();
      return true;
    }

    /// <summary>
    /// Parses the stored name case-insensitively against the runtime type of value, so value must
    /// not be null; when the name is absent, returns value under ReadOnly, else defaultValue.
    /// </summary>
    public Enum ParseEnum(string name, Enum value, Enum defaultValue)
    {
      string text = this.ReadValue(name);
      return (text == null) ? ((((this.flags & PersFlags.ReadOnly) != 0) ? value : defaultValue)) : ((Enum) Enum.Parse(value.GetType(), text, true));
    }

    Enum IPersistBase.Serialize(string name, Enum value, Enum defaultValue)
    {
      return this.ParseEnum(name, value, defaultValue);
    }

    public object Serialize(string name, object obj, string typeName, ObjFlags objFlags)
    {
      return this.ReadObject(name, obj, typeName, objFlags);
    }

    PersFlags IPersistBase.Flags
    {
      get
      {
        return this.flags;
      }
      set
      {
        this.flags = value;
      }
    }

    int IPersistBase.FileContents
    {
      get
      {
        return this.fileContents;
      }
      set
      {
        this.fileContents = value;
      }
    }

    int IPersistBase.FileVersion
    {
      get
      {
        return this.fileVersion;
      }
      set
      {
        this.fileVersion = value;
      }
    }

    CultureInfo IPersistBase.Culture
    {
      get
      {
        return this.culture;
      }
      set
      {
        this.culture = value;
      }
    }

    /// <summary>
    /// True when the named value is present in the current element.
    /// </summary>
    public bool CanSerialize(string name)
    {
      return (this.ReadValue(name) != null);
    }

    EventHandler IPersistBase.CreateObjectDelegate
    {
      get
      {
        return this.createObjectDelegate;
      }
      set
      {
        this.createObjectDelegate = value;
      }
    }

    /// <summary>
    /// Pushes the element only when both the lookup and the load succeed; each true result must be
    /// matched by one CloseElement.
    /// </summary>
    public bool OpenElement(string name)
    {
      object item = this.FindObject(name);
      if (item == null)
      {
        return false;
      }
      object element = this.LoadObject(item);
      if (element == null)
      {
        return false;
      }
      this.elementStack.Push(element);
      return true;
    }

    /// <summary>
    /// Pops and releases the innermost element; with nothing open, Stack.Pop throws
    /// InvalidOperationException.
    /// </summary>
    public void CloseElement()
    {
      this.ReleaseElement(this.elementStack.Pop());
    }

    /// <summary>
    /// With IListPersist, existing items are addressed by integer indexes and read in place;
    /// otherwise the collection is cleared and rebuilt from the Item property's type.
    /// </summary>
    private object ReadCollection(object collection, Type type, ObjFlags objFlags)
    {
      IListPersist persist = collection as IListPersist;
      // Only the MemberShared bit is passed down to the items.
      ObjFlags itemFlags = objFlags & ObjFlags.MemberShared;

      if (persist != null)
      {
        string[] indexNames;
        int indexCount = persist.GetIndexes(out indexNames);
        int[] indexes = new int[indexCount];
        // Only children named ITEM, in any letter case, are read.
        foreach (object child in this.EnumerateChildren())
        {
          if (string.Compare(this.GetItemName(child), "ITEM", true, this.culture) != 0)
          {
            continue;
          }
          object element = this.LoadObject(child);
          int count = 0;
          // Attributes are read in the order GetIndexes gives and stop at the first one missing;
          // with names row and col and attributes row=2, col=5, the item at {2,5} is read.
          foreach (string indexName in indexNames)
          {
            string text = this.ReadAttribute(indexName);
            if (text == null)
            {
              break;
            }
            indexes[count++] = int.Parse(text, this.culture);
          }
          if (count == indexCount)
          {
            object item = persist.ItemFromIndex(indexes);
            this.ReadObject(null, item, null, itemFlags);
          }
          this.ReleaseElement(element);
        }
        return collection;
      }

      // Without a supplied type, the collection's runtime type supplies the Item property.
      if (type == null)
      {
        type = collection.GetType();
      }

      Type itemType;
      if ((objFlags & ObjFlags.NoItemType) != 0)
      {
        itemType = null;
      }
      else
      {
        PropertyInfo property = type.GetProperty("Item");
        if (property == null)
        {
          // A type with no Item property leaves the collection uncleared and unchanged.
          return collection;
        }
        itemType = property.PropertyType;
      }

      TypeHelper.ClearCollection(collection);
      foreach (object child in this.EnumerateChildren())
      {
        if (string.Compare(this.GetItemName(child), "ITEM", true, this.culture) != 0)
        {
          continue;
        }
        object element = this.LoadObject(child);
        object item = null;
        // Simple item types are converted from the element's own value text; other items are
        // created and then read recursively.
        if ((itemType != null) && TypeHelper.IsSimpleType(itemType))
        {
          TypeConverter converter = TypeDescriptor.GetConverter(itemType);
          string text = this.ReadValue(null);
          item = converter.ConvertFrom(null, this.culture, text);
        }
        else
        {
          if (itemType != null)
          {
            item = TypeHelper.CreateInstance(itemType, this.createObjectDelegate, this.mainAssembly);
          }
          item = this.ReadObject(null, item, null, itemFlags);
        }
        // Null items are not added.
        if (item != null)
        {
          TypeHelper.AddToCollection(collection, item);
        }
        this.ReleaseElement(element);
      }
      return collection;
    }

    /// <summary>
    /// Each child's index attribute places its item; items are collected first, the array is grown
    /// once if needed, and then they are stored.
    /// </summary>
    private object ReadArray(object value)
    {
      int maxIndex = -1;
      Array array = value as Array;
      if (array == null)
      {
        return value;
      }

      Type elementType = array.GetType().GetElementType();
      ArrayList items = new ArrayList();
      ArrayList indexes = new ArrayList();
      foreach (object child in this.EnumerateChildren())
      {
        object element = this.LoadObject(child);
        int index;
        try
        {
          index = int.Parse(this.ReadAttribute("index"), this.culture);
        }
        catch (FormatException)
        {
          index = 0;
        }
        catch (ArgumentNullException)
        {
          index = 0;
        }
        if (index > maxIndex)
        {
          maxIndex = index;
        }
        indexes.Add(index);

        object item = null;
        if (TypeHelper.IsSimpleType(elementType))
        {
          TypeConverter converter = TypeDescriptor.GetConverter(elementType);
          string text = this.ReadValue(null);
          item = converter.ConvertFrom(null, this.culture, text);
        }
        else
        {
          // An existing element inside the bounds is reused and read in place rather than
          // replaced.
          if (index < array.Length)
          {
            item = array.GetValue(index);
          }
          if (item == null)
          {
            item = TypeHelper.CreateInstance(elementType, this.createObjectDelegate, this.mainAssembly);
          }
          item = this.ReadObject(null, item, null, ObjFlags.Item);
        }
        items.Add(item);
        this.ReleaseElement(element);
      }

      // With length 3 and highest index 5, a new array of length 6 receives the old 3 items and is
      // returned in place of the original.
      if (maxIndex >= array.Length)
      {
        Array resized = Array.CreateInstance(elementType, maxIndex + 1);
        array.CopyTo(resized, 0);
        array = resized;
        value = array;
      }

      int position = 0;
      foreach (object item in items)
      {
        // Items are stored in child order, so a later child with the same index overwrites an
        // earlier one.
        array.SetValue(item, (int)indexes[position]);
        position++;
      }
      return value;
    }

    /// <summary>
    /// Order matters: resolve references, open the element, resolve the type, create the instance,
    /// read its content, then close the element and restore the assembly.
    /// </summary>
    private object ReadObject(string name, object obj, string typeName, ObjFlags objFlags)
    {
      bool opened = false;
      bool assemblyPushed = false;

      // The stored value is an index into objects; unparseable or out-of-range text returns obj
      // unchanged, and nothing is added to the list.
      if ((objFlags & ObjFlags.Reference) != 0)
      {
        string text = this.ReadValue(name);
        int index = 0;
        if (!int.TryParse(text, out index) || (index >= this.objects.Count))
        {
          return obj;
        }
        return this.objects[index];
      }

      // Inline and Item reads use the current element instead of opening a named child.
      if ((objFlags & (ObjFlags.Inline | ObjFlags.Item)) == 0)
      {
        if ((name != null) && !this.OpenElement(name))
        {
          // When the element is absent and ReadOnly is off, an IPersistable object is serialized
          // against the empty stub; it is still recorded, so reference indexes count it.
          if ((obj != null) && ((this.flags & PersFlags.ReadOnly) == 0))
          {
            IPersistable defaults = obj as IPersistable;
            if (defaults != null)
            {
              if (this.emptySerializer == null)
              {
                this.emptySerializer = new SerializerStub(0);
              }
              defaults.Serialize(false, this.emptySerializer);
            }
          }
          this.objects.Add(obj);
          return obj;
        }
        // A null name reads from the current element, so there is nothing to close later.
        opened = (name != null);
      }

      // An explicit type name gets the owner's namespace; otherwise the type and assembly come
      // from attributes.
      if (typeName != null)
      {
        typeName = this.typeNamespace + typeName;
      }
      else
      {
        typeName = this.ReadAttribute("type");
        string assemblyName = this.ReadAttribute("assembly");
        if ((typeName != null) && (assemblyName != null))
        {
          this.assemblyStack.Push(this.currentAssembly);
          this.currentAssembly = TypeHelper.LoadAssembly(assemblyName, (this.flags & PersFlags.Sharing) != 0);
          assemblyPushed = true;
          // An existing object whose full type name differs from the stored one is dropped so that
          // a new instance is created.
          if ((obj != null) && (obj.GetType().FullName != typeName))
          {
            obj = null;
          }
        }
      }

      bool canRead = true;
      Type type = null;
      // Under ReadOnly a non-null object is kept and type stays null; otherwise a new instance
      // replaces obj, and reading is skipped when no type can be resolved.
      if ((obj == null) || ((this.flags & PersFlags.ReadOnly) == 0))
      {
        if ((typeName == null) && (obj == null))
        {
          canRead = false;
        }
        else
        {
          type = TypeHelper.ResolveType(this.currentAssembly, typeName);
          if (type == null)
          {
            canRead = false;
          }
          else
          {
            obj = TypeHelper.CreateInstance(type, this.createObjectDelegate, this.mainAssembly);
            canRead = (obj != null);
          }
        }
      }

      if (canRead)
      {
        // Collection or array content is read first, then any IPersistable members.
        if ((objFlags & ObjFlags.Collection) != 0)
        {
          obj = this.ReadCollection(obj, type, objFlags);
        }
        else if ((objFlags & ObjFlags.Array) != 0)
        {
          obj = this.ReadArray(obj);
        }

        IPersistable persistable = obj as IPersistable;
        if (persistable != null)
        {
          string savedPath = null;
          // During an Inline read the name is appended to currentPath and restored afterwards;
          // path "Grid" with name "Header" gives "GridHeader".
          if ((objFlags & ObjFlags.Inline) != 0)
          {
            savedPath = this.currentPath;
            if (savedPath == null)
            {
              this.currentPath = name;
            }
            else
            {
              this.currentPath += name;
            }
          }
          persistable.Serialize(false, this);
          if ((objFlags & ObjFlags.Inline) != 0)
          {
            this.currentPath = savedPath;
          }
        }
      }

      // Closing the element and then restoring the assembly undoes this call's changes, so the
      // caller's state is unchanged.
      if (opened)
      {
        this.CloseElement();
      }
      if (assemblyPushed)
      {
        this.currentAssembly = (Assembly)this.assemblyStack.Pop();
      }
      // The result is recorded even when reading was skipped, so the list indexes match the order
      // of reads.
      this.objects.Add(obj);
      return obj;
    }
  }
}
