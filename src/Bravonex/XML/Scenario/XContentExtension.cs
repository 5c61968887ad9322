using Bravonex.Class;

namespace Bravonex.XML.Scenario {
    public static class XContentExtension {
        /// <summary>
        /// Downloads what the content will need ahead of play. Content whose reservation may be
        /// culled has nothing worth fetching; nest 0 keeps the linked scripts out.
        /// </summary>
        public static void DownloadWrapper(this XContent content, NovelManager manager, ConstantValueTable table) {
            if (!content.CullReserve()) {
                content.Reserve(0, manager, table);
            }
        }
    }
}
