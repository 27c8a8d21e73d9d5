using System;
using System.IO;
using System.Text;
using System.ComponentModel;
using System.Collections;
using System.Globalization;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms.DataProviders
{
	/// <summary>
	/// Provides support for plain text data sources (e.g. files)
	/// </summary>
	/// 
	public class TextProvider : IDataProvider
	{
		private TextReader	reader;
		private char[]		separators;
		private string		curLine;
		private string		prevLine;
		private StringBuilder	buff;
		private string		curItem;
		private int			count;
		private bool		profiled;
		private char		decimalSepChar;
		private bool		needClose;
		
		private PropertyDescriptorCollection	props;
		private string	dateFormat;
		private string[]	values;
		
		private CultureInfo	culture;
		/// <summary>
		/// Constructor
		/// </summary>
		/// 
		public TextProvider() 
		{
		}
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="fileName">file to be open</param>
		/// 
		public TextProvider(string fileName)
		{
			Open(fileName);
		}
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="reader">text reader</param>
		/// 
		public TextProvider(TextReader reader)
		{
			Open(reader);
		}

		private void Init() 
		{
			separators = new char[]{ ',', '\t' };
			buff = new StringBuilder();
			profiled = false;
			decimalSepChar = '.';
			culture = new CultureInfo("en-US");
			props = null;
		}
		/// <summary>
		/// Opens file
		/// </summary>
		/// <param name="fileName">file to be open</param>
		/// 
		public void Open(string fileName)
		{
			reader = File.OpenText(fileName);
			needClose = true;
			Init();
		}
		/// <summary>
		/// Opens reader
		/// </summary>
		/// <param name="reader">text reader</param>
		/// 
		public void Open(TextReader reader)
		{
			this.reader = reader;
			needClose = false;
			Init();
		}
		/// <summary>
		/// Closes reader
		/// </summary>
		/// 
		public void Close()
		{
			if (reader != null)
			{
				reader.Close();
				reader = null;
			}
			if(props != null)
				props = null;
		}

		object IDataProvider.Current 
		{
			get 
			{
				ParseFlags	flags;
				int	k, end, curIndex;
				
				k = 0;
				end = prevLine.Length;
				// Each access parses the whole line again. Columns past the end of a short line
				// are set to null.
				for(curIndex = 0; curIndex < count; curIndex++)
				{
					flags = ParseWord(prevLine, end, ref k, false);
					values[curIndex] = curItem;
					// Line is over: the remaining columns have no value
					if((flags & ParseFlags.LineEnd) != 0)
					{
						for(curIndex++; curIndex < count; curIndex++)
							values[curIndex] = null;
					}
				}
				return this;
			}
		}

		PropertyDescriptorCollection IDataProvider.GetItemProperties()
		{
			if(props != null)
				return props;

			ParseFlags	flags;
			ArrayList	list;
			int	curIndex, i, end, j;
			char	curChar;
			string	name;
			char[]	separators;
			Type	ctype;
			bool	hasLegend;
			bool	allStrings;
			ColumnDescriptor	column;

			hasLegend = false;
			if(dateFormat == null)
				dateFormat = culture.DateTimeFormat.ShortDatePattern;

			// A line starting with a separator has an empty legend column
			curLine = reader.ReadLine();
			// A line that starts with a separator is taken as a header with an unnamed legend
			// column, even if the other cells are numeric.
			curChar = (curLine != null && curLine.Length > 0) ? curLine[0] : '\0';
			separators = this.separators;
			for(i = 0; i < separators.Length; i++)
			{
				if(curChar == separators[i])
				{
					profiled = hasLegend = true;
					break;
				}
			}

			list = new ArrayList();
			allStrings = true;
			end = curLine != null ? curLine.Length : 0;
			j = 0;
			curIndex = 0;
			if(hasLegend)
			{
				// Skip the leading separator so the first named cell becomes column 1.
				j++;
				list.Add(new ColumnDescriptor(0, "Legend", typeof(string)));
				curIndex++;
			}
			for(;;)
			{
				flags = ParseWord(curLine, end, ref j, true);
				ctype = GetTypeFromDataType(flags);
				name = curItem.Trim();
				if(name.Length == 0)
					name = curIndex.ToString(culture);
				list.Add(new ColumnDescriptor(curIndex, name, ctype));
				if(ctype != typeof(string))
					allStrings = false;
				if((flags & ParseFlags.LineEnd) != 0)
					break;
				curIndex++;
			}
			count = list.Count;
			values = new string[count];

			// The first line held the column names, the next one gives the types
			if(allStrings || profiled)
			{
				curLine = reader.ReadLine();
				end = curLine != null ? curLine.Length : 0;
				j = 0;
				curIndex = 0;
				if(hasLegend)
				{
					ParseWord(curLine, end, ref j, true);
					curIndex++;
				}
				for(; curLine != null && curIndex < count; curIndex++)
				{
					flags = ParseWord(curLine, end, ref j, true);
					ctype = GetTypeFromDataType(flags);
					column = (ColumnDescriptor)list[curIndex];
					list[curIndex] = new ColumnDescriptor(curIndex, column.Name, ctype);
				}
				profiled = true;
			}
			props = new PropertyDescriptorCollection((PropertyDescriptor[])list.ToArray(typeof(PropertyDescriptor)));
			return props;
		}

		/// <summary>
		/// Gets or sets the cursor position; not supported by this provider
		/// </summary>
		/// <returns>always -1</returns>
		/// 
		int IDataProvider.Position 
		{
			get { return -1; }
			set {}
		}
		/// <summary>
		/// Gets number of items we have
		/// </summary>
		/// <returns>always -1, the number of items is not known in advance</returns>
		/// 
		int IDataProvider.Count
		{
			get { return -1; }
		}
		/// <summary>
		/// Positions cursor to the first/next item
		/// </summary>
		/// <returns>true if the specifed position is valid, false otherwise</returns>
		///
		bool IDataProvider.MoveNext() 
		{
			if(props == null)
				((IDataProvider)this).GetItemProperties();
			// curLine is always one line ahead, so Current parses prevLine and end of input shows
			// up as a null prevLine.
			prevLine = curLine;
			if(prevLine == null)
			{
				// Only a reader this class opened from a file is closed here. Close() closes any
				// reader.
				if(needClose)
				{
					reader.Close();
					reader = null;
				}
				return false;
			}
			curLine = reader.ReadLine();
			return true;
		}
		/// <summary>
		/// Gets flags supported by this provider
		/// </summary>
		/// <returns>flags</returns>
		///
		DataProviderFlags IDataProvider.Flags
		{
			get 
			{
				DataProviderFlags	flags = DataProviderFlags.None;

				if(profiled)
					flags |= DataProviderFlags.ColumnNames;

				return flags;
			}
		}

		event DataChangedEventHandler IDataProvider.DataChanged 
		{ 
			add {}
			remove {}
		}

		/// <summary>
		/// Separators to use
		/// </summary>
		/// 
		public string Separators 
		{
			get { return new string(separators); }
			set { separators = value.ToCharArray(); }
		}
		/// <summary>
		/// Gets or sets the format of date time
		/// </summary>
		/// 
		/// <returns>a value indicating the date format or null for the default date format</returns>
		/// 
		/// <remarks>
		/// this is used to distinct between a <see cref="string"/> and <see cref="DateTime"/> value 
		/// </remarks>
		/// 
		public string DateFormat 
		{
			get { return dateFormat; }
			set { dateFormat = value; }
		}

		/// <summary>
		/// Gets or sets the culture to be used 
		/// </summary>
		/// <returns>a <see cref="V:CultureInfo"/> object to be used by this data provider</returns>
		/// 
		public CultureInfo Culture 
		{
			get { return culture; }
			set 
			{
				culture		= value;
				// Init() resets the culture and the decimal separator, so this has to be set after
				// Open().
				decimalSepChar	= culture.NumberFormat.NumberDecimalSeparator[0]; 
			}
		}

		/// <summary>
		/// An empty field keeps Numeric set, so an empty cell is typed as double. A trailing
		/// separator sets LineEnd on the cell before it, so "1,2," yields two columns.
		/// </summary>
		private ParseFlags ParseWord(string	token, int end, ref int start, bool typing)
		{
			ParseFlags	flags;
			int	j;
			char	curChar;
			char[]	separators;
			int	i;
			bool	numeric;
			bool	escapeSlash;
			bool	inQuote;
			bool	endWord;
			bool	append;

			j = 0;
			inQuote = false;
			numeric = true;
			escapeSlash = false;
			flags = 0;
			endWord = false;
			buff.Length = 0;
			while(!endWord && start < end) 
			{
				curChar = token[start];
				if(curChar == '\\')
				{
					if(inQuote)
					{
						buff.Append('\\');
						j++;
					}
					else
					{
						// Outside quotes a backslash appends a placeholder that the next character
						// may replace. A second backslash clears the escape and appends nothing,
						// so "\\" gives one backslash. Inside quotes a backslash is kept as is.
						escapeSlash = !escapeSlash;
						if(escapeSlash)
						{
							buff.Append('\\');
							j++;
							numeric = false;
						}
					}
					start++;
					continue;
				}

				if(curChar == '\0')
				{
					endWord = true;
				}
				else if(curChar == '\n' && j == 0)
				{
					// Leading line break is skipped
				}
				else if(curChar == '"')
				{
					if(escapeSlash && !inQuote)
						buff[j - 1] = '"';
					else
						inQuote = !inQuote;
					numeric = false;
				}
				else if(curChar == 'n')
				{
					if(escapeSlash)
					{
						// An escaped "n" becomes a CR LF pair.
						buff[j - 1] = '\r';
						buff.Append('\n');
					}
					else
						buff.Append('n');
					j++;
					numeric = false;
				}
				else if(curChar == 't')
				{
					if(escapeSlash)
						buff[j - 1] = '\t';
					else
					{
						buff.Append('t');
						j++;
					}
					numeric = false;
				}
				else
				{
					append = true;
					// Digits, the decimal separator and '-' keep a field numeric and are never
					// tested as separators.
					if((curChar < '0' || curChar > '9') && curChar != decimalSepChar && curChar != '-')
					{
						// Separator?
						separators = this.separators;
						for(i = 0; i < separators.Length; i++)
						{
							if(curChar == separators[i])
							{
								// A separator inside quotes is kept as text. Outside quotes it
								// ends the field and is consumed.
								append = inQuote;
								endWord = !inQuote;
								break;
							}
						}
						if(!endWord)
							numeric = false;
					}
					if(append)
					{
						buff.Append(curChar);
						j++;
					}
				}
				escapeSlash = false;
				start++;
			}

			curItem = buff.ToString();
			if(typing)
				flags |= numeric ? ParseFlags.Numeric : ParseFlags.Text;
			if(start == end)
				flags |= ParseFlags.LineEnd;
			return flags;
		}
	
		private Type GetTypeFromDataType(ParseFlags type) 
		{
			DateTime	dummy;
			if((type & ParseFlags.Numeric) != 0)
			{
				return typeof(double);
			}
			else if(curItem == null) 
			{
				return typeof(string);
			}
			else
			{
				// The date check uses the date format fixed at the first GetItemProperties call.
				if(DrawingHelper.TryParseDate(curItem, dateFormat, culture, out dummy))
				{
					return typeof(DateTime);
				}
				return typeof(string);
			}
		}

		private class ColumnDescriptor : TypedDescriptor
		{
			private int	index;

			public ColumnDescriptor(int index, string name, Type type) : base(name, type)
			{
				this.index = index;
			}
			public override object  GetValue(object targetObject)
			{
				TextProvider	provider;
				string	value;
				TypeCode	type;

				provider = (TextProvider)targetObject;
				value = provider.values[index];
				// Missing and empty cells both read as null.
				if(value == null)
					return null;
				if(value.Length == 0)
					return null;

				// We should point at the same type
				try
				{
					switch((type = Type.GetTypeCode(propertyType)))
					{
						case TypeCode.Double:
							return double.Parse(value, provider.culture);
						case TypeCode.DateTime:
							return DateTime.ParseExact(value, provider.dateFormat, provider.culture);
						case TypeCode.String:
							return value;
						case TypeCode.Int32:
							return Int32.Parse(value, provider.culture);
						case TypeCode.Decimal:
							return value;
						default:
							return value;
					}
				}
				catch(FormatException)
				{
					// A cell that does not parse as its column type is returned as the raw string.
					return value;
				}

			}
		}

	}
}
