namespace FENROBEX.Server.Common.RequestResponse.Utils
{
    /// <summary>
    /// This can be used for mark member that shows collection xml tag name
    /// or if it has one item return self tag
    /// basic usage must be
    /// [ToXmlCollectionTagName("Node")]
    /// Printers
    /// End result is like
    /// Return.Node.Node[0]{NodeData}.Node[1]{NodeData}.....
    /// </summary>
    public class ToXmlCollectionTagName : System.Attribute
    {
        /// <summary>
        /// tag name
        /// </summary>
        public readonly string TagName;

        /// <summary>
        /// ctor
        /// TagName value of this class
        /// </summary>
        /// <param name="TagName"> this will be used node's TagName </param>
        public ToXmlCollectionTagName(string TagName)
        {
            // The name is stored as given; null or empty is not rejected here.
            this.TagName = TagName;
        }
    }

}
