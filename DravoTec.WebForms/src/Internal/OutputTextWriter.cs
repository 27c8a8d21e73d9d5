/*
 * Provides two OutputText targets for generated HTML. OutputTextWriter forwards each call to a
 * TextWriter. OutputString collects text in a StringBuilder, formats it with a given culture and
 * returns it from ToString.
 */
namespace DravoTec.WebForms.Internal {
    using System.IO;
    using System.Text;
    using System.Globalization;

    public sealed class OutputTextWriter : OutputText {
        private TextWriter writer_;

        public OutputTextWriter( TextWriter writer ) {
            this.writer_ = writer;
        }

        public void Write( string s ) {
            this.writer_.Write( s );
        }

        /// <summary>
        /// Formatting uses the TextWriter's own format provider and is not given a culture here.
        /// </summary>
        public void Write( string s, params object[] args ) {
            this.writer_.Write( s, args );
        }

        /// <summary>
        /// The line ending is the TextWriter's NewLine, unlike OutputString, which always appends
        /// "\n".
        /// </summary>
        public void WriteLine( string s ) {
            this.writer_.WriteLine( s );
        }

        public void WriteLine( string s, params object[] args ) {
            this.writer_.WriteLine( s, args );
        }

        public void Flush() {
            this.writer_.Flush();
        }
    }

    public sealed class OutputString : OutputText {
        private StringBuilder builder_;
        private CultureInfo culture_;

        /// <summary>
        /// nSize is only the starting capacity of the builder, and the text can grow past it.
        /// </summary>
        public OutputString( int nSize, CultureInfo culture ) {
            this.culture_ = culture;
            this.builder_ = new StringBuilder( nSize );
        }

        public void Write( string s ) {
            this.builder_.Append( s );
        }

        /// <summary>
        /// Formats with the culture from the constructor, so numbers are rendered the same way
        /// whatever the thread culture is.
        /// </summary>
        public void Write( string s, params object[] args ) {
            this.builder_.AppendFormat( this.culture_, s, args );
        }

        public void WriteLine( string s ) {
            this.builder_.Append( s );
            this.builder_.Append( "\n" );
        }

        public void WriteLine( string s, params object[] args ) {
            this.builder_.AppendFormat( this.culture_, s, args );
            this.builder_.Append( "\n" );
        }

        /// <summary>
        /// Has no effect because the text stays in memory until ToString is called.
        /// </summary>
        public void Flush() {
        }

        public override string ToString() {
            return this.builder_.ToString();
        }
    }
}
