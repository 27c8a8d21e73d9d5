namespace FENROBEX.PQZIP.SignalDescriptors
{
    class FrequencyDescriptor : SignalDescriptor
    {
        public float Nominal;
        public float Tolerance;
        /// <summary>
        /// Marks a timer channel carried through the frequency descriptor.
        /// </summary>
        public bool IsDSPTimer;
        public bool Is64BitFrequency;
    }
}
