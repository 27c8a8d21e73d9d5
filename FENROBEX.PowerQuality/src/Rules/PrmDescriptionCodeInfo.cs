/*
 * Pairs a description code with its description data. The constructor fixes both strings and
 * stores them as given.
 */
namespace FENROBEX.PowerQuality.Rules
{
    public class PrmDescriptionCodeInfo
    {
        public string DescriptionCode
        {
            get;
            private set;
        }
        public string DescriptionData
        {
            get;
            private set;
        }
        public PrmDescriptionCodeInfo(string descriptionCode, string descriptionData)
        {
            DescriptionCode = descriptionCode;
            DescriptionData = descriptionData;
        }
    }
}
