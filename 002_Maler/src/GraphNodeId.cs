/*
 * Plain data holder pairing a source id with a receiver id.
 */
namespace Maler
{
    internal class GraphNodeId
    {
        internal int SourceId;
        internal int ReceiverId;
        public GraphNodeId()
        {
        }
    }
}
