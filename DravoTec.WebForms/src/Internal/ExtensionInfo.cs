/*
 * Mutable bag of descriptive settings: name, version, action text, wizard pages, a gallery
 * selection, a string-to-string action map and option flags. Each property is a plain field
 * accessor with no checks; strings and the map stay null until set, Version starts at 0 and Flags
 * at no bits.
 */
using System;
using System.ComponentModel.Design;
using System.Collections.Specialized;
using System.Windows.Forms;

using Internal=DravoTec.WebForms.Internal;

namespace DravoTec.WebForms.Internal
{
    public class ExtensionInfo
    {
        /// <summary>
        /// Combinable bit values; test with &amp; since several can be set at once.
        /// </summary>
        [Flags()]
        public enum Flag
        {
            NoDesignTimeSerializeSeries=0x01
        }

        public string SelectChartGallery
        {
            get {return m_sSelectChartGallery;}
            set {m_sSelectChartGallery=value;}
        }
        
        public short Version 
        {
            get {return m_nVersion;}
            set {m_nVersion = value;}
        }

        public string Name
        {
            get	{return m_sName;}
            set {m_sName = value;}
        }

        public string ActionText
        {
            get	{return m_sActionText;}
            set {m_sActionText = value;}
        }

        public string WizardPages
        {
            get	{return m_sWizardPages;}
            set {m_sWizardPages = value;}
        }

        /// <summary>
        /// StringDictionary stores keys lowercased, so lookups in this map ignore case.
        /// </summary>
        public StringDictionary ActionMap
        {
            get	{return m_ActionMap;}
            set {m_ActionMap = value;}
        }

        public Flag Flags
        {
            get {return m_nFlags;}
            set {m_nFlags=value;}
        }

        // private

        private short		m_nVersion;
        private string		m_sName;
        private string		m_sActionText;
        private string		m_sWizardPages;
        private string		m_sSelectChartGallery;
        private StringDictionary m_ActionMap;
        private Flag        m_nFlags=0;
    }
}
